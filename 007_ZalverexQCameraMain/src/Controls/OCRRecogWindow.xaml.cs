/*
 * Hosts an OCR window that shows a picture, runs text recognition on it and overlays the found
 * text boxes on a canvas where they can be selected and copied. A picture arrives through
 * InputPicturePath, the browse dialog, a clipboard paste or the left/right arrows, which walk the
 * image list collected from the picture's folder. Recognition goes through btnRecog_Click, which
 * picks the VolcOCRUser service or an external PaddleOCR run from the checked radio button. Each
 * engine clears the old results, fills CanvasTextSelectionHelper with text boxes and puts the
 * joined text in txtRecogResult. The helper is created in Window_Loaded, so the handlers that use
 * it need the window to be loaded first.
 */
using Microsoft.Win32;
using PaddleOCRSharp;
using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.Common.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// Interaction logic for OCRRecogWindow.xaml
    /// </summary>
    public partial class OCRRecogWindow : Window
    {
        /// <summary>
        /// Created in Window_Loaded and null until then; every handler that resets or queries the
        /// selection depends on it.
        /// </summary>
        private CanvasTextSelectionHelper _canvasTSHelper;
        /// <summary>
        /// Read only in Window_Loaded, so the caller has to set it before the window loads for the
        /// picture to appear.
        /// </summary>
        public string InputPicturePath { get; set; }
        private string _initialPath = JalteVioCommon.WebcamResourceRootPath;
        /// <summary>
        /// Full paths of the images found under InitialPath; the arrow buttons look up the current
        /// path in it with an exact string match.
        /// </summary>
        private List<string> _imgListInFolder = new List<string>();
        public string InitialPath
        {
            get { return _initialPath; }
            // Every assignment rescans the folder tree, even when the value is unchanged.
            set
            {
                _initialPath = value;
                OnInitialPathChanged();
            }
        }

        /// <summary>
        /// Rebuilds _imgListInFolder from every file under _initialPath, including subfolders,
        /// whose lower-cased extension is one of the four image types, so "A.JPG" is included.
        /// </summary>
        private void OnInitialPathChanged()
        {
            _imgListInFolder.Clear();
            HashSet<string> validExtensions = new HashSet<string> { ".jpg", ".jpeg", ".png", ".bmp" };

            try
            {
                // EnumerateFiles yields lazily, so an access error while walking a subfolder lands
                // in the outer catch and leaves the list holding only the files found up to that
                // point.
                foreach (var file in Directory.EnumerateFiles(_initialPath, "*.*", SearchOption.AllDirectories))
                {
                    try
                    {
                        if (validExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
                        {
                            _imgListInFolder.Add(file);
                        }
                    }
                    catch (UnauthorizedAccessException)
                    {
                        continue;
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
        }


        public OCRRecogWindow()
        {
            InitializeComponent();
            lblSelPic.Content = ResService.GetString("SELECTAPICTURE");
            btnBrowse.Content = ResService.GetString("BROWSE");
            btnRecog.Content = ResService.GetString("RECOGNIZE");
            miPaste.Header = ResService.GetString("PASTE");
            InitText();
        }
        private void InitText()
        {
            btnCopyAll.ToolTip = ResService.GetString("COPY_ALL");
        }
        /// <summary>
        /// Loads the preset picture, scans its folder and creates the selection helper; the arrows
        /// stay disabled unless the folder holds at least two images.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtInputPicPath.Text = InputPicturePath;
            if (File.Exists(InputPicturePath))
            {
                UpdatePicture(InputPicturePath);

                // Set after the picture loads; the setter fills _imgListInFolder, which the two
                // lines below use to enable the arrows.
                InitialPath = Path.GetDirectoryName(InputPicturePath);

                LeftBtn.IsEnabled = _imgListInFolder.Count > 1;
                RightBtn.IsEnabled = _imgListInFolder.Count > 1;
            }

            _canvasTSHelper = new CanvasTextSelectionHelper(this, viewBox, OverlayCanvas);
            // The canvas must be focusable so that Canvas_PreviewMouseDown can give it keyboard
            // focus for the copy and select-all commands.
            OverlayCanvas.Focusable = true;

            // With the language setting "Russian" the rbtnOnline and rbtnVolc choices are hidden,
            // which leaves only local recognition to choose.
            if (SettingService.Get("General", "Language", "English") == "Russian")
            {
                rbtnOnline.Visibility = Visibility.Hidden;
                rbtnVolc.Visibility = Visibility.Hidden;
            }

            AttachScrollViewer();
        }
        /// <summary>
        /// Keeps the copy-all button next to the end of the result text whenever the text changes
        /// or the box scrolls.
        /// </summary>
        private void AttachScrollViewer()
        {
            txtRecogResult.TextChanged += (s, e) => UpdateButtonPosition();
            // The ScrollViewer is looked up once here; if the template has none yet, only the
            // TextChanged hook is in place.
            var scrollViewer = txtRecogResult.FindVisualChild<ScrollViewer>();
            if (scrollViewer != null)
            {
                scrollViewer.ScrollChanged += (s, e) => UpdateButtonPosition();
            }
        }

        /// <summary>
        /// Hides the button when the result box has no height or no text; otherwise it places the
        /// button after layout has run.
        /// </summary>
        private void UpdateButtonPosition(object sender = null, EventArgs e = null)
        {
            if (txtRecogResult.ActualHeight == 0 ||
                string.IsNullOrEmpty(txtRecogResult.Text))
            {
                btnCopyAll.Margin = new Thickness(0, 0, 0, 0);
                btnCopyAll.Visibility = Visibility.Hidden;
                return;
            }

            // Deferred to Loaded priority so that GetRectFromCharacterIndex measures the text
            // after the new content has been laid out.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() =>
            {
                int lastPos = Math.Max(0, txtRecogResult.Text.Length - 1);
                Rect endRect = txtRecogResult.GetRectFromCharacterIndex(lastPos);

                double rightX = endRect.Right;
                double maxRightX = txtRecogResult.ActualWidth - 17;
                double adjustedRightX = Math.Min(rightX, maxRightX);

                var scrollViewer = txtRecogResult.FindVisualChild<ScrollViewer>();
                // endRect is treated as relative to the viewport, so adding VerticalOffset gives
                // its position in the whole content. Example: offset 100, viewport 200 and button
                // height 24 give visibleBottom 300; an endRect.Bottom of 150 gives 250, which is
                // no more than 276, so the button sits under the last character.
                double contentBottom = endRect.Bottom + scrollViewer.VerticalOffset;
                double visibleBottom = scrollViewer.VerticalOffset + scrollViewer.ViewportHeight;

                double targetY;
                if (contentBottom <= visibleBottom - btnCopyAll.ActualHeight)
                {
                    targetY = endRect.Bottom;
                }
                else
                {
                    // When the end of the text would push the button past the viewport, it is
                    // pinned to the viewport bottom instead. With the numbers above and
                    // endRect.Bottom 190, contentBottom 290 exceeds 276, so targetY = 300 - 100 -
                    // 24 = 176.
                    targetY = visibleBottom - scrollViewer.VerticalOffset - btnCopyAll.ActualHeight;
                }

                maxRightX = txtRecogResult.ActualWidth - 17;
                // Converted to the parent's coordinates because the button's Margin is laid out in
                // the parent; only the Y of the result is applied, and horizontally the button is
                // right-aligned with a 17-pixel right margin.
                var point = txtRecogResult.TransformToAncestor(txtRecogResult.Parent as Visual)
                                          .Transform(new Point(adjustedRightX, targetY));

                btnCopyAll.Margin = new Thickness(0, point.Y, 17, 0);
                btnCopyAll.HorizontalAlignment = HorizontalAlignment.Right;
                btnCopyAll.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// Hides file selection and the arrows for the embedded use; passing false does not show
        /// them again.
        /// </summary>
        public void SetSimpleMode(bool bSimple)
        {
            if (bSimple)
            {
                grdFileSelection.Visibility = Visibility.Hidden;
                LeftBtn.Visibility = Visibility.Hidden;
                RightBtn.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Forces local recognition shortly after the call. A one-shot thread-pool timer, due after
        /// 10 ms with no period, marshals the work to the UI thread.
        /// </summary>
        public void DoRecognize()
        {
            System.Threading.Timer timer = null;
            timer = new System.Threading.Timer((obj) =>
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // The Checked handlers are detached while the radios change, because
                    // rbtnLocal_Checked would otherwise start a second recognition alongside the
                    // direct call below.
                    rbtnOnline.Checked -= new RoutedEventHandler(rbtnOnline_Checked);
                    rbtnVolc.Checked -= new RoutedEventHandler(rbtnOnline2_Checked);
                    rbtnLocal.Checked -= new RoutedEventHandler(rbtnLocal_Checked);
                    rbtnOnline.IsChecked = false;
                    rbtnVolc.IsChecked = false;
                    rbtnLocal.IsChecked = true;
                    rbtnOnline.Checked += new RoutedEventHandler(rbtnOnline_Checked);
                    rbtnVolc.Checked += new RoutedEventHandler(rbtnOnline2_Checked);
                    rbtnLocal.Checked += new RoutedEventHandler(rbtnLocal_Checked);

                    btnRecog_Click(this, new RoutedEventArgs());
                }));
                // The timer is declared before it is assigned so the callback can capture and
                // dispose it after its single run.
                timer.Dispose();
            }, null, 10, Timeout.Infinite);
        }
        /// <summary>
        /// Shows a picture file and sizes the overlay canvas to it so that text boxes line up with
        /// the image.
        /// </summary>
        private void UpdatePicture(string picturePath)
        {
            if (PreviewImage == null || OverlayCanvas == null)
            {
                return;
            }

            PreviewImage.Source = null;
            GC.Collect();

            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(picturePath);
            // OnLoad reads the whole file at EndInit, so the file is not kept open; the paste path
            // relies on this when it overwrites ocr_input.jpg.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.EndInit();

            PreviewImage.Source = bitmap;
            // Width and Height of a BitmapImage are in device-independent units derived from the
            // image DPI, not raw pixel counts.
            OverlayCanvas.Width = bitmap.Width;
            OverlayCanvas.Height = bitmap.Height;            
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "(*.jpg;*.jpeg;*.png;*.bmp)|*.jpg;*.jpeg;*.png;*.bmp";
            dialog.Title = "Select a picture";
            dialog.InitialDirectory = InitialPath;

            if (dialog.ShowDialog().GetValueOrDefault())
            {
                try
                {
                    txtInputPicPath.Text = dialog.FileName;
                    // Changing the folder rescans the image list that the arrows walk.
                    InitialPath = Path.GetDirectoryName(txtInputPicPath.Text);
                    UpdatePicture(txtInputPicPath.Text);
                    _canvasTSHelper.Reset();
                    txtRecogResult.Text = "";
                }
                catch (Exception)
                {
                    return;
                }
            }
        }
        /// <summary>
        /// Maps a format name to a WPF encoder without regard to case, treating "JPG" and "JPEG" as
        /// the same; an unknown name returns null.
        /// </summary>
        private static BitmapEncoder GetEncoder(string format)
        {
            switch (format.ToUpper())
            {
                case "PNG":
                    return new PngBitmapEncoder();
                case "JPEG":
                case "JPG":
                    return new JpegBitmapEncoder();
                case "BMP":
                    return new BmpBitmapEncoder();
                case "GIF":
                    return new GifBitmapEncoder();
                case "TIFF":
                    return new TiffBitmapEncoder();
            }
            return null;
        }
        /// <summary>
        /// Writes the clipboard image to filePath as JPEG and returns true only when a file was
        /// written. FileMode.Create overwrites an existing file, and a missing directory or any
        /// other error returns false.
        /// </summary>
        private bool SavePicInClipboard(string filePath)
        {
            if (Clipboard.ContainsImage())
            {
                try
                {
                    string format = "JPG";
                    BitmapSource image = Clipboard.GetImage();
                    BitmapEncoder encoder = GetEncoder(format);
                    if (encoder == null)
                    {
                        return false;
                    }
                    encoder.Frames.Add(BitmapFrame.Create(image));
                    using (var fileStream = new System.IO.FileStream(filePath, System.IO.FileMode.Create))
                    {
                        encoder.Save(fileStream);
                    }
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Pastes the clipboard image into the fixed OCR input file under the customer resource
        /// root and shows it.
        /// </summary>
        private void SavePictureInClipboard()
        {
            string strFolder = System.IO.Path.Combine(JalteVioCommon.CustomerResourceRootPath, "OCR");
            string strFilePath = System.IO.Path.Combine(strFolder, "ocr_input.jpg");
            if (SavePicInClipboard(strFilePath))
            {
                txtInputPicPath.Text = strFilePath;
                UpdatePicture(strFilePath);
            }
        }

        #region OCR Recog
        /// <summary>
        /// Online recognition through VolcOCRUser; returns quietly when the path box is empty or
        /// names no existing file, and otherwise clears old results and shows the wait cursor until
        /// a callback finishes.
        /// </summary>
        private void VolcEngineOCR()
        {
            if (string.IsNullOrEmpty(txtInputPicPath.Text.Trim()))
            {
                return;
            }
            if (!File.Exists(txtInputPicPath.Text.Trim()))
            {
                return;
            }
            txtRecogResult.Text = "";
            _canvasTSHelper.Reset();

            string outputImage = System.IO.Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".png");
            this.Cursor = Cursors.Wait;

            string strInputImage = txtInputPicPath.Text;
            VolcEngine.VolcOCRUser.OCR_Recog(txtInputPicPath.Text.Trim(),
            (string result) => {
                // Parsing runs on a pool thread, and the overlay and text are then updated through
                // the Dispatcher because they belong to the UI thread.
                Task.Run(() =>
                {
                    OcrResultParam resultParam;
                    var strAllText = VolcEngine.VolcOCRUser.ParseResult(result, out resultParam);

                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        _canvasTSHelper.BeginAddTextRect();
                        foreach (var lBlock in resultParam.TextBlocks)
                        {
                            _canvasTSHelper.AddTextBox(lBlock.BoxPoints, lBlock.Text);
                        }
                        _canvasTSHelper.EndAddTextRect();
                        txtRecogResult.Text = strAllText;
                        txtRecogResult.ScrollToEnd();
                        this.Cursor = Cursors.Arrow;
                    }));
                });
            },
            (string errString)=>{
                // On failure the error text is shown and the wait cursor is restored, while the
                // previous results stay cleared.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    MessageBox.Show(this, "OCR recognition failed, error code:" + errString);
                    this.Cursor = Cursors.Arrow;
                }));
                this.Dispatcher.BeginInvoke((Action)(() => this.Cursor = Cursors.Arrow));
            });
        }

        /// <summary>
        /// In-process recognition through the PaddleOCRHelper singleton; the recognizer writes an
        /// annotated copy of the picture, which then replaces the preview.
        /// </summary>
        private void LocalOCR()
        {
            if (string.IsNullOrEmpty(txtInputPicPath.Text.Trim()))
            {
                return;
            }
            if (!File.Exists(txtInputPicPath.Text.Trim()))
            {
                return;
            }
            txtRecogResult.Text = "";
            _canvasTSHelper.Reset();

            // A GUID-based file name in the temp folder keeps repeated runs from writing to the
            // same output file.
            string outputImage = System.IO.Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".png");
            this.Cursor = Cursors.Wait;

            string strInputImage = txtInputPicPath.Text;
            Task.Run(() =>
            {   
                PaddleOCRHelper.Instance.PaddleOCR_Recog(strInputImage, strInputImage, outputImage, out OcrResultParam resultParam);
                string strAllText = "";
                // Each block's text is followed by CRLF, so three blocks give "a\r\nb\r\nc\r\n".
                foreach (var lBlock in resultParam.TextBlocks)
                {
                    string strBlockText = "";
                    strBlockText += lBlock.Text + "\r\n";
                    strAllText += strBlockText;
                }
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    _canvasTSHelper.BeginAddTextRect();
                    foreach (var lBlock in resultParam.TextBlocks)
                    {
                        _canvasTSHelper.AddTextBox(lBlock.BoxPoints, lBlock.Text);
                    }
                    _canvasTSHelper.EndAddTextRect();
                    txtRecogResult.Text = strAllText;
                    PreviewImage.Source = null;
                    GC.Collect();

                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(outputImage);
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.EndInit();

                    PreviewImage.Source = bitmap;
                    OverlayCanvas.Width = bitmap.Width;
                    OverlayCanvas.Height = bitmap.Height;
                    this.Cursor = Cursors.Arrow;
                }));
            });
        }
        /// <summary>
        /// Recognition through PaddleOCRRunHelper with the application folder and the UI language
        /// setting. It is async void, so the click returns at once and the code after await resumes
        /// on the UI thread, which lets it update controls directly.
        /// </summary>
        async private void LocalOCR_BAT()
        {
            if (string.IsNullOrEmpty(txtInputPicPath.Text.Trim()))
            {
                return;
            }
            if (!File.Exists(txtInputPicPath.Text.Trim()))
            {
                return;
            }
            txtRecogResult.Text = "";
            _canvasTSHelper.Reset();

            string strExePath = AppDomain.CurrentDomain.BaseDirectory;
            this.Cursor = Cursors.Wait;

            string strInputImage = txtInputPicPath.Text;
            var strLang = SettingService.Get("General", "Language", "English");
            var result = await PaddleOCRRunHelper.PaddleOCR_Recog_Bat(strExePath, strInputImage, strLang);
            // An empty result text restores the cursor and leaves the overlay and result box
            // empty.
            if (string.IsNullOrEmpty(result.ResultText))
            {
                this.Cursor = Cursors.Arrow;
                return;
            }
            OcrResultParam resultParam;
            string strAllText = PaddleOCRRunHelper.ParseResult(result.ResultText, out resultParam);
            _canvasTSHelper.BeginAddTextRect();
            
            foreach (var lBlock in resultParam.TextBlocks)
            {
                _canvasTSHelper.AddTextBox(lBlock.BoxPoints, lBlock.Text);
            }
            _canvasTSHelper.EndAddTextRect();
            
            txtRecogResult.Text = strAllText;
            txtRecogResult.ScrollToEnd();
            // Without a result picture the original image stays on screen while the text and boxes
            // are still shown.
            if (string.IsNullOrEmpty(result.ResultPicturePath))
            {
                this.Cursor = Cursors.Arrow;
                return;
            }

            PreviewImage.Source = null;
            GC.Collect();

            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(result.ResultPicturePath);
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.EndInit();

            PreviewImage.Source = bitmap;
            OverlayCanvas.Width = bitmap.Width;
            OverlayCanvas.Height = bitmap.Height;

            this.Cursor = Cursors.Arrow;
        }
        #endregion

        /// <summary>
        /// Only the Volc and Local choices start recognition; when neither is checked the click
        /// does nothing.
        /// </summary>
        private void btnRecog_Click(object sender, RoutedEventArgs e)
        {
            if (rbtnVolc.IsChecked == true)
            {
                VolcEngineOCR();
            }
            else if (rbtnLocal.IsChecked == true)
            {
                LocalOCR_BAT();
            }
        }

        private void titleBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void lblTitle_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // When not maximized, the window is made to fill the work area by position and size
            // rather than through WindowState; a maximized window is first set back to Normal and
            // then sized the same way.
            if (this.WindowState != System.Windows.WindowState.Maximized)
            {
                this.Left = 0;
                this.Top = 0;
                this.Width = SystemParameters.WorkArea.Width;
                this.Height = SystemParameters.WorkArea.Height;
            }
            else
            {
                this.WindowState = System.Windows.WindowState.Normal;
                this.Width = SystemParameters.WorkArea.Width;
                this.Height = SystemParameters.WorkArea.Height;
            }
        }

        private void btnClosed_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Unlike SavePictureInClipboard, this resets the selection overlay even when the paste
        /// fails.
        /// </summary>
        private void miPaste_Click(object sender, RoutedEventArgs e)
        {
            string strFolder = System.IO.Path.Combine(JalteVioCommon.CustomerResourceRootPath, "OCR");
            string strFilePath = Path.Combine(strFolder, "ocr_input.jpg");
            if (SavePicInClipboard(strFilePath))
            {
                txtInputPicPath.Text = strFilePath;
                UpdatePicture(strFilePath);
            }
            _canvasTSHelper.Reset();
        }

        /// <summary>
        /// Steps to the previous image and wraps around: in a list of three, index 0 goes to index
        /// 2. If the current path is not in the list, the picture stays the same, but the results
        /// are still cleared.
        /// </summary>
        private void LeftButton_Click(object sender, RoutedEventArgs e)
        {
            if (_imgListInFolder.Count <= 0)
            {
                return;
            }

            int current = _imgListInFolder.IndexOf(txtInputPicPath.Text);
            if (current != -1)
            {
                if (current - 1 >= 0)
                {
                    txtInputPicPath.Text = _imgListInFolder[current - 1];
                }
                else
                {
                    txtInputPicPath.Text = _imgListInFolder.Last();
                }

                UpdatePicture(txtInputPicPath.Text);
            }
            txtRecogResult.Text = "";
            _canvasTSHelper.Reset();
        }

        /// <summary>
        /// Steps to the next image and wraps from the last index back to the first.
        /// </summary>
        private void RightButton_Click(object sender, RoutedEventArgs e)
        {
            if (_imgListInFolder.Count <= 0)
            {
                return;
            }

            int current = _imgListInFolder.IndexOf(txtInputPicPath.Text);
            if (current != -1)
            {
                if (current + 1 < _imgListInFolder.Count)
                {
                    txtInputPicPath.Text = _imgListInFolder[current + 1];
                }
                else
                {
                    txtInputPicPath.Text = _imgListInFolder.First();
                }

                UpdatePicture(txtInputPicPath.Text);
            }
            txtRecogResult.Text = "";
            _canvasTSHelper.Reset();
        }

        /// <summary>
        /// The canvas mouse events are passed to the helper, which handles the selection by
        /// dragging.
        /// </summary>
        private void canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _canvasTSHelper.CanvasMouseLeftButtonDown(sender, e);
        }
        private void canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _canvasTSHelper.CanvasMouseLeftButtonUp(sender, e);
        }
        private void canvas_MouseMove(object sender, MouseEventArgs e)
        {
            _canvasTSHelper.CanvasMouseMove(sender, e);
        }

        private void CopySelText_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clear and SetText can fail when another process holds the clipboard; only that
                // COM error is ignored, and any other exception propagates.
                Clipboard.Clear();
                Clipboard.SetText(_canvasTSHelper.GetSelectionText());
            }
            catch (System.Runtime.InteropServices.COMException ex) when (ex.Message.Contains("CLIPBRD_E_CANT_OPEN"))
            {
                
            }
        }
        private void SelectAllText_Click(object sender, RoutedEventArgs e)
        {
            _canvasTSHelper.SelectAll();
        }
        
        /// <summary>
        /// Enables the menu items, which are found by name, each time the menu opens: copy needs a
        /// selection, paste needs an image on the clipboard, and select-all needs something still
        /// unselected.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            if (sender is ContextMenu contextMenu)
            {
                var miCopy = contextMenu.Items.OfType<MenuItem>()
                    .FirstOrDefault(x => x.Name.ToString() == "miCopySeleText");
                if (miCopy != null)
                {
                    miCopy.IsEnabled = _canvasTSHelper.HasSelectionText();
                }

                var miPaste2 = contextMenu.Items.OfType<MenuItem>()
                    .FirstOrDefault(x => x.Name.ToString() == "miPaste2");
                if (miPaste2 != null)
                {
                    miPaste2.IsEnabled = Clipboard.ContainsImage();
                }

                var miSelectAll = contextMenu.Items.OfType<MenuItem>()
                    .FirstOrDefault(x => x.Name.ToString() == "miSelectAllText");
                if (miSelectAll != null)
                {
                    miSelectAll.IsEnabled = !_canvasTSHelper.IsAllSelected();
                }
            }
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// The clipboard is cleared even when nothing is selected, so Copy with no selection leaves
        /// it empty.
        /// </summary>
        private void CopyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Clipboard.Clear();
                if (_canvasTSHelper.HasSelectionText())
                {
                    Clipboard.SetText(_canvasTSHelper.GetSelectionText());
                }
            }
            catch (System.Runtime.InteropServices.COMException ex) when (ex.Message.Contains("CLIPBRD_E_CANT_OPEN"))
            {

            }
        }
        private void CopyCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Gives the canvas keyboard focus on any click, so routed commands such as Copy and
        /// SelectAll start from it.
        /// </summary>
        private void Canvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            OverlayCanvas.Focus();
            Keyboard.Focus(OverlayCanvas);
        }
        private void SelectAllCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _canvasTSHelper.SelectAll();
        }

        private void SelectAllCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !_canvasTSHelper.IsAllSelected();
        }

        /// <summary>
        /// These handlers reload the picture currently shown in the path box, when that file exists.
        /// </summary>
        private void rbtnOnline_Checked(object sender, RoutedEventArgs e)
        {
            // Reloading puts back the original picture after local recognition has replaced the
            // preview with its annotated output; btnRecog_Click then reruns recognition with the
            // newly chosen engine.
            if (File.Exists(txtInputPicPath?.Text)) UpdatePicture(txtInputPicPath.Text);
            btnRecog_Click(this, new RoutedEventArgs());
        }

        private void rbtnLocal_Checked(object sender, RoutedEventArgs e)
        {
            if (File.Exists(txtInputPicPath?.Text)) UpdatePicture(txtInputPicPath.Text);
            btnRecog_Click(this, new RoutedEventArgs());
        }

        private void rbtnOnline2_Checked(object sender, RoutedEventArgs e)
        {
            if (File.Exists(txtInputPicPath?.Text)) UpdatePicture(txtInputPicPath.Text);
            btnRecog_Click(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Selects every box on the canvas as visual feedback but copies the whole result text box,
        /// not the text of the selected boxes.
        /// </summary>
        private void btnCopyAll_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                _canvasTSHelper.SelectAll();
                Clipboard.Clear();
                Clipboard.SetText(txtRecogResult.Text);
            }
            catch (System.Runtime.InteropServices.COMException ex) when (ex.Message.Contains("CLIPBRD_E_CANT_OPEN"))
            {

            }
        }
    }
}
