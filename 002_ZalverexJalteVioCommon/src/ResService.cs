using System;
using System.IO;
using Zalverex.QClick.Language;

namespace Zalverex.JalteVio.Common
{
    /// <summary>
    /// Language strings from &lt;exe dir&gt;\Lang\&lt;name&gt;.ini (Lang = "xx-YY", then $key = value
    /// lines), read by the Language part's file parser. Each LoadLanguageFile replaces the strings
    /// of the one before, so the language can change while the program runs.
    /// </summary>
    public static class ResService
    {
        private static LanguageDictionary strings;

        public static void LoadLanguageFile(string name)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lang", name + ".ini");
            strings = new QClickLanguageFileParser(path).Create();
        }

        /// <summary>
        /// The key is given without its "$". A key that no loaded file holds comes back as
        /// itself.
        /// </summary>
        public static string GetString(string key)
        {
            LanguageDictionary current = strings;
            string value;
            return current != null && current.TryGetValue("$" + key, out value) ? value : key;
        }
    }
}
