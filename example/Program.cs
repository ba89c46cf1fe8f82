using System;
using Dralalio.SDK.BBS;

namespace Dralalio.SDK.Example
{
    internal static class Program
    {
        private static void Main()
        {
            try
            {
                new SDKUser("PARTNER-4711");
            }
            catch (Exception ex)
            {
                Console.WriteLine("SDKUser: " + ex.Message);
            }
        }
    }
}
