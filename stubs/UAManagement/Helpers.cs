// Replacement for the product's Blowfish helper (UAManagement.Helpers), on BouncyCastle.
using System;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace UAManagement.Helpers
{
    /// <summary>
    /// Blowfish in ECB mode with PKCS7 padding; the key is the UTF-8 bytes of the key string.
    /// </summary>
    public class Blowfish
    {
        private readonly string _key;

        public Blowfish(string key)
        {
            _key = key;
        }

        /// <summary>
        /// Base64 of the encrypted UTF-8 bytes of "Kürzel:Klartext", so equal passwords of two users
        /// differ; null stays null.
        /// </summary>
        public string EncryptStr(string sKuerzel, string sPlain)
        {
            if (sPlain == null)
                return null;

            PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new BlowfishEngine(), new Pkcs7Padding());
            cipher.Init(true, new KeyParameter(Encoding.UTF8.GetBytes(_key)));
            return Convert.ToBase64String(cipher.DoFinal(Encoding.UTF8.GetBytes(sKuerzel + ":" + sPlain)));
        }
    }
}
