using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Zalverex.QClick.Language
{
    /// <summary>
    /// Holds the controls whose Text is filled from their Tag, and the dictionary built by the
    /// parser. LoadLanguageDictionary must run before any lookup, or the lookups throw because the
    /// dictionary is still null.
    /// </summary>
    public class QClickLanguageBinder
    {
        private ILanguageParser parser;
        private LanguageDictionary currentLanguageDictionary = null;
        private List<Control> controls = new List<Control>();
        private const string separator = "%";

        // Regex to get Language Info
        private static Regex languageNameRegex = new Regex(@"[.]*(?<lang>[a-z]{2,3}(?:[-][a-z]+)?(?:[-][a-z]+)?)[.]*", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Add Controls of Winform
        /// </summary>
        /// <param name="collection">Collection of Controls in Winform</param>
        public void AddControls(Control.ControlCollection collection)
        {
            // Only the direct children of the collection are added. Controls nested inside panels
            // or group boxes need their own AddControls call.
            foreach (Control ctrl in collection)
            {
                controls.Add(ctrl);
            }
        }

        /// <summary>
        /// Create a new view of language that need to be initial.
        /// </summary>
        public void LoadLanguageDictionary()
        {
            this.currentLanguageDictionary = parser.Create();
            GC.Collect(1);
        }

        /// <summary>
        /// main method to bind tag value and controls
        /// </summary>
        public void ControlsTextBind()
        {
            // Controls with a null Tag keep their current text. A tag with no entry shows the
            // control name between percent signs, for example "%btnOk%".
            foreach (Control ctrl in controls)
            {
                if (ctrl.Tag != null)
                {
                    if (currentLanguageDictionary.ContainsKey(ctrl.Tag.ToString()))
                        ctrl.Text = currentLanguageDictionary[ctrl.Tag.ToString()];
                    else
                        ctrl.Text = separator + ctrl.Name + separator;
                }
            }
        }

        /// <summary>
        /// one method to bind tag value and controls
        /// </summary>
        /// <returns>
        /// Binded value
        /// </returns>
        public string BindTextByTag(object tag)
        {
            // A null tag yields "%%". A missing key yields the tag itself wrapped in percent
            // signs, so untranslated text stays visible.
            if (tag == null)
                return separator + separator;

            if (currentLanguageDictionary.ContainsKey(tag.ToString()))
                return currentLanguageDictionary[tag.ToString()];
            return separator + tag + separator;
        }

        /// <summary>
        /// Get language encoding list in default path.
        /// </summary>
        /// <returns>
        /// Language encoding list string.
        /// </returns>
        public static List<LanguageInfo> GetLanguageList(string path)
        {
            List<LanguageInfo> langList = new List<LanguageInfo>();
            // Each file name without its extension is matched for a language code. A name that
            // does not match gives an empty group value, and the culture name is passed to the
            // LanguageInfo constructor unchanged.
            foreach (string f in Directory.GetFiles(path))
            {
                string name = languageNameRegex.Match(Path.GetFileNameWithoutExtension(f)).Groups["lang"].Value;
                try
                {
                    langList.Add(new LanguageInfo(name));
                }
                catch (CultureNotFoundException)
                {
                    // Files whose names are not culture codes are skipped.
                }
            }
            return langList;
        }

        /// <summary>
        /// Get Language Message by Key
        /// </summary>
        /// <param name="key">Language key, is start with '$'</param>
        /// <returns></returns>
        public string GetMessageInfoByKey(string key)
        {
            // The text parser stores its keys with a leading "$", so the caller passes the key
            // without it.
            if (currentLanguageDictionary.ContainsKey("$" + key))
                return currentLanguageDictionary["$" + key];
            return "$" + key + ": not exists";
        }

        /// <summary>
        /// Get current Language Dictionary Info
        /// </summary>
        public LanguageDictionary CurrentLanguageDictionary
        {
            get { return currentLanguageDictionary; }
        }

        /// <summary>
        /// Get current Language Info
        /// </summary>
        public LanguageInfo CurrentLanguage
        {
            // This throws when no dictionary has been loaded yet.
            get { return currentLanguageDictionary.CurrentLanguageInfo; }
        }

        /// <summary>
        /// To stored the controls of Winform
        /// </summary>
        public List<Control> Controls
        {
            get { return controls; }
            set { controls = value; }
        }

        /// <summary>
        /// Language Parser Interface
        /// </summary>
        public ILanguageParser Parser
        {
            get { return parser; }
            set { parser = value; }
        }
    }
}
