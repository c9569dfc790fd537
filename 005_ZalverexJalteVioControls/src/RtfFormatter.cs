using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Documents;

namespace Zalverex.JalteVio.Controls
{
    public class RtfFormatter : ITextFormatter
    {
        string ITextFormatter.GetText(System.Windows.Documents.FlowDocument document)
        {
            //Get a textrange which we can extract rtf from
            if (document != null)
            {
                TextRange documentTextRange = new TextRange(
                    document.ContentStart, document.ContentEnd
                    );

                using (MemoryStream stream = new MemoryStream())
                {
                    //Save the document to this stream in rtf
                    documentTextRange.Save(stream, DataFormats.Rtf);

                    //Get a string from the stream
                    return (Encoding.Default.GetString(stream.ToArray()));
                }
            }

            return string.Empty;
        }

        void ITextFormatter.SetText(System.Windows.Documents.FlowDocument document, string text)
        {
            try
            {
                // Null or empty text clears all blocks instead of parsing it as RTF.
                if (string.IsNullOrEmpty(text))
                {
                    document.Blocks.Clear();
                }
                else
                {
                    //Get a textrange which we can load the rtf into
                    TextRange documentTextRange = new TextRange(
                        document.ContentStart,
                        document.ContentEnd
                        );

                    //Get a memorystream from the string
                    using (MemoryStream stream = new MemoryStream(Encoding.Default.GetBytes(text)))
                    {
                        //Load the stream into the textrange
                        documentTextRange.Load(stream, DataFormats.Rtf);
                    }
                }
            }
            catch
            {
                // Any failure, including a null document, becomes a NotImplementedException and
                // the original exception is dropped.
                throw new NotImplementedException("Data provided is not in the correct RTF format.");
            }
        }
    }
}
