namespace Zalverex.QClick.Language
{
    /// <summary>
    /// Abstract class of parser.
    /// </summary>
    public abstract class BaseParser:ILanguageParser
    {
        /// <summary>
        /// Constructor of base parse class.
        /// </summary>
        protected BaseParser()
        { }

        /// <summary>
        /// Create a new language dictionary.
        /// </summary>
        /// <returns>New dictionary of result.</returns>
        public virtual LanguageDictionary Create()
        {
            // Create always starts from an empty dictionary and lets the overridden Update fill
            // it.
            LanguageDictionary dictionary = new LanguageDictionary();
            Update(dictionary);
            return dictionary;
        }

        /// <summary>
        /// Update exists dictionary.
        /// </summary>
        /// <param name="data">An exists dictionary.</param>
        public virtual void Update(LanguageDictionary data)
        {
        }
    }
}
