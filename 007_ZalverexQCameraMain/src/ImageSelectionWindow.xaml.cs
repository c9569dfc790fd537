/*
 * Collects JPG and PNG files into a bound list of thumbnails, lets the user drag items to reorder
 * them and delete selected ones, and exports the list in order to a PDF with one page per image.
 * Files come from a multi-select file dialog or from the top level of a picked folder, sorted by
 * the number in each name. Every file becomes an ImageItem with the shared layout sizes and a
 * loaded thumbnail. Item_MouseDown records the source index, imageItems_DragEnter records the
 * target index, and ItemsControl_Drop shifts the list between them. Export runs beginWritePdf,
 * addPicture for each file, then endWritePdf on a background task; these three share the _document
 * and _stream fields and must run in that order.
 */
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.Controls;
using Zalverex.JalteVio.Common.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Interop;
using System.Windows.Media;

using iTextSharp;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Zalverex.JalteVio.UI;
using MessageBox = System.Windows.MessageBox;
using System.Text.RegularExpressions;
using MindFusion.Diagramming.Wpf.Layout;
using System.Dynamic;
using System.Threading.Tasks;

namespace Zalverex.QCamera.Main
{
    /// <summary>
    /// Interaction logic for ImageSelectionWindow.xaml
    /// </summary>
    public partial class ImageSelectionWindow : Window
    {
        /// <summary>
        /// Layout sizes copied into every ImageItem; the image area is 20 smaller than the item in
        /// each direction (190 to 170, 200 to 180), and textHeight is the caption strip.
        /// </summary>
        private const int itemWidth = 190;
        private const int itemHeight = 200;
        private const int textHeight = 20;
        private const int imageWidth = 170;
        private const int ImageHeight = 180;
        /// <summary>
        /// Only the IDialog constructor sets this; ShowWaitingWindow casts it to Window to use as
        /// the waiting window's owner.
        /// </summary>
        private IDialog _dialog;
        /// <summary>
        /// Image items in dialog
        /// </summary>
        public PausableObservableCollection<ImageItem> ImageList { get; set; }
        /// <summary>
        /// Both are created on first use and then kept and reused rather than recreated.
        /// </summary>
        private CommonTimer waitingTimer = null;
        private WaitingWindow waitingWindow = null;

        /// <summary>
        /// The list is created here and DataContext is set only afterwards, so bindings to
        /// ImageList pick up this instance.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ImageList = new PausableObservableCollection<ImageItem>();
            this.DataContext = this;
        }
        /// <summary>
        /// Distance from the top or bottom edge of imageItems within which DragOver scrolls the
        /// list.
        /// </summary>
        double autoScrollThreshold = 50;
        /// <summary>
        /// Sets the host dialog's title and content before InitializeComponent; unlike the
        /// parameterless constructor, it does not set the button captions.
        /// </summary>
        public ImageSelectionWindow(IDialog dialog)
        {
            _dialog = dialog;
            _dialog.DisplayTitle = ResService.GetString("STR_EXPORT_PDF_WINDOW_TITLE");
            _dialog.SetContent(this);
            this.InitializeComponent();
        }

        /// <summary>
        /// Captions are set after InitializeComponent because the named elements exist only from
        /// then on.
        /// </summary>
        public ImageSelectionWindow()
        {
            this.InitializeComponent();

            this.lblTitle.Content = ResService.GetString("STR_EXPORT_PDF_WINDOW_TITLE");
            this.btnAddPictures.Content = ResService.GetString("PICTURES");
            this.btnAddFolder.Content = ResService.GetString("FOLDER");
            this.btnDelete.Content = ResService.GetString("DELETE");
            this.btnExport.Content = ResService.GetString("EXPORT");
        }

        /// <summary>
        /// press the add pictures button
        /// </summary>
        private void btnAddPictures_Click(object sender, RoutedEventArgs e)
        {

            // Configure open file dialog box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Multiselect = true;
            // The start folder comes from a per-user setting section named "Config-" plus the
            // Windows user name, falling back to the webcam resource root.
            dlg.InitialDirectory = SettingService.Get("Config-" + Environment.UserName, "DirectoryPath", JalteVioCommon.WebcamResourceRootPath);
            dlg.Filter = "Picture Files (*.jpg;*.png)|*.jpg;*.png"; // Filter files by extension

            // Show open file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true && Convert.ToBoolean(result))
            {
                // Add the selected pictures
                foreach (string filename in dlg.FileNames)
                {
                    // Files are added in the order the dialog returns them, each with its
                    // thumbnail loaded before it joins the bound list.
                    ImageItem item = new ImageItem
                    {
                        Path = filename,
                        ItemWidth = ImageSelectionWindow.itemWidth,
                        ItemHeight = ImageSelectionWindow.itemHeight,
                        ImageWidth = ImageSelectionWindow.imageWidth,
                        ImageHeight = ImageSelectionWindow.ImageHeight,
                        TextHeight = ImageSelectionWindow.textHeight
                    };
                    item.LoadThumbnail();
                    ImageList.Add(item);
                }
            }
        }
        /// <summary>
        /// open folder
        /// </summary>
        private void OpenFolder(string folder)
        {
            //select the file in the folder
            // create an array for the filenames
            string[] theFiles = System.IO.Directory.GetFiles(folder, "*.*", System.IO.SearchOption.TopDirectoryOnly);
            // The extension check lowercases first, so "A.JPG" is kept, while ".jpeg" and every
            // other extension are skipped.
            List<string> fileNames = new List<string>();
            foreach(var file in theFiles)
            {
                string ext = Path.GetExtension(file);
                if (ext.ToLower() == ".png" || ext.ToLower() == ".jpg")
                {
                    fileNames.Add(file);
                }
            }

            //sort the list
            fileNames.Sort((first, second) =>
            {
                // Orders by the first run of digits in the file name as a number, so "img2" comes
                // before "img10" whatever digits the folder path holds.
                int compareResult = 0;
                // A new Regex is built on each comparison; only the first digit run of the file
                // name counts.
                Regex rgx = new Regex(@"\d+");
                // A name with no digits gives an empty match, and a run longer than a long
                // overflows; both make Parse throw, leaving compareResult at 0.
                try
                {
                    long firstNumber = long.Parse(rgx.Match(Path.GetFileName(first)).Value);
                    long secondNumber = long.Parse(rgx.Match(Path.GetFileName(second)).Value);
                    compareResult = firstNumber.CompareTo(secondNumber);
                }
                catch (Exception)
                {
                }
                // Ties fall back to comparing the full paths as strings, e.g. "a1.png" and
                // "b1.png" both yield 1, so "a1.png" sorts first; "img.png" fails to parse and is
                // also ordered this way.
                if (compareResult == 0)
                {
                    compareResult = first.CompareTo(second);
                }
                return compareResult;
            });
            
            // Items are added only after sorting, so they appear in numeric order.
            foreach (string filename in fileNames)
            {
                ImageItem item = new ImageItem
                {
                    Path = filename,
                    ItemWidth = ImageSelectionWindow.itemWidth,
                    ItemHeight = ImageSelectionWindow.itemHeight,
                    ImageWidth = ImageSelectionWindow.imageWidth,
                    ImageHeight = ImageSelectionWindow.ImageHeight,
                    TextHeight = ImageSelectionWindow.textHeight
                };
                item.LoadThumbnail();
                ImageList.Add(item);
            }
        }
        /// <summary>
        /// press the add folder button
        /// </summary>
        private void btnAddFolder_Click(object sender, RoutedEventArgs e)
        {
            //Configure open Folder dialog box
            CommonOpenFileDialog folderDialog = new CommonOpenFileDialog();
            // With IsFolderPicker set, FileName holds the chosen folder's path.
            folderDialog.IsFolderPicker = true;

            // Show open folder dialog box
            HwndSource windowHwnd = PresentationSource.FromVisual(this) as HwndSource;
            // The dialog is shown against this window's native handle, which exists only once the
            // window has been shown.
            if (folderDialog.ShowDialog(windowHwnd.Handle) == CommonFileDialogResult.Ok)
            {
                //open folder
                string folder = folderDialog.FileName;

                //OpenFolder the file in the folder
                OpenFolder(folder);
            }
        }

        /// <summary>
        /// Walks backwards so each RemoveAt does not shift indexes still to be visited. It reads
        /// each item from the imageItems control, so it relies on the control listing ImageList in
        /// the same order.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            for (int ii = ImageList.Count - 1; ii >= 0; ii--)
            {
                ImageItem item = imageItems.Items[ii] as ImageItem;
                if (item != null)
                {
                    if (item.IsSelected == true)
                    {
                        ImageList.RemoveAt(ii);
                    }
                }
            }
        }

        /// <summary>
        /// start the waitting timer
        /// </summary>
        public void StartWaitingTimer()
        {
            // An existing timer is closed and then started again, not recreated; when it fires
            // once, the callback hides the waiting window.
            StopWaitingTimer();
            if (waitingTimer == null)
            {
                waitingTimer = new CommonTimer(WaitingTimerCallback, 500, TimerType.Once);
            }
            waitingTimer.Start();
        }

        /// <summary>
        /// Closes the timer but keeps the reference, so StartWaitingTimer can start it again.
        /// </summary>
        private void StopWaitingTimer()
        {
            if (waitingTimer != null)
            {
                waitingTimer.Close();
            }
        }
        /// <summary>
        /// show the waitting window
        /// </summary>
        public void ShowWaitingWindow()
        {
            // The first call creates the window and shows it; later calls only show it again if it
            // is hidden. Position is half this window's size minus half the waiting window's, used
            // directly as screen coordinates, e.g. ActualHeight 800 and Height 100 give Top 350.
            if (waitingWindow == null)
            {
                waitingWindow = new WaitingWindow();
                waitingWindow.Owner = (Window)_dialog;
                waitingWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                waitingWindow.Top = this.ActualHeight / 2 - (waitingWindow.Height / 2);
                waitingWindow.Left = this.ActualWidth / 2 - (waitingWindow.Width / 2);
                waitingWindow.Show();
            }
            else
            {
                if (waitingWindow.IsVisible == false)
                {
                    waitingWindow.Top = this.ActualHeight / 2 - (waitingWindow.Height / 2);
                    waitingWindow.Left = this.ActualWidth / 2 - (waitingWindow.Width / 2);
                    waitingWindow.Show();
                }
            }
        }

        /// <summary>
        /// Hides rather than closes, so ShowWaitingWindow can show the same instance again.
        /// </summary>
        public void CloseWaitingWindow()
        {
            if (waitingWindow != null)
            {
                waitingWindow.Hide();
            }
        }
        /// <summary>
        /// the waitting timer callback
        /// </summary>
        private void WaitingTimerCallback()
        {
            // The window is hidden through Dispatcher.BeginInvoke so that it is touched on its own
            // thread; any error raised while queuing that call is logged.
            StopWaitingTimer();
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    CloseWaitingWindow();
                }));
            }
            catch(Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }
        /// <summary>
        /// press the export button
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            string strPdfSavePath = "";
            List<string> selectedFiles = new List<string>();
            // Every non-null item in ImageList is exported in list order; IsSelected is not
            // checked here.
            foreach (var item in ImageList)
            {
                if (item != null)
                {
                    selectedFiles.Add(item.Path);
                }
            }
            if (selectedFiles.Count > 0)
            {
                strPdfSavePath = "";
                string m_strDirTemp = SettingService.Get("Config-" + Environment.UserName, "DirectoryPath", JalteVioCommon.WebcamResourceRootPath);
                // A blank or missing configured folder falls back to the folder of the running
                // assembly.
                if (m_strDirTemp.Trim().Length <= 0 || !Directory.Exists(m_strDirTemp))
                {
                    m_strDirTemp = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }
                // The timestamp has second precision, so two exports in the same second target the
                // same file, and FileMode.Create overwrites it.
                strPdfSavePath = Path.Combine(m_strDirTemp, "export" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".pdf");
                    
                // The button stays disabled until the final UI callback, so a second export cannot
                // start while _document and _stream are in use.
                btnExport.IsEnabled = false;
                ShowWaitingWindow();
                // The PDF is written off the UI thread; every UI action afterwards goes back
                // through Dispatcher.Invoke.
                Task.Run(() => {
                    try
                    {
                        beginWritePdf(strPdfSavePath);
                        // The inner finally closes the document and stream even if one image
                        // fails, and the outer catch then shows the error; if beginWritePdf itself
                        // throws, endWritePdf is not called.
                        try
                        {
                            foreach (var item in selectedFiles)
                            {
                                addPicture(item);
                            }
                        }
                        finally
                        {
                            endWritePdf();
                        }
                    }
                    catch(Exception ex)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show(ex.Message, "Warning");
                        }));
                    }
                    finally
                    {
                        // This runs whether or not writing succeeded, so Explorer is opened with
                        // the path selected in both cases.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            CloseWaitingWindow();
                            btnExport.IsEnabled = true;
                            System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + strPdfSavePath + "\"");
                        }));
                    }
                });
            }
            else
            {
                MessageBox.Show("You should select at least one image file to export the PDF", "Warning");
            }

        }
        /// <summary>
        /// drag the image file into the window
        /// </summary>
        private void imageItems_DragEnter(object sender, DragEventArgs e)
        {
            // Effects starts as None and becomes Move only when the point under the cursor hits an
            // Image whose DataContext is an item in ImageList; DestItemIndex is left unchanged in
            // every other case.
            var point = e.GetPosition(this.imageItems);
            e.Effects = DragDropEffects.None;
            HitTestResult result = VisualTreeHelper.HitTest(this.imageItems, point);
            if (result == null)
            {
                return;
            }
            if (result.VisualHit is System.Windows.Controls.Image)
            {
                var dataContext = (result.VisualHit as System.Windows.Controls.Image).DataContext;
                if (dataContext != null && dataContext is ImageItem)
                {
                    int nIndex = ImageList.IndexOf(dataContext as ImageItem);
                    if (nIndex != -1)
                    {
                        e.Effects = DragDropEffects.Move;
                        DestItemIndex = nIndex;
                    }
                }
            }
        }
        /// <summary>
        /// drag the image file into the window
        /// </summary>
        private void imageItems_DragOver(object sender, DragEventArgs e)
        {
            // Scrolls 10 units per DragOver event while the cursor is within 50 of an edge, e.g.
            // with ActualHeight 600 any Y above 550 scrolls down; FindVisualChild locates the
            // list's ScrollViewer.
            var point = e.GetPosition(this.imageItems);
            ScrollViewer scrollViewer = imageItems.FindVisualChild<ScrollViewer>();
            if(scrollViewer != null)
            {
                if (point.Y < autoScrollThreshold) // Top of visible list? 
                {
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - 10);
                }
                else if (point.Y > this.imageItems.ActualHeight - autoScrollThreshold) //Bottom of visible list?
                {
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + 10);
                }
            }
        }

        /// <summary>
        /// dragged image item
        /// </summary>
        private ImageItem CurrentDragImageItem { get; set; }
        /// <summary>
        /// drag item index
        /// </summary>
        private int DragItemIndex { get; set; }
        /// <summary>
        /// destination item index
        /// </summary>
        private int DestItemIndex { get; set; }
        /// <summary>
        /// start position
        /// </summary>
        private Point startPoint;
        /// <summary>
        /// Resets the drag state to -1 and null, records the index of the pressed item, then starts
        /// the drag. DoDragDrop blocks until the drop ends, so ItemsControl_Drop runs during this
        /// call.
        /// </summary>
        private void Item_MouseDown(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(null);
            DragItemIndex = -1;
            DestItemIndex = -1;
            CurrentDragImageItem = null;
            if (sender != null)
            {
                //get item
                if (sender is System.Windows.Controls.Image)
                {
                    var dataContext = (sender as System.Windows.Controls.Image).DataContext;
                    if (dataContext != null && dataContext is ImageItem)
                    {
                        CurrentDragImageItem = dataContext as ImageItem;
                        //get item index
                        int nIndex = ImageList.IndexOf(CurrentDragImageItem);
                        DragItemIndex = nIndex;
                    }
                }
            }
            if (sender is DependencyObject)
            {
                DragDrop.DoDragDrop((DependencyObject)sender, sender, DragDropEffects.Move);
            }

        }

        /// <summary>
        /// Moves the dragged item by shifting the items between the two indexes one step and
        /// writing the dragged item at the target. Nothing happens when either index is -1 or when
        /// both are equal, and in those cases the state is not cleared.
        /// </summary>
        private void ItemsControl_Drop(object sender, DragEventArgs e)
        {
            //move the item to the new index
            if (this.DragItemIndex != -1 && this.DestItemIndex != -1)
            {

                if (DragItemIndex > DestItemIndex)
                {
                    ImageList.PauseObservation();
                    // Moving back, e.g. from 4 to 1: the item at 3 goes to 4, 2 to 3, 1 to 2, and
                    // the dragged item goes to 1.
                    for (int ii = DragItemIndex - 1; ii >= DestItemIndex; ii--)
                    {
                        ImageList[ii + 1] = ImageList[ii];
                    }
                    ImageList[DestItemIndex] = CurrentDragImageItem;
                    ImageList.ResumeObservation();
                    DragItemIndex = -1;
                    DestItemIndex = -1;
                    CurrentDragImageItem = null;
                }
                else if (DragItemIndex < DestItemIndex)
                {
                    ImageList.PauseObservation();
                    // Moving forward, e.g. from 1 to 3: the item at 2 goes to 1, 3 to 2, and the
                    // dragged item goes to 3.
                    for (int ii = DragItemIndex + 1; ii <= DestItemIndex; ii++)
                    {
                        ImageList[ii - 1] = ImageList[ii];
                    }
                    ImageList[DestItemIndex] = CurrentDragImageItem;
                    ImageList.ResumeObservation();
                    DragItemIndex = -1;
                    DestItemIndex = -1;
                    CurrentDragImageItem = null;
                }
            }


        }

        private void titleBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is called only while the left button is down, because WPF throws if it is
            // called otherwise.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// press the closed button
        /// </summary>
        private void btnClosed_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// set pdf's document
        /// </summary>
        private void setDocumentHorizontal()
        {
            // Rotate gives landscape A4; a new page size applies from the next page, which is why
            // addPicture sets it before NewPage.
            iTextSharp.text.Rectangle page = iTextSharp.text.PageSize.A4.Rotate();
            _document.SetPageSize(page);
        }
        private void setDocumentVertical()
        {
            iTextSharp.text.Rectangle page = iTextSharp.text.PageSize.A4;
            _document.SetPageSize(page);
        }
        private void beginWritePdf(string strPdfSavePath)
        {
            // Zero margins, because addPicture places each image by absolute position. The writer
            // binds the document to the stream, and Open must come before any content is added.
            _document = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4, 0f, 0f, 0f, 0f);
            _stream = new FileStream(strPdfSavePath, FileMode.Create, FileAccess.Write, FileShare.None);
            PdfWriter.GetInstance(_document, _stream);
            _document.Open();
        }

        private void lblTitle_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // When not maximized, the window fills the work area from the top-left corner without
            // changing WindowState; otherwise it is restored to Normal and still sized to the work
            // area.
            if (WindowState != WindowState.Maximized)
            {
                Left = 0;
                Top = 0;
                Width = SystemParameters.WorkArea.Width;
                Height = SystemParameters.WorkArea.Height;
            }
            else
            {
                WindowState = WindowState.Normal;
                Width = SystemParameters.WorkArea.Width;
                Height = SystemParameters.WorkArea.Height;
            }
        }

        private iTextSharp.text.Document _document;
        private FileStream _stream;
        /// <summary>
        /// Puts one image on a new page: landscape when width is at least height (squares
        /// included), shrunk to fit within 25-point margins and never enlarged, then centered.
        /// Example: a 1600x1200 image on landscape A4 (842x595) leaves a 792x545 area; ScaleToFit
        /// keeps the aspect ratio at about 726.7x545, so left is 25+(792-726.7)/2, about 57.7, and
        /// top is 25.
        /// </summary>
        private void addPicture(string strPicFilePath)
        {
            int pdfLeft = 25;
            int pdfRight = 25;
            int pdfTop = 25;
            int pdfBottom = 25;

            // ReadWrite sharing lets the file be read even when another handle has it open for
            // writing.
            using (FileStream img = new FileStream(strPicFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(img);

                //update document's horizontal or vertical
                if (image.Width >= image.Height)
                {
                    setDocumentHorizontal();
                }
                else
                {
                    setDocumentVertical();
                }

                image.Alignment = Element.ALIGN_CENTER;
                //width and height with last margin.
                float width = _document.PageSize.Width - pdfLeft - pdfRight;
                float height = _document.PageSize.Height - pdfTop - pdfBottom;
                if (image.Height > height || image.Width > width)
                {
                    image.ScaleToFit(width, height);
                }
                float left = pdfLeft + (width - image.ScaledWidth) / 2;
                // PDF coordinates start at the bottom left, so this is really the bottom offset;
                // it equals the top offset because the image is centered.
                float top = pdfTop + (height - image.ScaledHeight) / 2;

                image.SetAbsolutePosition(left, top);
                // iTextSharp ignores NewPage while the current page is empty, so the first image
                // lands on the first page, which uses the size just set.
                _document.NewPage();
                _document.Add(image);
            }
        }

        /// <summary>
        /// Close finishes writing the PDF, and the stream is disposed even if Close throws.
        /// </summary>
        private void endWritePdf()
        {
            try
            {
                _document.Close();
            }
            finally
            {
                _stream.Dispose();
            }
        }
    }
}
