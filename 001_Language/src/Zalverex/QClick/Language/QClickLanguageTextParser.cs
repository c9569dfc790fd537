using System;
using System.Text.RegularExpressions;

namespace Zalverex.QClick.Language
{
    /// <summary>
    /// Text Parser for parsing language content in text format.
    /// </summary>
    public class QClickLanguageTextParser : BaseParser
    {
        private string languageText;

        // Regex to get Language Info
        private static Regex langRegex = new Regex(@"^Lang(?:uage)?\s*=\s*(?<lang>""[^""]*"")",
                                                   RegexOptions.Compiled | RegexOptions.Multiline);

        // Regex with Multiline to parse a content
        private static Regex parseRegex = new Regex(@"^[^a-zA-Z_0-9](?<key>[a-zA-Z_0-9][a-zA-Z_0-9]*)\s*=\s*(?<value>.*)",
                                                    RegexOptions.Compiled | RegexOptions.Multiline);

        private const string langInValidExceptionMessage = "Language Tag or Name is invalid.";

        // Keys come with language must start with '$'
        private const string separator = "$";

        /// <summary>
        /// To initialize a new instance of QClickLanguageTextParser class content.
        /// </summary>
        /// <param name="text">The content of language setting.</param>
        public QClickLanguageTextParser(string text)
        {
            languageText = text;
        }

        /// <summary>
        /// Update specified dictionary.
        /// </summary>
        /// <param name="dictionary">LanguageDictionary instance for this function to refresh.</param>
        /// <exception cref="System.InvalidOperationException">
        /// invalid language tag or name in text string
        /// </exception>
        public override void Update(LanguageDictionary dictionary)
        {
            // Exactly one Lang or Language line in double quotes is required. None, or more than
            // one, throws.
            MatchCollection langPart = langRegex.Matches(languageText);

            if (langPart.Count != 1)
                throw new InvalidOperationException(langInValidExceptionMessage);

            // The quotes are trimmed, so Lang = "en-US" gives the name en-US.
            string fileLangName = langPart[0].Groups["lang"].Value.Trim(@"""".ToCharArray());

            // The language info is replaced only when the name differs, so an unchanged language
            // keeps its instance.
            if (dictionary.CurrentLanguageInfo == null ||
                dictionary.CurrentLanguageInfo.Name != fileLangName)
            {
                // To create a new LanguageInfo instance by specified language name.
                dictionary.CurrentLanguageInfo = new LanguageInfo(fileLangName);
            }

            // To make sure again that can clear old dictionary
            dictionary.Clear(false);

            // A key line must start with one character that is not a letter, digit or underscore,
            // for example "$Title = Hello". That character is dropped and "$" is put back in front
            // of the key. A repeated key makes Add throw.
            foreach (Match m in parseRegex.Matches(languageText))
            {
                dictionary.Add(separator + m.Groups["key"].Value, m.Groups["value"].Value.Trim());
            }
        }
    }
}
