/*
 * Implements ITextFormatter as plain text: both methods build a TextRange spanning the whole
 * FlowDocument, then either read its Text or overwrite it.
 */
using System.Windows.Documents;

namespace Zalverex.JalteVio.Controls
{
    public class PlainTextFormatter : ITextFormatter
    {
        string ITextFormatter.GetText(System.Windows.Documents.FlowDocument document)
        {
            //Get a textrange which we can extract a plain-text string from
            TextRange textRange = new TextRange(
                document.ContentStart,
                document.ContentEnd
                );

            return textRange.Text;
        }

        void ITextFormatter.SetText(System.Windows.Documents.FlowDocument document, string text)
        {
            // Assigning Text replaces all existing content with unformatted text, so any
            // formatting already in the document is discarded.
            new TextRange(document.ContentStart, document.ContentEnd).Text = text;
        }
    }
}
