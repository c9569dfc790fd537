/*
 * Tests for the shared helpers in the common library: the INI settings store, language string
 * lookup, zip packing, USB id extraction, the property-name comparer, the log service's fallback
 * log and the HTML-to-XAML converter. SettingService and ResService keep process-wide state, so
 * the collection attribute keeps these tests from running alongside others that use them. Each
 * test that touches files works in a fresh folder from NewDir or under the test output folder, and
 * nothing is cleaned up afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zalverex.JalteVio.Common;

namespace QCamera.Tests
{
    // SettingService and ResService are process-wide; tests of other parts that use them join this collection.
    [Collection("Common statics")]
    public class CommonTests
    {
        /// <summary>
        /// A GUID name gives each call its own empty folder, so tests never see another test's
        /// files; the folders are left behind.
        /// </summary>
        static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void SettingServiceRoundTripsThroughIniFile()
        {
            string file = Path.Combine(NewDir(), "Config.ini");
            SettingService.SetFile(file);
            SettingService.Set("General", "Language", "English");
            SettingService.Set("Activation", "Trial", "False");
            // Same section and key in other letter case: the later read of General/Language
            // expects "Deutsch", so the store must match names without regard to case and
            // overwrite, not add.
            SettingService.Set("general", "language", "Deutsch");
            Assert.Equal("Deutsch", SettingService.Get("General", "Language", ""));
            // A section that was never written gives back the supplied default.
            Assert.Equal("200", SettingService.Get("Config-user", "ImageSize", "200"));

            // A second, empty file shows values belong to the chosen file; switching back must
            // bring the earlier values again.
            SettingService.SetFile(Path.Combine(NewDir(), "Other.ini"));
            Assert.Equal("none", SettingService.Get("General", "Language", "none"));
            SettingService.SetFile(file);
            Assert.Equal("Deutsch", SettingService.Get("General", "Language", ""));
            Assert.Equal("False", SettingService.Get("Activation", "Trial", ""));
            // Four lines in all, so the case-differing third Set must not have added a fifth
            // entry.
            Assert.Equal(4, File.ReadAllLines(file).Length);
        }

        [Fact]
        public void ResServiceFollowsTheLastLoadedLanguage()
        {
            // Language files are written into the Lang folder under the test output folder, which
            // is where LoadLanguageFile is expected to find them by name without the .ini
            // extension.
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lang");
            Directory.CreateDirectory(dir);
            // Keys are written with a leading $ but looked up without it.
            File.WriteAllText(Path.Combine(dir, "CommonTestsEn.ini"), "Lang = \"en-US\"\n$OK = OK\n$EXIT = Exit\n");
            File.WriteAllText(Path.Combine(dir, "CommonTestsDe.ini"), "Lang = \"de-DE\"\n$OK = Gut\n");

            ResService.LoadLanguageFile("CommonTestsEn");
            Assert.Equal("Exit", ResService.GetString("EXIT"));
            ResService.LoadLanguageFile("CommonTestsDe");
            Assert.Equal("Gut", ResService.GetString("OK"));
            // The German file has no EXIT entry, so the key itself comes back rather than the
            // English text: loading a file replaces the earlier language instead of merging with
            // it.
            Assert.Equal("EXIT", ResService.GetString("EXIT"));
        }

        [Fact]
        public void ZipFolderThenUnZipFileGivesTheSameFiles()
        {
            // Paths are joined with backslashes as the program does; MONO_IOMAP maps them here.
            string root = NewDir();
            // Paths are built with backslashes by hand to match how the helper's callers pass
            // them.
            string src = root + "\\src";
            Directory.CreateDirectory(src);
            File.WriteAllText(src + "\\a.txt", "first");
            File.WriteAllBytes(src + "\\b.bin", new byte[] { 0, 1, 2, 255 });

            ZipHelper.ZipFolder(src, root + "\\pack.qbf");
            ZipHelper.UnZipFile(root + "\\pack.qbf", root + "\\out", false);

            // The archive keeps the source folder's own name, so unpacked files land under
            // out\src, not directly under out.
            Assert.Equal("first", File.ReadAllText(root + "\\out\\src\\a.txt"));
            Assert.Equal(new byte[] { 0, 1, 2, 255 }, File.ReadAllBytes(root + "\\out\\src\\b.bin"));
            // A missing archive gives null rather than an exception.
            Assert.Null(ZipHelper.UnZipFile(root + "\\missing.qbf", root + "\\out", false));
        }

        /// <summary>
        /// The vid_/pid_ run is taken from a USB device path; a root-enumerated path with no such
        /// part gives an empty string.
        /// </summary>
        [Theory]
        [InlineData(@"\\?\usb#vid_eb1a&pid_279e&mi_00#7&2f3a&0&0000#{65e8773d-8f56-11d0-a3b9-00a0c9223196}\global", "vid_eb1a&pid_279e")]
        [InlineData(@"\\?\root#image#0000#{65e8773d-8f56-11d0-a3b9-00a0c9223196}\global", "")]
        public void GetUSB_Pid_VidTakesTheVidPidPart(string devicePath, string expected)
        {
            string pidVid;
            JalteVioCommon.GetUSB_Pid_Vid(devicePath, out pidVid);
            Assert.Equal(expected, pidVid);
        }

        class Entry
        {
            public DateTime CreationTime { get; set; }
        }

        [Fact]
        public void DynamicComparerSortsByCreationTimeBothWays()
        {
            // Days 3, 1, 2 of one month, so only the day decides the order.
            var items = new[] { 3, 1, 2 }.Select(d => new Entry { CreationTime = new DateTime(2024, 1, d) }).ToList();
            // The comparer takes a property name and direction as text; its Compare method is
            // passed as a Comparison delegate.
            items.Sort(new DynamicComparer<Entry>("CreationTime DESC").Compare);
            Assert.Equal(new[] { 3, 2, 1 }, items.Select(e => e.CreationTime.Day));
            items.Sort(new DynamicComparer<Entry>("CreationTime ASC").Compare);
            Assert.Equal(new[] { 1, 2, 3 }, items.Select(e => e.CreationTime.Day));
        }

        [Fact]
        public void LogServiceConfigureWritesCommonLogWhenConfigIsBroken()
        {
            // Mono takes the application-data folder from XDG_CONFIG_HOME.
            string old = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // Points the application-data folder at a new directory so Common.log starts empty;
            // the finally block restores it for later tests.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", NewDir());
            try
            {
                string config = Path.Combine(NewDir(), "LoggingConfig.xml");
                // Unclosed elements make the configuration unreadable XML.
                File.WriteAllText(config, "<logging><categories>");
                // Configure must not throw here; the test expects it to record the failure, with
                // the source marker and the config path, in Common.log instead.
                LogService.Configure(config);
                string log = File.ReadAllText(JalteVioCommon.ConfigRootPath + "\\Common.log");
                Assert.Contains("logservice.cs--", log);
                Assert.Contains(config, log);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", old);
            }
        }

        [Fact]
        public void HtmlToXamlConverterBuildsParagraphsListsAndRuns()
        {
            // Covers an entity, bold text, a line break and a list whose li tags are never closed;
            // the expected output shows each li still becoming its own ListItem and each run of
            // text its own Run with the formatting as attributes.
            string xaml = HtmlToXamlConverter.ConvertHtmlToXaml(
                "<p>Tom &amp; <b>Jerry</b><br>go</p><ul><li>one<li><i>two</i></ul>", false);
            Assert.Equal(
                "<Section xml:space=\"preserve\" xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">" +
                "<Paragraph><Run>Tom &amp; </Run><Run FontWeight=\"Bold\">Jerry</Run><LineBreak /><Run>go</Run></Paragraph>" +
                "<List MarkerStyle=\"Disc\"><ListItem><Paragraph><Run>one</Run></Paragraph></ListItem>" +
                "<ListItem><Paragraph><Run FontStyle=\"Italic\">two</Run></Paragraph></ListItem></List></Section>",
                xaml);
        }
    }
}
