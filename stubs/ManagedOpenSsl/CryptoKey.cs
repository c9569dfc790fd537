// Stand-in for the OpenSSL.NET (ManagedOpenSsl) library, which is not served here: only what
// ActivationHelper calls. PEM parsing is handed on to BouncyCastle.
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using OpenSSL.Core;

namespace OpenSSL.Crypto
{
    public class CryptoKey
    {
        private readonly RsaKeyParameters key;

        private CryptoKey(RsaKeyParameters key)
        {
            this.key = key;
        }

        /// <summary>Reads a PEM public key ("PUBLIC KEY" or "RSA PUBLIC KEY") from the BIO.</summary>
        public static CryptoKey FromPublicKey(BIO bio, string password)
        {
            using (var reader = new StringReader(Encoding.ASCII.GetString(bio.Data)))
            {
                var key = new PemReader(reader).ReadObject() as RsaKeyParameters;
                if (key == null || key.IsPrivate)
                    throw new InvalidDataException("no RSA public key in PEM");
                return new CryptoKey(key);
            }
        }

        public RSA GetRSA()
        {
            return new RSA(key);
        }
    }
}
