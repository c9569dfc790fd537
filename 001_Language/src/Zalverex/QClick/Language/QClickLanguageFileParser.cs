using System.IO;
using System.Text;

namespace Zalverex.QClick.Language
{
    /// <summary>
    /// Parser for parsing difference format language content in files.
    /// </summary>
    public class QClickLanguageFileParser : BaseParser
    {
        private string fileName;
        private Encoding textEncoding;

        /// <summary>
        /// Specify a file name to create a parser with utf-8 text encoding.
        /// </summary>
        /// <param name="filename">File provides path information.</param>
        public QClickLanguageFileParser(string filename)
        {
            // The file is not read until Update runs, so a missing path surfaces there instead of
            // in the constructor.
            fileName = filename;
            textEncoding = Encoding.UTF8;
        }

        /// <summary>
        /// Specify a file name and encoding to create a parser.
        /// </summary>
        /// <param name="filename">File provides path information.</param>
        /// <param name="encoding">Text encoding of file.</param>
        public QClickLanguageFileParser(string filename, Encoding encoding)
        {
            fileName = filename;
            textEncoding = encoding;
        }

        /// <summary>
        /// Append and Update dictionary by using an existing Dictionary.
        /// </summary>
        /// <param name="dictionary">The Dictionary needs update and append.</param>
        public override void Update(LanguageDictionary dictionary)
        {
            // The whole file is read on every call and then parsed as text, so a change on disk
            // shows up on the next Update.
            new QClickLanguageTextParser(File.ReadAllText(fileName, textEncoding)).Update(dictionary);
        }
    }
}
