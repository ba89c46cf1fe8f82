/*
 * Shows the SDK's start-up order: it prints the working directories reported by an
 * SDKDirectoryContext, then takes the current UD instance from the instance server and gives it
 * one of each control wrapper. It then signs in as an external user under the vendor ID and
 * finally constructs an SDKUser for that same vendor.
 */
using System;
using Dralalio.SDK.BBS;
using Dralalio.SDK.Context;
using Dralalio.SDK.Controls;
using Dralalio.SDK.Instance;

namespace Dralalio.SDK.Example
{
    internal static class Program
    {
        /// <summary>
        /// The same vendor ID goes to both the sign-in and SDKUser, so changing it here affects
        /// both.
        /// </summary>
        private const string HerstellerId = "PARTNER-4711";

        private static void Main()
        {
            SDKDirectoryContext dirs = new SDKDirectoryContext();
            Console.WriteLine("Arbeitsverzeichnis: " + dirs.DEF_ROOT);
            Console.WriteLine("Daten:              " + dirs.DEF_DATA);
            Console.WriteLine("Archiv:             " + dirs.DEF_ARC);
            Console.WriteLine("Synchron:           " + dirs.DEF_SYNC);
            Console.WriteLine("Temp:               " + dirs.DEF_TMP);
            Console.WriteLine("Programm:           " + dirs.DEF_PGM_PATH);

            SDKUDInstance ud = SDKUAInstanceServer.GetInstance().GetUDInstance();
            ud.AnnDocViewer = new SDKAnnDocViewer();
            ud.UADocViewer = new SDKDocViewer();
            ud.DocManager = new SDKDocManager();
            ud.UDDataUI = new SDKUdDataUI();
            ud.JobControl = new SDKJob();
            Console.WriteLine("Instanz " + ud.InstanceUID + ": Viewer, Dokumentmanager, Daten und Jobs zugewiesen");
            Console.WriteLine("Anmeldung: " + ud.LoginAsExtUser(HerstellerId, "SU", "geheim"));

            // Any exception from the SDKUser constructor is caught and only its message is
            // printed, so the program ends normally either way.
            try
            {
                new SDKUser(HerstellerId);
            }
            catch (Exception ex)
            {
                Console.WriteLine("SDKUser: " + ex.Message);
            }
        }
    }
}
