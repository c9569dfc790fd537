namespace Zalverex.QClick.Language
{
    /// <summary>
    /// Base interface of all parsers.
    /// </summary>
    public interface ILanguageParser
    {
        /// <summary>
        /// Create a new language dictionary.
        /// </summary>
        /// <returns>New dictionary of result.</returns>
        LanguageDictionary Create();

        /// <summary>
        /// Update exists dictionary.
        /// </summary>
        /// <param name="dictionary">An exists dictionary.</param>
        void Update(LanguageDictionary dictionary);
    }
}
