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

        /// <summary>
        /// True for an invoice folder: the last part of its id is RECHNUNGEN, EINGANGSRECHNUNGEN or
        /// AUSGANGSRECHNUNGEN (e.g. "MANDANTEN:00000042:EINGANGSRECHNUNGEN").
        /// </summary>
        public static bool IsRechnung(string sOrdnerId)
        {
            if (string.IsNullOrEmpty(sOrdnerId))
                return false;
            string sOrdner = sOrdnerId.Substring(sOrdnerId.LastIndexOf(':') + 1).ToUpperInvariant();
            return sOrdner == "RECHNUNGEN" || sOrdner == "EINGANGSRECHNUNGEN" || sOrdner == "AUSGANGSRECHNUNGEN";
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
