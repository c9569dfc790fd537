/*
 * Each Encrypt or Decrypt call builds a fresh RijndaelManaged and transform from Key and IV, which
 * must already be set, for example by KeyFile.Load; Transform then pushes the data through a
 * CryptoStream into memory.
 */
using System.IO;
using System.Security.Cryptography;

namespace Zalverex.QClick.Common.Cryptography.Symmetric
{
    /// <summary>
    /// Rijndael (AES block size, CBC, PKCS7 padding) with the key and IV it is given.
    /// </summary>
    public class RijndaelProvider : ICryptoProvider
    {
        public byte[] Key { get; set; }
        public byte[] IV { get; set; }

        public byte[] Encrypt(byte[] data)
        {
            using (RijndaelManaged alg = new RijndaelManaged())
            using (ICryptoTransform transform = alg.CreateEncryptor(Key, IV))
                return Transform(transform, data);
        }

        public byte[] Decrypt(byte[] data)
        {
            using (RijndaelManaged alg = new RijndaelManaged())
            using (ICryptoTransform transform = alg.CreateDecryptor(Key, IV))
                return Transform(transform, data);
        }

        /// <summary>
        /// With PKCS7 and 16-byte blocks, 20 input bytes encrypt to 32.
        /// </summary>
        static byte[] Transform(ICryptoTransform transform, byte[] data)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Disposing the CryptoStream before ToArray writes the final padded block.
                using (CryptoStream cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
                    cs.Write(data, 0, data.Length);
                return ms.ToArray();
            }
        }
    }
}
