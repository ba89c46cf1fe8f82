// Replacement for the product's Blowfish helper (UAManagement.Helpers).
using System;

namespace UAManagement.Helpers
{
    public class Blowfish
    {
        private readonly string _key;

        public Blowfish(string key)
        {
            _key = key;
        }

        public string EncryptStr(string sKuerzel, string sPlain)
        {
            throw new NotImplementedException();
        }
    }
}
