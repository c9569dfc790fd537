using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using MindFusion.Diagramming.Wpf;
using System.Windows.Input;
using System.IO;
using System.Windows.Documents;
using Zalverex.JalteVio.Common;

namespace Zalverex.JalteVio.Controls
{
    public class QRichTextBox : TemplatedNode, InplaceEditable
    {
        private RichTextBox _richTextBox;

        #region Constants
        private const string PART_RichTextBox = "PART_RichTextBox";
        #endregion

        static QRichTextBox()
        {
            Type ownerType = typeof(QRichTextBox);
            DefaultStyleKeyProperty.OverrideMetadata(ownerType, new FrameworkPropertyMetadata(ownerType));
        }

        public QRichTextBox()
        {
            // A text-only node: it has no links and is not focusable. The inner RichTextBox
            // ignores hit testing, so mouse input reaches the node for moving, resizing and
            // dragging instead of the text.
            this.AllowIncomingLinks = false;
            this.AllowOutgoingLinks = false;
            this.Focusable = false;

            _richTextBox = VisualTreeHelperExtension.FindFirstVisualChild<RichTextBox>(this, PART_RichTextBox);
            this.HandlesStyle = (HandlesStyle)(HandlesStyle.Thin | HandlesStyle.Thumb);
            SetBounds(new Rect(350, 150, 450, 200), false, false);
            _richTextBox.IsHitTestVisible = false;
            // No background and no border, so only the text shows on the board.
            _richTextBox.BorderBrush = _richTextBox.Background = Brushes.Transparent;
            _richTextBox.BorderThickness = new Thickness(0);
        }

        public QRichTextBox(string formatText)
            : this()
        {
            FormatText = formatText;
        }

        #region Interactive Edit
        public Rect GetEditRect(Point mousePosition)
        {
            return new Rect(mousePosition, new Size(0, 0));
        }
        #endregion

        public string RTBText
        {
            get
            {
                TextRange textRange = new TextRange(
                    // TextPointer to the start of content in the RichTextBox.
                    _richTextBox.Document.ContentStart,
                    // TextPointer to the end of content in the RichTextBox.
                    _richTextBox.Document.ContentEnd
                );
                return textRange.Text;
            }
            set
            {
                TextRange textRange = new TextRange(
                    // TextPointer to the start of content in the RichTextBox.
                    _richTextBox.Document.ContentStart,
                    // TextPointer to the end of content in the RichTextBox.
                    _richTextBox.Document.ContentEnd
                );
                // UTF-8 keeps every character, and the plain text loader reads UTF-8. A null
                // value throws from GetBytes.
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(value)))
                {
                    textRange.Load(ms, DataFormats.Text);
                }
            }
        }

        /// <summary>
        /// RTF of the whole document. Getter and setter must keep the same encoding so that a saved
        /// string loads back unchanged.
        /// </summary>
        public string FormatText
        {
            get
            {
                TextRange textRange = new TextRange(
                    // TextPointer to the start of content in the RichTextBox.
                    _richTextBox.Document.ContentStart,
                    // TextPointer to the end of content in the RichTextBox.
                    _richTextBox.Document.ContentEnd
                );

                // Open a MemoryStream to receive a string of rtf format text for the flow document.
                using (MemoryStream ms = new MemoryStream())
                {
                    // Save the content of the RichTextBox into the memory stream.
                    // in rtf format.
                    textRange.Save(ms, DataFormats.Rtf);

                    // Convert the stream's bytes to a string using the system default encoding.
                    return Encoding.Default.GetString(ms.ToArray());
                }
            }
            set
            {
                // Null or empty clears the document instead of being parsed as RTF.
                if (string.IsNullOrEmpty(value))
                {
                    _richTextBox.Document.Blocks.Clear();
                }
                else
                {
                    TextRange textRange = new TextRange(
                        // TextPointer to the start of content in the RichTextBox.
                        _richTextBox.Document.ContentStart,
                        // TextPointer to the end of content in the RichTextBox.
                        _richTextBox.Document.ContentEnd
                    );

                    // open a MemoryStream of the rtf string encoded with the system default encoding.
                    using (MemoryStream ms = new MemoryStream(Encoding.Default.GetBytes(value)))
                    {
                        // Load the rtf text into the RichTextBox, with rtf data format preserved.
                        textRange.Load(ms, DataFormats.Rtf);
                    }
                }
            }
        }


        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            // Any move with the left button down starts a drag, and DoDragDrop blocks until the
            // drop ends. The data is stored under the QRichTextBox type's format, so a drop target
            // must ask for that type.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DataObject dataObject = new DataObject(typeof(QRichTextBox), this);
                DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Copy);
            }
        }

        protected override void SaveToXml(XmlElement xmlElement, XmlPersistContext context)
        {
            base.SaveToXml(xmlElement, context);
            context.WriteString(FormatText, "FormatText", xmlElement);
        }

        protected override void LoadFromXml(System.Xml.XmlElement xmlElement, XmlPersistContext context)
        {
            base.LoadFromXml(xmlElement, context);
            FormatText = context.ReadString("FormatText", xmlElement);
        }

    }

}
