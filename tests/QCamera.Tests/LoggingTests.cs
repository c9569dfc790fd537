/*
 * Tests for the logging library and its XmlConfig reader. Log is static and every test redirects
 * the process-wide TEMP variable, so all tests share one collection that never runs in parallel
 * with others. Each instance points TEMP at a new folder in its constructor and restores and
 * deletes it in Dispose, so the text file target configured by LoggingConfig.xml writes where
 * ReadLog looks. Logging tests load the program's own LoggingConfig.xml, found by walking up from
 * the test output folder, while XmlConfig tests write small XML files of their own.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Xml;
using Xunit;
using Zalverex.QClick.Logging;
using Zalverex.QClick.Logging.Configuration;

namespace QCamera.Tests
{
    /// <summary>
    /// ModuleInitializer runs SetTemp once when the test assembly loads, before any test touches
    /// Log.
    /// </summary>
    static class LoggingEnvironment
    {
        // Windows always sets TEMP. Log's static default file target, built on the first use of
        // Log by any test, reads it when the runner has no entry assembly; Linux leaves it unset.
        [ModuleInitializer]
        internal static void SetTemp()
        {
            // Only filled in when missing, so a value already set by the system stays as it is.
            if (Environment.GetEnvironmentVariable("TEMP") == null)
                Environment.SetEnvironmentVariable("TEMP", Path.GetTempPath());
        }
    }

    /// <summary>
    /// TEMP is shared by all threads, so tests in this collection must not overlap with any other
    /// test.
    /// </summary>
    [CollectionDefinition("Logging", DisableParallelization = true)]
    public class LoggingCollection { }

    /// <summary>
    /// Logging as the program sets it up: Log.Configure with 007's LoggingConfig.xml, whose text
    /// file target writes to %TEMP; each test points TEMP at a fresh folder.
    /// </summary>
    [Collection("Logging")]
    public class LoggingTests : IDisposable
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so this holds TEMP as it was before
        /// the override.
        /// </summary>
        readonly string oldTemp = Environment.GetEnvironmentVariable("TEMP");
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "qclog_" + Guid.NewGuid().ToString("N"));

        public LoggingTests()
        {
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("TEMP", dir);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("TEMP", oldTemp);
            // The log file is removed by its own path first; the recursive delete only covers what
            // resolves inside dir.
            File.Delete(LogFile);
            Directory.Delete(dir, true);
        }

        // TextFileLogTarget joins folder and name with "\\" (one Windows folder step).
        string LogFile
        {
            // The formatted text has two backslash characters between folder and name; Windows
            // collapses repeated separators, so there it names QCamera.log inside dir.
            get { return string.Format("{0}\\\\{1}{2}", dir, "QCamera", ".log"); }
        }

        static string ShippedConfig()
        {
            // Climbs parent folders from the output folder until one holds the program folder with
            // LoggingConfig.xml, and throws once the root is passed.
            for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
            {
                string f = Path.Combine(d.FullName, "007_ZalverexQCameraMain", "LoggingConfig.xml");
                if (File.Exists(f))
                    return f;
            }
            throw new FileNotFoundException("LoggingConfig.xml");
        }

        string ReadLog()
        {
            if (!File.Exists(LogFile))
                return string.Empty;
            // FileShare.ReadWrite lets the read open the file while the log target may still hold
            // it open for writing.
            using (FileStream fs = new FileStream(LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return new StreamReader(fs).ReadToEnd();
        }

        [Fact]
        public void ShippedConfigWritesInfoAndErrorToTextFile()
        {
            Log.Configure(ShippedConfig());

            // Format arguments are filled in before writing, so the entry reads "started 7".
            Log.InfoCategory.WriteMessage("started {0}", 7);
            Log.ErrorCategory.WriteMessage(new InvalidOperationException("bad state"), false);

            string text = ReadLog();
            Assert.Contains("Level: Info", text);
            Assert.Contains("Msg: started 7", text);
            Assert.Contains("Level: Error", text);
            Assert.Contains("System.InvalidOperationException: bad state", text);
        }

        [Fact]
        public void CategorySwitchedOffWritesNothing()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(ShippedConfig());
            // Switches off only the Warning category in a copy saved in dir, leaving the program's
            // file untouched.
            doc.SelectSingleNode("//category[@id='Warning']/configuration_section/enabled").InnerText = "false";
            string file = Path.Combine(dir, "logging.xml");
            doc.Save(file);
            Log.Configure(file);

            Log.WarningCategory.WriteMessage("warned");
            Log.InfoCategory.WriteMessage("informed");

            // A disabled category reports so and writes nothing, while the Info category in the
            // same configuration still writes.
            Assert.False(Log.WarningCategory.IsEnabled);
            Assert.DoesNotContain("warned", ReadLog());
            Assert.Contains("informed", ReadLog());
        }

        [Fact]
        public void AssigningASlotReplacesItsItem()
        {
            Log.Configure(ShippedConfig());
            // Configuring twice must leave four categories, not eight, so Configure replaces the
            // old set rather than adding to it.
            Log.Configure(ShippedConfig());
            Assert.Equal(4, Log.Category.Count);

            var targets = new LogTargetCollection();
            var second = new LogTargetReference();
            targets.Add(new LogTargetReference());
            // Assigning through the indexer must replace the item; Single proves no second entry
            // was inserted.
            targets[0] = second;
            Assert.Same(second, Assert.Single(targets));
        }

        [Fact]
        public void MissingOrBrokenConfigThrowsAndKeepsRunningSetup()
        {
            Log.Configure(ShippedConfig());
            string broken = Path.Combine(dir, "broken.xml");
            File.WriteAllText(broken, "<logging><categories>");

            // Both a missing file and malformed XML throw, yet the setup from the first Configure
            // must keep working.
            Assert.Throws<FileNotFoundException>(() => Log.Configure(Path.Combine(dir, "missing.xml")));
            Assert.Throws<XmlException>(() => Log.Configure(broken));

            Log.InfoCategory.WriteMessage("still logging");
            // Info still reaches the file after the failures, showing the failed loads left the
            // running setup in place.
            Assert.Contains("still logging", ReadLog());
        }

        [Fact]
        public void XmlConfigReadsTypedValuesAndSavesChanges()
        {
            string file = Path.Combine(dir, "settings.xml");
            // The id attribute becomes a pair's name and the argument attribute a point's
            // argument, with the element text as value.
            File.WriteAllText(file,
                "<configuration><name>camera</name><port>8080</port><mirror>True</mirror>" +
                "<pair id=\"mode\">fast</pair><point argument=\"1.5\">3.25</point></configuration>");

            XmlConfig config = new XmlConfig(file);
            Assert.Equal("camera", config.GetString("name"));
            Assert.Equal(8080, config.GetInt("port"));
            Assert.True(config.GetBoolean("mirror"));
            // A missing element gives back the supplied default.
            Assert.Equal(5, config.GetInt("missing", 5));
            Assert.Equal("mode", config.GetNameValuePair("pair").Name);
            Assert.Equal("fast", config.GetNameValuePair("pair").Value);
            Assert.Equal(1.5, config.GetFunctionPoint("point").Argument);
            Assert.Equal(3.25, config.GetFunctionPoint("point").Value);

            // The change stays in memory until Save; a fresh reader of the file must see 9090.
            config.SetString("port", "9090");
            config.Save();
            Assert.Equal(9090, new XmlConfig(file).GetInt("port"));
        }

        [Fact]
        public void XmlConfigSettersReplaceTheOldValue()
        {
            string file = Path.Combine(dir, "settings.xml");
            File.WriteAllText(file, "<configuration><pair id=\"mode\">fast</pair><point argument=\"1.5\">3.25</point></configuration>");

            XmlConfig config = new XmlConfig(file);
            config.SetNameValuePair("pair", "mode", "slow");
            // A path ending in an attribute step sets that attribute rather than an element.
            config.SetString("point/@argument", "2.5");
            Assert.Equal("slow", config.GetNameValuePair("pair").Value);
            Assert.Equal(2.5, config.GetFunctionPoint("point").Argument);
        }

        [Fact]
        public void XmlConfigGivesTheXPathOfANode()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<c><settings><item /><item /></settings></c>");
            XmlNode second = doc.SelectNodes("/c/settings/item")[1];
            // The position predicate counts from 1, as XPath does, so the second item is
            // position() = 2.
            Assert.Equal("/c/settings/item[position() = 2]", new XmlConfig(doc).GetXPath(second));
        }

        [Fact]
        public void XmlConfigMissingFileIsCreatedEmpty_BrokenFileThrows()
        {
            string missing = Path.Combine(dir, "new.xml");
            // A missing file is not an error: reads give defaults and the file is created on disk.
            Assert.Equal("def", new XmlConfig(missing).GetString("anything", "def"));
            Assert.True(File.Exists(missing));

            string broken = Path.Combine(dir, "broken.xml");
            File.WriteAllText(broken, "<configuration>");
            // A file that exists but is malformed throws instead of being replaced.
            Assert.Throws<XmlException>(() => new XmlConfig(broken));
        }

        [Fact]
        public void EncryptedValueWithKeyFileReadsBackPlain()
        {
            string keyFile = Path.Combine(dir, "config.key");
            // A fresh random key and IV are written in Base64, one per line, for the crypto_keys
            // entry of type file to read.
            using (RijndaelManaged alg = new RijndaelManaged())
                File.WriteAllLines(keyFile, new[] { Convert.ToBase64String(alg.Key), Convert.ToBase64String(alg.IV) });
            string file = Path.Combine(dir, "secure.xml");
            File.WriteAllText(file, "<configuration><crypto_keys><key id=\"k1\" algorithm=\"rijndael\" type=\"file\">" +
                keyFile + "</key></crypto_keys><account /></configuration>");

            XmlConfig config = new XmlConfig(file);
            // The last argument names key k1, so the value is stored encrypted: the file must not
            // contain the plain text, and a new reader must return it decrypted, non-ASCII letter
            // included.
            config.AddStringElement("account", "password", "s3cret ü", "k1");
            config.Save();

            Assert.DoesNotContain("s3cret", File.ReadAllText(file));
            Assert.Equal("s3cret ü", new XmlConfig(file).GetString("account/password"));
        }
    }
}

namespace System.Runtime.CompilerServices
{
    // Not in net48; the C# compiler only needs the attribute by name.
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}
