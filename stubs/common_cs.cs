// Replacement for the product's common_cs helpers that the SDK calls.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace common_cs
{
    public enum OEM_TYPE
    {
        Standard,
        Sachsen,
        Sachsen_UMLstd
    }

    public static class CHelpers
    {
        [DllImport("commonKNE.dll", CharSet = CharSet.Ansi, EntryPoint = "CheckFactoryID")]
        private static extern int NativeCheckFactoryID(string strHerstellerID);

        /// <summary>
        /// The vendor-ID check of the native library; a negative result means the ID was refused.
        /// </summary>
        public static int CheckFactoryID(string herstellerID)
        {
            return NativeCheckFactoryID(herstellerID);
        }

        public static bool IsRechnung(string sOrdnerId)
        {
            throw new NotImplementedException();
        }
    }

    public static class MD5Std
    {
        /// <summary>
        /// Hex digest (lower case) of the UTF-8 bytes; null stays null.
        /// </summary>
        public static string ComputeMD5(string s)
        {
            if (s == null)
                return null;

            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(s)))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
