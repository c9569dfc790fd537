/*
 * Hosts a borderless, transparent RichTextBox for editing a QRichTextBox node, together with a
 * floating format toolbar controlled through RichTextBoxFormatBarManager. Once loaded, it shows
 * the toolbar and focuses the box. When the box loses focus, RTBLostFocus is raised with the box,
 * the node and this control, unless the mouse is over the toolbar. At construction the context
 * menu is wired by each item's Tag: the "toolbar" item toggles the bar, the others go through
 * SetRightMenuItemEvent, and Cut and Copy are enabled only while a non-blank selection exists.
 * Menu captions come from ResService.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Zalverex.JalteVio.Common;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// RichTextBoxAdorner.xaml 的交互逻辑
    /// </summary>
    public partial class RichTextBoxAdorner : UserControl
    {

        private QRichTextBox _node;
        public QRichTextBox Node
        {
            get { return _node; }
            set { _node = value; }
        }

        public event Action<RichTextBox, QRichTextBox, RichTextBoxAdorner> RTBLostFocus;

        /// <summary>
        /// The manager's BarAdorner is read in the LostFocus handler and in BarPostion. The Loaded
        /// handler and the toolbar menu item show or hide the bar for richTextBox.
        /// </summary>
        RichTextBoxFormatBarManager manager = RichTextBoxFormatBarManager.GetInstance();

        MenuItem _toolMenuItem = null;
        MenuItem _copyMenuItem = null;
        MenuItem _cutMenuItem = null;

        /// <summary>
        /// These are fallback captions; InitText replaces both with localized text.
        /// ToolBarMenuItem_Click compares the toolbar item's caption with these strings to decide
        /// which way to toggle.
        /// </summary>
        string STRING_HIDETOOLBAR = "Hide Toolbar";
        string STRING_SHOWTOOLBAR = "Show Toolbar";

        public RichTextBoxAdorner(QRichTextBox NODE)
            : base()
        {
            InitializeComponent();

            // This must follow InitializeComponent because it writes to menu items created by the
            // XAML.
            InitText();

            richTextBox.BorderBrush = richTextBox.Background = Brushes.Transparent;
            richTextBox.BorderThickness = new Thickness(0);
            richTextBox.LostFocus += (sender, e) =>
            {
                // The toolbar check means that clicking on the toolbar does not count as leaving
                // the editor.
                if (RTBLostFocus != null && !manager.BarAdorner.IsMouseOver)
                {
                    RTBLostFocus(this.RTB, _node, this);
                }
            };

            // Showing the toolbar and taking focus wait for Loaded, when the box is part of the
            // visual tree.
            this.Loaded += new RoutedEventHandler(RichTextBoxAdorner_Loaded);
            // This throws if the XAML gives the box no context menu or an empty one.
            InitRTBContextMenu();


            _node = NODE;
        }

        /// <summary>
        /// 国际化
        /// </summary>
        private void InitText()
        {
            STRING_HIDETOOLBAR = ResService.GetString("HIDE_TOOLBAR");
            STRING_SHOWTOOLBAR = ResService.GetString("SHOW_TOOLBAR");

            // The localized text goes into InputGestureText, the right-hand column of each menu
            // item, not into Header.
            NewMenuItem.InputGestureText = ResService.GetString("CLEAR_TEXT");
            ImportMenuItem.InputGestureText = ResService.GetString("IMPORT");
            UndoMenuItem.InputGestureText = ResService.GetString("UNDO");
            RedoMenuItem.InputGestureText = ResService.GetString("REDO");
            CutMenuItem.InputGestureText = ResService.GetString("CUT");
            CopyMenuItem.InputGestureText = ResService.GetString("COPY");
            PasteMenuItem.InputGestureText = ResService.GetString("PASTE");
            selectMenuItem.InputGestureText = ResService.GetString("SELECT_ALL");
            // The item starts with the "hide" caption because the Loaded handler shows the
            // toolbar.
            AdornerMenuItem.InputGestureText = STRING_HIDETOOLBAR; 
        }

        private void RichTextBoxAdorner_Loaded(object sender, RoutedEventArgs e)
        {
            manager.ShowAdorner(richTextBox);
            richTextBox.Focus();
        }
        #region Prop
        public string Text
        {
            get
            {
                // Reads the whole document as plain text, so formatting is lost.
                TextRange tr = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                return tr.Text;
            }
            set
            {
                TextRange tr = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                // Line breaks are removed, so a multi-line value loads as one line. A null value
                // throws.
                value = value.Replace(Environment.NewLine, "");
                // The string is encoded as UTF-8 and loaded with DataFormats.Text, which replaces
                // the whole document with unformatted text.
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(value)))
                {
                    tr.Load(ms, DataFormats.Text);
                }
            }
        }

        public RichTextBox RTB
        {
            get
            {
                return richTextBox;
            }
        }
        #endregion
        #region 接口
        //外部接口：隐藏浮动工具条
        public void HideFormatBar()
        {
            if (manager != null)
            {
                manager.HideAdorner();
            }
        }
        /// <summary>
        /// 右键菜单，设置Click事件
        /// </summary>
        /// <param name="tag"></param>
        private void SetRightMenuItemEvent(string tag)
        {
            // mi_Click upper-cases the tags before they arrive, so a Tag of "Copy" or "copy"
            // reaches the same case. Unknown tags do nothing.
            switch (tag)
            {
                case "REDO":
                    richTextBox.Redo();
                    break;
                case "UNDO":
                    richTextBox.Undo();
                    break;
                case "CUT":
                    richTextBox.Cut();
                    break;
                case "COPY":
                    richTextBox.Copy();
                    break;
                case "PASTE":
                    richTextBox.Paste();
                    break;
                case "NEW":
                    richTextBox.Text = string.Empty;
                    break;
                case "IMPORT":
                    ImportText();
                    break;
                case "SELECT":
                    SelectAll();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 初始化右键菜单，并添加事件
        /// </summary>
        private void InitRTBContextMenu()
        {
            // Each MenuItem with a non-null Tag gets one Click handler: ToolBarMenuItem_Click for
            // "toolbar" and mi_Click for the rest. Untagged items and non-MenuItem entries are
            // left alone.
            if (richTextBox != null && richTextBox.ContextMenu != null && richTextBox.ContextMenu.Items.Count > 0)
            {
                ContextMenu cm = richTextBox.ContextMenu;
                cm.Opened += new RoutedEventHandler(cm_Opened);
                int i = 0;
                for (i = 0; i < cm.Items.Count; i++)
                {

                    if (cm.Items[i] is MenuItem)
                    {
                        MenuItem mi = (MenuItem)cm.Items[i];
                        if (mi.Tag != null)
                        {
                            if (mi.Tag.ToString().Equals("toolbar", StringComparison.CurrentCultureIgnoreCase))
                            {
                                _toolMenuItem = mi;
                                mi.Click += new RoutedEventHandler(ToolBarMenuItem_Click);
                            }
                            else
                            {
                                // Cut and Copy are kept so cm_Opened can enable or disable them;
                                // their clicks still go through mi_Click.
                                if (mi.Tag.ToString().Equals("Copy", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    _copyMenuItem = mi;
                                }
                                else if (mi.Tag.ToString().Equals("Cut", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    _cutMenuItem = mi;
                                }
                                mi.Click += new RoutedEventHandler(mi_Click);
                            }
                        }
                    }
                }
            }
            else
            {
                throw new Exception("Exception: RichTextBox.ContextMenu");
            }
        }
        /// <summary>
        /// contenxtMenu Open事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cm_Opened(object sender, RoutedEventArgs e)
        {
            // A selection made only of whitespace counts as empty. Here both items change only if
            // both were found; in the other branch a missing item throws, and the empty catch
            // discards the exception.
            if (string.IsNullOrEmpty(richTextBox.Selection.Text.Trim()))
            {
                if (_cutMenuItem != null && _copyMenuItem != null)
                {
                    _cutMenuItem.IsEnabled = false;
                    _copyMenuItem.IsEnabled = false;
                }
            }
            else
            {
                try
                {
                    _cutMenuItem.IsEnabled = true;
                    _copyMenuItem.IsEnabled = true;
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// 设置工具条
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolBarMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            // The caption doubles as the toggle state: the "show" caption means the bar is hidden.
            // A caption that matches neither string changes nothing.
            if (mi.InputGestureText.Equals(STRING_SHOWTOOLBAR, StringComparison.CurrentCultureIgnoreCase))
            {
                manager.ShowAdorner(richTextBox);
                mi.InputGestureText = STRING_HIDETOOLBAR;
            }
            else if (mi.InputGestureText.Equals(STRING_HIDETOOLBAR, StringComparison.CurrentCultureIgnoreCase))
            {
                manager.HideAdorner();
                mi.InputGestureText = STRING_SHOWTOOLBAR;
            }
        }
        /// <summary>
        /// 右键菜单Click事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mi_Click(object sender, RoutedEventArgs e)
        {
            // Upper-casing makes the Tag match the upper-case cases in SetRightMenuItemEvent
            // regardless of its original casing.
            string tag = (sender as MenuItem).Tag.ToString();
            SetRightMenuItemEvent(tag.ToUpper());
        }
        /// <summary>
        /// 右键菜单,"import"动作的实现
        /// </summary>
        public void ImportText()
        {
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Filter = "RTF File(*.rtf)|*.rtf|Text File(*.txt)|*.txt";
            string fileName = string.Empty;
            // Cancelling the dialog returns false and leaves the document unchanged.
            if (ofd.ShowDialog().Value)
            {
                fileName = ofd.FileName;
                using (System.IO.FileStream fs = System.IO.File.OpenRead(fileName))
                {
                    string extension = System.IO.Path.GetExtension(fileName);
                    // The range is empty and sits at ContentEnd, so the file's content is appended
                    // after the existing text rather than replacing it.
                    TextRange tr = new TextRange(richTextBox.Document.ContentEnd, richTextBox.Document.ContentEnd);
                    string property = DataFormats.Text;
                    // Extensions are compared case-insensitively. Any other extension returns
                    // without loading, and the using block still closes the file.
                    if (string.Compare(extension, ".RTF", true) == 0)
                    {
                        property = DataFormats.Rtf;
                    }
                    else if (string.Compare(extension, ".TXT", true) == 0)
                    {
                        property = DataFormats.Text;
                    }
                    else
                    {
                        return;
                    }
                    tr.Load(fs, property);
                }
            }
        }
        private void SelectAll()
        {
            richTextBox.SelectAll();
        }
        #endregion

        #region 工具条
        public Rect BarPostion
        {
            get
            {
                // Gives the toolbar's offset and rendered size, or an empty rect at the origin
                // when there is no manager or bar.
                if (manager != null && manager.BarAdorner != null)
                {
                    return new Rect(manager.BarAdorner.OffsetLeft, manager.BarAdorner.OffsetTop, manager.BarAdorner.ActualWidth, manager.BarAdorner.ActualHeight);
                }
                return new Rect(0, 0, 0, 0);
            }
        }
        public Size RTBSize
        {
            get
            {
                // Both dimensions are 0 until the box has been through layout.
                return new Size(richTextBox.ActualWidth, richTextBox.ActualHeight);
            }
        }
        #endregion
    }
}
