using System;
using System.IO;

namespace Zalverex.QClick.Common.Cryptography
{
    /// <summary>
    /// A text file holding a provider's key: the key in Base64 on the first line and the
    /// initialization vector in Base64 on the second.
    /// </summary>
    public class KeyFile
    {
        protected string m_sFile;
        protected ICryptoProvider m_provider;

        public KeyFile(string sFile, ICryptoProvider provider)
        {
            m_sFile = sFile;
            m_provider = provider;
        }

        /// <summary>
        /// Reads the file and sets the provider's key and IV.
        /// </summary>
        public void Load()
        {
            string[] lines = File.ReadAllLines(m_sFile);
            if (lines.Length < 2)
                throw new FormatException("Key file must hold a Base64 key line and a Base64 IV line: " + m_sFile);

            m_provider.Key = Convert.FromBase64String(lines[0].Trim());
            m_provider.IV = Convert.FromBase64String(lines[1].Trim());
        }
    }
}
