// Stand-in for the OpenSSL.NET (ManagedOpenSsl) library, which is not served here: only what
// ActivationHelper calls. A BIO is the content of a file, read when it is opened.
using System;
using System.IO;

namespace OpenSSL.Core
{
    public class BIO
    {
        internal byte[] Data { get; }

        private BIO(byte[] data)
        {
            Data = data;
        }

        /// <summary>Opens a file BIO; only reading ("r", "rb") is supported.</summary>
        public static BIO File(string filename, string mode)
        {
            if (!mode.StartsWith("r"))
                throw new NotSupportedException("BIO.File mode " + mode);
            return new BIO(System.IO.File.ReadAllBytes(filename));
        }
    }
}
