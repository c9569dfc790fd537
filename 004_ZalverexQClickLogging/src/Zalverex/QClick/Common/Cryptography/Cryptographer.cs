using System;
using System.Text;

namespace Zalverex.QClick.Common.Cryptography
{
    /// <summary>
    /// Encrypts text to Base64 and back with the given provider; text is encoded as UTF-8.
    /// </summary>
    public class Cryptographer
    {
        protected ICryptoProvider m_provider;

        public Cryptographer(ICryptoProvider provider)
        {
            if (provider == null)
                throw new ArgumentNullException("provider", "No crypto provider (unknown crypto_key_ref?)");
            m_provider = provider;
        }

        public string EncryptToBase64Text(string sText)
        {
            return Convert.ToBase64String(m_provider.Encrypt(Encoding.UTF8.GetBytes(sText)));
        }

        public string DecryptToUtf8Text(string sBase64)
        {
            return Encoding.UTF8.GetString(m_provider.Decrypt(Convert.FromBase64String(sBase64)));
        }
    }
}
