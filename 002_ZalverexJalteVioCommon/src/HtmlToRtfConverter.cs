/*
 * Converts HTML to RTF in two steps: the HTML is turned into XAML, the XAML is loaded into a
 * RichTextBox document, and that document is saved back out as RTF text.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Zalverex.JalteVio.Common
{
    public static class HtmlToRtfConverter
    {
        public static string ConvertHtmlToRtf(string htmlText)
        {
            return ConvertXamlToRtf(HtmlToXamlConverter.ConvertHtmlToXaml(htmlText, false));
        }

        private static string ConvertXamlToRtf(string xamlText)
        {
            // A WPF control, so the calling thread must be STA.
            var richTextBox = new RichTextBox();
            // Empty XAML gives an empty string, not an empty RTF document.
            if (string.IsNullOrEmpty(xamlText))
            {
                return string.Empty;
            }
            var textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            using (var stream = new MemoryStream())
            {
                using (var writer = new StreamWriter(stream))
                {
                    writer.Write(xamlText);
                    writer.Flush();
                    stream.Seek(0, SeekOrigin.Begin);
                    // Load runs inside the writer's using block, because disposing the writer also
                    // closes the stream under it.
                    textRange.Load(stream, DataFormats.Xaml);
                }
            }

            using (var stream = new MemoryStream())
            {
                // The range is taken afresh from the document's current start and end, so the save
                // covers the whole loaded document.
                textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                textRange.Save(stream, DataFormats.Rtf);
                stream.Seek(0, SeekOrigin.Begin);
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
