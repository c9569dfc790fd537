/*
 * Embeds the main window of an external program inside WPF and provides a document panel that can
 * open a file, be dragged and dropped, and be removed. W32Host launches the program from
 * BuildWindowCore and polls until the program shows a main window. It then restyles that window,
 * reparents it under the host, sizes it, and stores its handle in a static field that the static
 * resize helpers read. DocumentUserControl shows a progress window before LoadFile runs. LoadFile
 * either makes the host visible and records the path, or reports the failure and closes the
 * progress window; on success, the progress window is closed later by the document-opened handler.
 * Drops of three known control types are passed to MulWindowHelper.DragDrop.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AxDSOFramer;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using Zalverex.QCamera.Main.WindowUI;

namespace Zalverex.QCamera.Main
{
    /// <summary>
    /// Both handles are static, so every W32Host instance shares them, and the window built most
    /// recently overwrites what an earlier host stored.
    /// </summary>
    public class W32Host : System.Windows.Interop.HwndHost
    {
        /// <summary>
        /// Backing store for W32Hwnd; the static resize helpers need it, and zero means no embedded
        /// window is current.
        /// </summary>
        static IntPtr _w32hwnd = IntPtr.Zero;
        /// <summary>
        /// Set in BuildWindowCore. ChangeW32Size passes it as the second SetWindowPos argument, and
        /// SendChangedSize copies it into WINDOWPOS.hWnd.
        /// </summary>
        public static IntPtr ParentHandle;

        public string FileName { get; set; }
        /// <summary>
        /// Width and Height are the HwndHost layout sizes, and BuildWindowCore later truncates them
        /// to int for MoveWindow; for example, 800.7 becomes 800.
        /// </summary>
        public W32Host(string filename, double w, double h) {
            FileName = filename;
            Width = w;
            Height = h;
        }

        public static IntPtr W32Hwnd
        {
            get { return _w32hwnd; }
            set { _w32hwnd = value; }
        }

        /// <summary>
        /// The embedded window is the main window of the launched process. If the process exits
        /// without showing a window, a zero handle is returned and W32Hwnd keeps its previous value.
        /// </summary>
        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {

            // The parent handle is stored before the launch so that it is ready for the static
            // helpers once W32Hwnd is set.
            ParentHandle = hwndParent.Handle;                                 
            System.Diagnostics.Process process = System.Diagnostics.Process.Start(FileName);
            // This waits until the launched program shows its main window, or exits without one.
            IntPtr hwnd = IntPtr.Zero;
            // Process caches MainWindowHandle, so Refresh is needed on each pass to see a newly
            // created window. The loop checks every 100 ms with no time limit, so this call blocks
            // until a window appears or the process ends; a null from Process.Start skips the
            // loop.
            while (process != null && !process.HasExited)
            {
                process.Refresh();
                hwnd = process.MainWindowHandle;
                if (hwnd != IntPtr.Zero)
                    break;
                System.Threading.Thread.Sleep(100);
            }
            if (hwnd != IntPtr.Zero)
            {
                int style = WindowInteropHelper.GetWindowLong(hwnd, -16);
                // The style value at index -16 is ORed with one mask and ANDed with another. It is
                // written back before SetParent so the window carries the new style when it is
                // reparented.
                WindowInteropHelper.SetWindowLong(hwnd, -16, ((style | 0x40000000) & -12582913));
                WindowInteropHelper.SetParent(hwnd, hwndParent.Handle);
                // The window is placed at the parent's origin and sized from the host's Width and
                // Height, not from its actual rendered size.
                WindowInteropHelper.MoveWindow(hwnd, 0, 0, (int)Width, (int)Height, true);
                W32Hwnd = hwnd;
            }
            // The returned HandleRef may wrap a zero handle when no window was found.
            return new HandleRef(this, hwnd);
            
        }
        /// <summary>
        /// Clearing the shared handle turns ChangeW32Size and SendChangedSize into no-ops until
        /// another host is built.
        /// </summary>
        protected override void DestroyWindowCore(HandleRef hwnd)
        {
           
          
          W32Hwnd = IntPtr.Zero;
            
        }

        /// <summary>
        /// Messages addressed to the host's own handle are forwarded synchronously to the embedded
        /// window through SendMessage. Every message, forwarded or not, is then passed down the
        /// hook chain through CallNextHookEx.
        /// </summary>
        private int HOOKProcess(int code, IntPtr wparam, ref System.Windows.Interop.MSG msg)
        {
            if (msg.hwnd == Handle)
            {
                HandleRef h = new HandleRef(this, W32Hwnd);
                WindowInteropHelper.SendMessage(W32Hwnd, msg.message, msg.wParam, msg.lParam);
            }
            return WindowInteropHelper.CallNextHookEx(W32Hwnd, code, wparam, msg.lParam);
        }

        /// <summary>
        /// Moves the embedded window to 0,0 with the given size, truncated to int, and flags 0. It
        /// does nothing while no window is embedded.
        /// </summary>
        public static void ChangeW32Size(double sizeW, double sizeH)
        {
            if (W32Hwnd != IntPtr.Zero)
            {
                WindowInteropHelper.SetWindowPos(W32Hwnd, ParentHandle, 0, 0, (int)sizeW, (int)sizeH, 0);
            }
        }

        /// <summary>
        /// Posts no move of its own; it only sends message 70 carrying a WINDOWPOS with the new
        /// size, so the result depends on how the embedded window handles that message.
        /// </summary>
        public static void SendChangedSize(int sizeW, int sizeH)
        {
           if(W32Hwnd != IntPtr.Zero)
            {
                WINDOWPOS structure = new WINDOWPOS();
                structure.x = 0;
                structure.y = 0;
                structure.cx = sizeW;
                structure.cy = sizeH;
                structure.flags = 0;
                structure.hWnd = ParentHandle;
                // The unmanaged buffer is sized by Marshal.SizeOf of the struct. The fDeleteOld
                // argument is false because the buffer is freshly allocated and holds nothing to
                // release.
                IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(structure));
                Marshal.StructureToPtr(structure, ptr, false);
               WindowInteropHelper.SendMessage(W32Hwnd, 70, IntPtr.Zero, ptr);
            }           
        }

        /// <summary>
        /// Unlike the two helpers above, this one calls MoveWindow without first checking whether
        /// W32Hwnd is zero.
        /// </summary>
        public static void ChangedSubWndSize(int sizeW, int sizeH)
        {
            IntPtr h = W32Hwnd;
            WindowInteropHelper.MoveWindow(W32Hwnd, 0, 0, sizeW, sizeH, true);
        }

    }
   
    /// <summary>
    /// DocumentUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class DocumentUserControl : UserControl
    {

        /// <summary>
        /// Path that last passed the existence check in LoadFile or AsynLoadFile.
        /// </summary>
        string _preFile = string.Empty;
        /// <summary>
        /// The progress window opened before a load; every path that closes it also sets it to
        /// null, so the null checks stop a second Close.
        /// </summary>
        ProgressBarUI progressfrm;

        /// <summary>
        /// Handlers are attached after InitializeComponent because imgDrag and imgOpenfile exist
        /// only once the XAML has been loaded.
        /// </summary>
        public DocumentUserControl()
        {
            InitializeComponent();

            this.Drop += DocumentUserControl_Drop;
            this.Loaded += DocumentUserControl_Loaded;
            this.SizeChanged += DocumentUserControl_SizeChanged;
            this.Unloaded += DocumentUserControl_Unloaded;

            imgDrag.MouseLeftButtonDown += imgDrag_MouseLeftButtonDown;
            imgOpenfile.MouseLeftButtonDown += imgOpenfile_MouseLeftButtonDown;
            initActiveDocumnet();
        }

        void imgOpenfile_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openDialog = new Microsoft.Win32.OpenFileDialog();
            openDialog.Filter = "Word Documents 2003/2007(*.doc,*.docx)|*.doc;*.docx|ExcelWorksheets(*.xls)|*.xls|PowerPoint Presentations(*.ppt)|*.ppt|Office Files(*.doc,*.docx,*.xls,*.ppt)|*.doc;*.docx;*.xls;*.ppt|Pdf File(*.pdf)|*.pdf";
            openDialog.FilterIndex = 0;
            string fileName=string.Empty;
            // If the dialog is cancelled, fileName stays empty and neither a progress window nor a
            // load happens.
            if (openDialog.ShowDialog()==true)
            {
                fileName=openDialog.FileName;
            }

            if (fileName != string.Empty)
            {
                // The progress window is shown before LoadFile so that LoadFile's failure paths,
                // or the document-opened handler, can close it. If the main window is not a
                // MainWindow, Owner becomes null.
                progressfrm = new ProgressBarUI();
                progressfrm.Owner = (Window)(Application.Current.MainWindow as MainWindow);
                progressfrm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                progressfrm.Show();

                LoadFile(fileName);
            }

        }

        void imgDrag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The control itself is the drag payload, so a drop target can retrieve it by its
            // type.
            DragDrop.DoDragDrop(this, this, DragDropEffects.Move);
        }

      

        void DocumentUserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
          
        }

        void DocumentUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
      
        }

        void DocumentUserControl_Loaded(object sender, RoutedEventArgs e)
        {            
            // The panel width is copied only once, at load; later size changes do not update it.
            ctrlPanelGrid.Width = this.ActualWidth;
        }

        void DocumentUserControl_Drop(object sender, DragEventArgs e)
        {
            DataObject dragData = e.Data as DataObject;

            UserControl O = null;

            //判断数据格式。如果正确则取出对象。
            if( dragData.GetDataPresent(typeof(WebCamUserControl)))
            {
                O = dragData.GetData(typeof(WebCamUserControl)) as WebCamUserControl;
            }
            else if (dragData.GetDataPresent(typeof(MediaUserControl)))
            {
                O = dragData.GetData(typeof(MediaUserControl)) as MediaUserControl;
            }
            else if (dragData.GetDataPresent(typeof(DiagramPanel)))
            {
                O = dragData.GetData(typeof(DiagramPanel)) as DiagramPanel;
            }

            if (O != null)
            {
                MulWindowHelper.DragDrop(this, O);
            }

        }

        /// <summary>
        /// Performs the same steps as LoadFile, despite its name.
        /// </summary>
        private void AsynLoadFile(string file)
        {

            if (System.IO.File.Exists(file))
            {
                try
                {
                    if (wfhost.Visibility == System.Windows.Visibility.Collapsed)
                        wfhost.Visibility = System.Windows.Visibility.Visible;

                    _preFile = file;

                }
                catch
                {

                    Zalverex.JalteVio.UI.MessageBox.Show("Failed to open file!(File:)" + file, "information", MessageBoxButton.OK, MessageBoxImage.Information);

                    wfhost.Visibility = System.Windows.Visibility.Collapsed;

                    if (progressfrm != null)
                    {
                        progressfrm.Close();
                        progressfrm = null;
                    }

                }
            }
            else
            {

                Zalverex.JalteVio.UI.MessageBox.Show("File does not exist!(File:)" + file, "information", MessageBoxButton.OK, MessageBoxImage.Information);

                wfhost.Visibility = System.Windows.Visibility.Collapsed;

                if (progressfrm != null)
                {
                    progressfrm.Close();
                    progressfrm = null;
                }
            }
        }

        /// <summary>
        /// On success, only the host is made visible and the path is recorded; the progress window
        /// stays open for axtiveDocument_OnDocumentOpened to close. A missing file or an exception
        /// shows a message, collapses the host, and closes the progress window.
        /// </summary>
        private void LoadFile(string file)
        {

            if (System.IO.File.Exists(file))
            {
                try
                {
                    if (wfhost.Visibility == System.Windows.Visibility.Collapsed)
                        wfhost.Visibility = System.Windows.Visibility.Visible;

                    _preFile = file;

                }
                catch
                {

                    Zalverex.JalteVio.UI.MessageBox.Show("Failed to open file!(File:)" + file, "information", MessageBoxButton.OK, MessageBoxImage.Information);

                    wfhost.Visibility = System.Windows.Visibility.Collapsed;

                    if (progressfrm != null)
                    {
                        progressfrm.Close();
                        progressfrm = null;
                    }

                }
            }
            else
            {

                Zalverex.JalteVio.UI.MessageBox.Show("File does not exist!(File:)"+file, "information", MessageBoxButton.OK, MessageBoxImage.Information);

                wfhost.Visibility = System.Windows.Visibility.Collapsed;

                if (progressfrm != null)
                {
                    progressfrm.Close();
                    progressfrm = null;
                }
            }
        }

        private void initActiveDocumnet()
        {

        }

        void axtiveDocument_OnActivationChange(object sender, AxDSOFramer._DFramerCtlEvents_OnActivationChangeEvent e)
        {
        }

        void axtiveDocument_OnDocumentClosed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closing here ends the progress window that imgOpenfile_MouseLeftButtonDown opened for a
        /// successful load.
        /// </summary>
        void axtiveDocument_OnDocumentOpened(object sender, AxDSOFramer._DFramerCtlEvents_OnDocumentOpenedEvent e)
        {

            if (progressfrm != null)
            {
                progressfrm.Close();
                progressfrm = null;
            }

        }

        /// <summary>
        /// Asks the main window to remove this control, passing false as its second argument.
        /// </summary>
        private void imgRemove_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (Application.Current.MainWindow as MainWindow).RemoveUserControl(this, false);
        }

        private void maingrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Behaves like imgDrag: the control starts a move drag with itself as the payload.
            DragDrop.DoDragDrop(this, this, DragDropEffects.Move);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
