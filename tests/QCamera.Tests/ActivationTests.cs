/*
 * Checks the licence check and the DES helpers against files made in a scratch directory. The
 * constructor creates a unique temporary directory for each test instance and Dispose deletes it,
 * so every test starts without a public key or licence file. Three tests expect CheckLicense to
 * refuse: without the licence file, without the key file, or with a licence that the key cannot
 * read. The last test round-trips a value through EncryptDES and DecryptDES.
 */
using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Xunit;
using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.UI;

namespace QCamera.Tests
{
    public class ActivationTests : IDisposable
    {
        /// <summary>
        /// The trailing separator lets the tests build file paths by plain concatenation, as in dir
        /// + "License.lic", and CheckLicense is handed this same string.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public ActivationTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Only the boolean result is checked; the licence data and the days left, passed by ref,
        /// are thrown away.
        /// </summary>
        private bool CheckLicense()
        {
            LicenseData ld = null;
            int leftDays = 0;
            return ActivationHelper.CheckLicense(dir, ref ld, ref leftDays);
        }

        private static AsymmetricCipherKeyPair NewKeyPair()
        {
            RsaKeyPairGenerator generator = new RsaKeyPairGenerator();
            // Each call makes a new, unrelated 1024-bit pair from fresh randomness; the mismatch
            // test needs two pairs that do not belong together.
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            return generator.GenerateKeyPair();
        }

        [Fact]
        public void CheckLicenseRefusesWithoutLicenseFile()
        {
            File.WriteAllText(dir + "publicSharp.pem", "");
            Assert.False(CheckLicense());
        }

        [Fact]
        public void CheckLicenseRefusesWithoutPublicKeyFile()
        {
            File.WriteAllText(dir + "License.lic", "");
            Assert.False(CheckLicense());
        }

        [Fact]
        public void CheckLicenseRefusesLicenceThatDoesNotDecryptWithTheKey()
        {
            StringWriter pem = new StringWriter();
            new PemWriter(pem).WriteObject(NewKeyPair().Public);
            File.WriteAllText(dir + "publicSharp.pem", pem.ToString());
            // Encrypted with the private key of another pair than the one in the PEM.
            Pkcs1Encoding engine = new Pkcs1Encoding(new RsaEngine());
            // Passing true makes the PKCS#1 engine encrypt, here with a private key, and the
            // licence file holds the Base64 of that block.
            engine.Init(true, NewKeyPair().Private);
            byte[] data = Encoding.ASCII.GetBytes("licence");
            File.WriteAllText(dir + "License.lic", Convert.ToBase64String(engine.ProcessBlock(data, 0, data.Length)));

            Assert.False(CheckLicense());
        }

        [Fact]
        public void DecryptDESReadsBackEncryptDES()
        {
            // The current time as text gives a non-empty value that changes from run to run.
            string runTime = DateTime.Now.ToString();
            string stored = JalteVioCommon.EncryptDES(runTime);
            // DecryptDES hands back its input when it cannot decrypt, so the stored value must differ.
            Assert.NotEqual(runTime, stored);
            Assert.Equal(runTime, ActivationHelper.DecryptDES(stored));
        }
    }
}
