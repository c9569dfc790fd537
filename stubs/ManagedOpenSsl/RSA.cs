// Stand-in for the OpenSSL.NET (ManagedOpenSsl) library, which is not served here: only what
// ActivationHelper calls. The RSA arithmetic and padding are handed on to BouncyCastle.
using System;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace OpenSSL.Crypto
{
    public class RSA : IDisposable
    {
        public enum Padding
        {
            PKCS1
        }

        private RsaKeyParameters key;

        internal RSA(RsaKeyParameters key)
        {
            this.key = key;
        }

        /// <summary>
        /// Recovers data that was encrypted with the private key (one block, as RSA_public_decrypt);
        /// throws when the block does not decrypt to valid padding with this key.
        /// </summary>
        public byte[] PublicDecrypt(byte[] msg, Padding padding)
        {
            var engine = new Pkcs1Encoding(new RsaEngine());
            engine.Init(false, key);
            return engine.ProcessBlock(msg, 0, msg.Length);
        }

        public void Dispose()
        {
            key = null;
        }
    }
}
