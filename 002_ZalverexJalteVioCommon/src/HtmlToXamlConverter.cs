/*
 * A regex splits the HTML into comment or declaration tokens, tags and text, and Writer streams
 * them into an XmlWriter. Writer keeps a stack of open block elements and counters for bold,
 * italic, underline and hidden nesting. Text becomes Runs inside a Paragraph that is opened on
 * demand. Block tags close the current paragraph, and list tags open and close List and ListItem
 * elements. At the end every open block is closed before the root.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;

namespace Zalverex.JalteVio.Common
{
    /// <summary>
    /// Converts ordinary HTML text into XAML that TextRange.Load accepts: p, div and h1-h6 become
    /// Paragraphs, br a LineBreak, ul/ol/li a List, b/strong, i/em and u set the weight, style and
    /// underline of the Runs, and character entities are decoded. Other tags keep only their
    /// text; head, script and style are dropped.
    /// </summary>
    public static class HtmlToXamlConverter
    {
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        /// <summary>
        /// The alternatives are tried in order: a comment or "&lt;!...&gt;" declaration, then a tag
        /// whose attributes are skipped, then text up to the next "&lt;" or a lone "&lt;" that
        /// starts no tag, so "a &lt; b" stays text.
        /// </summary>
        private static readonly Regex tokenRegex = new Regex(
            @"(?<comment><!--.*?-->|<![^>]*>)|<(?<close>/)?(?<name>[a-zA-Z][a-zA-Z0-9]*)[^>]*>|(?<text>[^<]+|<)",
            RegexOptions.Singleline | RegexOptions.Compiled);

        public static string ConvertHtmlToXaml(string htmlString, bool asFlowDocument)
        {
            var output = new StringWriter();
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true };
            using (XmlWriter xaml = XmlWriter.Create(output, settings))
            {
                // Null input is treated as empty and gives only the root element.
                new Writer(xaml).Convert(htmlString ?? string.Empty, asFlowDocument ? "FlowDocument" : "Section");
            }
            return output.ToString();
        }

        private class Writer
        {
            private readonly XmlWriter xaml;
            // Open XAML block elements below the root: List, ListItem and Paragraph.
            private readonly Stack<string> blocks = new Stack<string>();
            /// <summary>
            /// Nesting depths; Max(0, ...) keeps a stray closing tag at 0, so a "&lt;/b&gt;" before
            /// any "&lt;b&gt;" does not cancel a later "&lt;b&gt;".
            /// </summary>
            private int bold, italic, underline, hidden;

            public Writer(XmlWriter xaml)
            {
                this.xaml = xaml;
            }

            public void Convert(string html, string root)
            {
                xaml.WriteStartElement(root, XamlNamespace);
                // Without this, the single spaces that Text keeps at the ends of Runs could be
                // lost when the XAML is loaded.
                xaml.WriteAttributeString("xml", "space", null, "preserve");
                foreach (Match m in tokenRegex.Matches(html))
                {
                    HtmlTokenType type = m.Groups["comment"].Success ? HtmlTokenType.Comment
                        : m.Groups["text"].Success ? HtmlTokenType.Text
                        : m.Groups["close"].Success ? HtmlTokenType.ClosingTagStart : HtmlTokenType.OpeningTagStart;
                    if (type == HtmlTokenType.Text)
                        Text(WebUtility.HtmlDecode(m.Value));
                    else if (type != HtmlTokenType.Comment)
                        Tag(m.Groups["name"].Value.ToLowerInvariant(), type == HtmlTokenType.OpeningTagStart);
                }
                // Closing every open List, ListItem or Paragraph keeps the output well formed when
                // the HTML leaves tags open.
                while (blocks.Count > 0)
                    Close();
                xaml.WriteEndElement();
            }

            private void Tag(string name, bool open)
            {
                int step = open ? 1 : -1;
                switch (name)
                {
                    case "b": case "strong": bold = System.Math.Max(0, bold + step); break;
                    case "i": case "em": italic = System.Math.Max(0, italic + step); break;
                    case "u": case "ins": underline = System.Math.Max(0, underline + step); break;
                    case "head": case "script": case "style": hidden = System.Math.Max(0, hidden + step); break;
                    // A LineBreak must sit inside a Paragraph, so one is opened first, inside a
                    // ListItem when a List is on top.
                    case "br":
                        OpenParagraph();
                        xaml.WriteElementString("LineBreak", XamlNamespace, null);
                        break;
                    case "p": case "div": case "h1": case "h2": case "h3": case "h4": case "h5": case "h6":
                        // This runs for both opening and closing tags, so the next text starts a
                        // new Paragraph; headings raise bold on open and lower it on close.
                        CloseParagraph();
                        if (name[0] == 'h')
                            bold = System.Math.Max(0, bold + step);
                        break;
                    case "ul": case "ol":
                        if (open)
                        {
                            CloseParagraph();
                            // A List directly inside a List needs a ListItem between them:
                            // "<ul><ul>" gets one, but "<ul><li>a<ul>" already has a ListItem on
                            // top once the paragraph is closed.
                            if (blocks.Count > 0 && blocks.Peek() == "List")
                                Open("ListItem");
                            Open("List");
                            xaml.WriteAttributeString("MarkerStyle", name == "ol" ? "Decimal" : "Disc");
                        }
                        else if (blocks.Contains("List"))
                        {
                            // Pops the Paragraph and ListItem above the innermost List, then that
                            // List itself.
                            while (Close() != "List") { }
                        }
                        break;
                    case "li":
                        // An li outside any List is ignored; inside one, both opening and closing
                        // li close back to the innermost List, and only the opening tag starts a
                        // ListItem.
                        if (blocks.Contains("List"))
                        {
                            while (blocks.Peek() != "List")
                                Close();
                            if (open)
                                Open("ListItem");
                        }
                        break;
                }
            }

            private void Text(string text)
            {
                // Runs of HTML white space become one space; a new paragraph drops the leading one.
                text = Regex.Replace(text, "[ \t\r\n\f]+", " ");
                if (blocks.Count == 0 || blocks.Peek() != "Paragraph")
                    text = text.TrimStart(' ');
                // Checked after trimming, so white space between block tags never opens an empty
                // Paragraph.
                if (hidden > 0 || text.Length == 0)
                    return;
                OpenParagraph();
                xaml.WriteStartElement("Run", XamlNamespace);
                if (bold > 0) xaml.WriteAttributeString("FontWeight", "Bold");
                if (italic > 0) xaml.WriteAttributeString("FontStyle", "Italic");
                if (underline > 0) xaml.WriteAttributeString("TextDecorations", "Underline");
                xaml.WriteString(text);
                xaml.WriteEndElement();
            }

            private void OpenParagraph()
            {
                if (blocks.Count > 0 && blocks.Peek() == "Paragraph")
                    return;
                // Text directly inside a List gets its own ListItem.
                if (blocks.Count > 0 && blocks.Peek() == "List")
                    Open("ListItem");
                Open("Paragraph");
            }

            private void CloseParagraph()
            {
                if (blocks.Count > 0 && blocks.Peek() == "Paragraph")
                    Close();
            }

            private void Open(string element)
            {
                xaml.WriteStartElement(element, XamlNamespace);
                blocks.Push(element);
            }

            /// <summary>
            /// Returns the popped name so that callers can stop at a List.
            /// </summary>
            private string Close()
            {
                xaml.WriteEndElement();
                return blocks.Pop();
            }
        }
    }
}
