using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// Rich text box of the board's text nodes. Text is the plain text and FormatText the RTF of
    /// the whole document, both through the project's formatters.
    /// </summary>
    public class RichTextBox : System.Windows.Controls.RichTextBox
    {
        private readonly ITextFormatter plainText = new PlainTextFormatter();
        private readonly ITextFormatter rtfText = new RtfFormatter();

        /// <summary>
        /// Raised when the selection changes to a non-empty one, so a format bar can show its
        /// formatting.
        /// </summary>
        public event Action<TextSelection> TextSelectedStyle;

        public string Text
        {
            get { return plainText.GetText(Document); }
            set { plainText.SetText(Document, value); }
        }

        public string FormatText
        {
            get { return rtfText.GetText(Document); }
            set { rtfText.SetText(Document, value); }
        }

        /// <summary>
        /// Set by the format bar when a list toggle changes the paragraph layout; the next text
        /// change then fits the height to the content.
        /// </summary>
        public bool IsAlign { get; set; }

        /// <summary>
        /// Fits Height to the document's content height plus padding and border.
        /// </summary>
        public void AdjustHeight()
        {
            UpdateLayout();
            Height = ExtentHeight + Padding.Top + Padding.Bottom + BorderThickness.Top + BorderThickness.Bottom;
        }

        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (!Selection.IsEmpty && TextSelectedStyle != null)
            {
                TextSelectedStyle(Selection);
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (IsAlign)
            {
                IsAlign = false;
                AdjustHeight();
            }
        }
    }
}
