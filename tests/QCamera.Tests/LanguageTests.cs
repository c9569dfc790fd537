/*
 * Tests the language parsers, which read one Lang line naming a culture followed by "$key = value"
 * lines. The text and file parsers must fill the same kind of dictionary, and parsing must throw
 * unless there is exactly one Lang line. Further tests check that the shipped language files in
 * the Lang folder next to the test binary are complete, and that the ini-based ResourceManager
 * reads a section file from that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zalverex.QClick.Language;

namespace QCamera.Tests
{
    public class LanguageTests
    {
        const string Text = "Lang = \"en-US\"\n$Title = Hello\n$Exit = Quit now\n";

        [Fact]
        public void TextAndFileParsersFillDictionary()
        {
            // The quotes around the Lang value are stripped, giving "en-US", and keys keep their $
            // prefix.
            LanguageDictionary fromText = new QClickLanguageTextParser(Text).Create();
            Assert.Equal("en-US", fromText.CurrentLanguageInfo.Name);
            // A value keeps its inner space ("Quit now"); only the text around the '=' is trimmed.
            Assert.Equal("Quit now", fromText["$Exit"]);

            string file = Path.GetTempFileName();
            File.WriteAllText(file, Text);
            LanguageDictionary fromFile = new QClickLanguageFileParser(file).Create();
            Assert.Equal("Hello", fromFile["$Title"]);
            // Two entries, not three: the Lang line names the culture and is not stored as a
            // string.
            Assert.Equal(2, fromFile.Count);
        }

        [Theory]
        [InlineData("$Title = Hello\n")]
        [InlineData("Lang = \"en-US\"\nLanguage = \"zh-CN\"\n$Title = Hello\n")]
        public void TextWithoutExactlyOneLangLineThrows(string text)
        {
            Assert.Throws<InvalidOperationException>(() => new QClickLanguageTextParser(text).Create());
        }

        [Fact]
        public void GetLanguageListNamesEachFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "en-US.lng"), Text);
            File.WriteAllText(Path.Combine(dir, "zh-CN.lng"), Text);
            // Both files hold the same en-US text, yet the names differ, so each name comes from
            // the file name, not from the content.
            var names = QClickLanguageBinder.GetLanguageList(dir).ConvertAll(l => l.Name);
            // Sorted because the order of the directory listing is not fixed.
            names.Sort();
            Assert.Equal(new[] { "en-US", "zh-CN" }, names);
        }

        [Fact]
        public void EveryListedLanguageFileParsesAndHoldsEveryEnglishKey()
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lang");
            LanguageDictionary english = new QClickLanguageFileParser(Path.Combine(dir, "English.ini")).Create();
            // LanguageSetting.ini lists "$<file name> = <name shown>", as the Settings dialog reads it.
            var names = new List<string>();
            foreach (string line in File.ReadAllLines(Path.Combine(dir, "LanguageSetting.ini")))
                if (line.StartsWith("$"))
                    names.Add(line.Split('=')[0].Substring(1).Trim());
            Assert.Equal(new[] { "English", "Chinese", "Russian" }, names);
            foreach (string name in names)
            {
                LanguageDictionary strings = new QClickLanguageFileParser(Path.Combine(dir, name + ".ini")).Create();
                // Each listed file must have every English key; extra keys are allowed.
                Assert.Empty(english.Keys.Except(strings.Keys));
            }
        }

        [Fact]
        public void ResourceManagerReadsIniFromLangFolder()
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lang");
            Directory.CreateDirectory(dir);
            // The ini file is written into the shipped Lang folder and left there.
            File.WriteAllText(Path.Combine(dir, "LanguageTests.ini"), "[Strings]\n$OK = Fine\n");
            ResourceManager.LoadIniFile("LanguageTests");
            // The key is looked up without its $ prefix, and the name passed to LoadIniFile
            // carries no extension.
            Assert.Equal("Fine", ResourceManager.GetString("OK", null));
            // An unknown key gives text containing the key instead of null or an exception.
            Assert.Contains("Missing", ResourceManager.GetString("Missing", null));
        }
    }
}
