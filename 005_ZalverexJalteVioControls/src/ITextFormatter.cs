using System.Windows.Documents;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// Describes a class that can format a rich text box.
    /// </summary>
    public interface ITextFormatter
    {
        /// <summary>
        /// Gets the text of the specified document.
        /// </summary>
        /// <param name="document">The document to get the text from.</param>
        /// <returns>The text contained within the document; otherwise null.</returns>
        string GetText(FlowDocument document);

        /// <summary>
        /// Sets the text of the specfied document.
        /// </summary>
        /// <param name="document">The document to set the text on.</param>
        /// <param name="text">The text to set on the document.</param>
        void SetText(FlowDocument document, string text);
    }
}
