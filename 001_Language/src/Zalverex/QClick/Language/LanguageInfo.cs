using System;
using System.Globalization;

namespace Zalverex.QClick.Language
{
    /// <summary>
    /// Wraps a CultureInfo. Equality compares only culture names, so "en-US" equals "en-US" however
    /// each instance was built.
    /// </summary>
    [Serializable]
    public class LanguageInfo
    {
        private CultureInfo cultureInfo;

        /// <summary>
        /// Create a new instance of LanguageInfo using specified integer code.
        /// </summary>
        /// <returns>
        /// A new LanguageInfo instance
        /// </returns>
        /// <param name="code">
        /// The locale LCID code
        /// </param>
        public LanguageInfo(int code)
        {
            // An LCID the system does not support makes the CultureInfo constructor throw
            // CultureNotFoundException.
            this.cultureInfo = new CultureInfo(code);
        }

        /// <summary>
        /// Create a new instance of LanguageInfo using specified name.
        /// </summary>
        /// <returns>
        /// A new LanguageInfo instance
        /// </returns>
        /// <param name="name">
        /// The locale name
        /// </param>
        public LanguageInfo(string name)
        {
            // An unknown culture name throws CultureNotFoundException. An empty string gives the
            // invariant culture.
            this.cultureInfo = new CultureInfo(name);
        }

        /// <summary>
        /// Determine if has the same language name between two languages
        /// </summary>
        /// <returns>
        /// Return true if the same, else return false
        /// </returns>
        /// <param name="obj">
        /// Another instance of LanguageInfo for compare
        /// </param>
        public bool Equals(LanguageInfo obj)
        {
            // A null argument throws here, because obj.Name is read without a check.
            return this.Name == obj.Name;
        }

        /// <summary>
        /// Determine if has the same language name between two languages
        /// </summary>
        /// <returns>
        /// Return true if the same, else return false
        /// </returns>
        /// <param name="obj">
        /// Another instance of LanguageInfo or another type for compare
        /// </param>
        public override bool Equals(object obj)
        {
            // Any other type, or null, returns false instead of throwing.
            return obj is LanguageInfo && this.Equals((LanguageInfo)obj);
        }

        public override int GetHashCode()
        {
            // The hash comes from the culture while equality uses the name, so two instances with
            // the same culture name hash alike.
            return this.cultureInfo.GetHashCode();
        }

        public override string ToString()
        {
            return this.cultureInfo.ToString();
        }

        #region Definition of Properties

        /// <summary>Language name description with "language-Region".</summary>
        public string Name
        {
            get { return cultureInfo.Name; }
        }

        /// <summary>Language name description with native format.</summary>
        public string NativeName
        {
            get { return cultureInfo.NativeName; }
        }

        /// <summary>Language display name included language name and region.</summary>
        public string DisplayName
        {
            get { return cultureInfo.DisplayName; }
        }

        /// <summary>Language name description with English language.</summary>
        public string EnglishName
        {
            get { return cultureInfo.EnglishName; }
        }

        /// <summary>Language name description with two letter ISO language format.</summary>
        public string TwoLetterISOName
        {
            get { return cultureInfo.TwoLetterISOLanguageName; }
        }

        /// <summary>Language name description with WindowsName language.</summary>
        public string WindowsName
        {
            get { return cultureInfo.ThreeLetterWindowsLanguageName; }
        }

        /// <summary>Language name description with LCID code number.</summary>
        public int LCID
        {
            get { return cultureInfo.LCID; }
        }

        #endregion
    }
}
