using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Zalverex.QClick.Language
{
    /// <summary>
    /// A string-to-string map that also carries the language it belongs to. The language is
    /// serialized under the name "language" next to the entries.
    /// </summary>
    [Serializable]
    public class LanguageDictionary : Dictionary<string, string>
    {
        private LanguageInfo currentLanguageInfo;

        /// <summary>
        /// Constructor of Dictionary for LanguageDictionary.
        /// </summary>
        public LanguageDictionary()
        { }

        /// <summary>
        /// Constructor includes initial LanguageInfo, to create a LanguageInfo instance.
        /// </summary>
        /// <param name="langInfo">Instance of LanguageInfo.</param>
        public LanguageDictionary(LanguageInfo langInfo)
            : this()
        {
            currentLanguageInfo = langInfo;
        }

        /// <summary>
        /// Constructor includes language name, to create a LanguageInfo instance.
        /// </summary>
        /// <param name="name">Lanaguage Full name.</param>
        public LanguageDictionary(string name)
            : this()
        {
            currentLanguageInfo = new LanguageInfo(name);
        }

        /// <summary>
        /// Constructor includes serialize function of dictionary and language info.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected LanguageDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // This must read the same "language" name that GetObjectData writes, or deserializing
            // fails.
            currentLanguageInfo = (LanguageInfo)info.GetValue("language", typeof(LanguageInfo));
        }

        /// <summary>
        /// Clear members and decide if clear language info or not.
        /// </summary>
        /// <param name="isClearLanguageInfo"></param>
        public void Clear(bool isClearLanguageInfo)
        {
            // Passing false keeps the language info and removes only the entries. The text parser
            // relies on this when it reloads a dictionary.
            if (isClearLanguageInfo)
                currentLanguageInfo = null;
            base.Clear();
        }

        /// <summary>
        /// Serialize members that include language info and dictionary.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base call writes the entries first, and the language is added after them. Both
            // are needed to restore the whole object.
            base.GetObjectData(info, context);
            info.AddValue("language", currentLanguageInfo, typeof(LanguageInfo));
        }

        /// <summary>
        /// Get a Language Value by Key.
        /// </summary>
        /// <param name="key">A key of language string.</param>
        /// <returns>Value of specified key.</returns>
        public string GetValue(string key)
        {
            // The indexer throws KeyNotFoundException for a missing key. Use ContainsKey first
            // when the key may be absent.
            return this[key];
        }

        /// <summary>
        /// Set a Language Value by Key.
        /// </summary>
        /// <param name="key">A key of language string.</param>
        /// <param name="value">Value of specified key.</param>
        public void SetValue(string key, string value)
        {
            // The indexer adds a new key or overwrites an existing one, and never throws on a
            // duplicate.
            this[key] = value;
        }

        /// <summary>
        /// Get or Set current Language Info.
        /// </summary>
        public LanguageInfo CurrentLanguageInfo
        {
            get { return currentLanguageInfo; }
            set { currentLanguageInfo = value; }
        }
    }
}
