/*
 * Code-behind for the main window of a camera application. It hosts a diagram canvas whose locked,
 * lowest node shows live video from a USB camera or a network stream, and it wires toolbar,
 * recording, capture, OCR and window-chrome behaviour around that node. A camera is picked in a
 * dialog or restored from saved settings at load. Picking one resizes the canvas and video node to
 * the camera's aspect ratio and shows a waiting window until a timer sees the picture change; only
 * then are the camera buttons enabled. Recording state is shared through isVideo, isVideoSaved and
 * the temporary save-path properties, and Win32 messages arriving in WndProc drive remote capture,
 * recording, zoom and camera-removal handling.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.Common.Helper;
using MindFusion.Diagramming.Wpf;
using Zalverex.JalteVio.Controls;
using Zalverex.JalteVio.UI;
using static Zalverex.JalteVio.Controls.DeviceInfo;
using Zalverex.QCamera.Main.Controls;
using Zalverex.QCamera.Main.WindowUI;
using DirectShowLib;
using Zalverex.QCamera.Q100WHelper;

namespace Zalverex.QCamera.Main
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region DllImport
        //app frame
        [DllImport("user32.dll", EntryPoint = "SendMessageA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);
        [DllImport("user32.dll", EntryPoint = "PostMessage", CharSet = CharSet.Auto)]
        private static extern bool PostMessage(IntPtr hWnd, int nBar, int wParam, int lParam);

        /// <summary>
        /// Returns milliseconds since system start as a 32-bit unsigned value. Delay subtracts two
        /// readings in uint arithmetic, so the elapsed time stays correct even when the counter
        /// wraps past its maximum between them.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern uint GetTickCount();

        /// <summary>
        /// Managed copy of the Win32 shell-execute parameter block. Sequential layout and this
        /// exact field order must match the native structure. The string members are marshalled as
        /// platform-width strings so they agree with the CharSet.Auto import of ShellExecuteEx.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SHELLEXECUTEINFO
        {
            /// <summary>
            /// Must hold the marshalled size of the whole structure; OpenFolderInExplorer fills it
            /// with Marshal.SizeOf just before the call.
            /// </summary>
            public int cbSize;
            public uint fMask;
            public IntPtr hwnd;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpVerb;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpFile;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpParameters;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpDirectory;
            public int nShow;
            public IntPtr hInstApp;
            public IntPtr lpIDList;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpClass;
            public IntPtr hkeyClass;
            public uint dwHotKey;
            public IntPtr hIcon;
            public IntPtr hProcess;
        }

        /// <summary>
        /// Takes the structure by reference because the shell reads it in place and can write
        /// result members such as hInstApp and hProcess back into it.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);
        #endregion

        #region Fields
        /// <summary>
        /// Cached picture settings for the step buttons. btnVideoProcAmp_Click reloads brightness
        /// and contrast from the device on every click before stepping, so these hold the values
        /// from the latest click rather than a long-lived copy.
        /// </summary>
        private Brightness currentBrightness;
        private Contrast currentContrast;
        private Gamma currentGamma;
        private Saturation currentSaturation;
        private Sharpness currentSharpness;
        private WhiteBalance currentWhiteBalance;
        /// <summary>
        /// True only while MainWindow_StateChanged runs; MainWindow_SizeChanged then places the
        /// clock from the last recorded location instead of the current Top and Left.
        /// </summary>
        private bool stateChanged;
        /// <summary>
        /// Window position recorded by MainWindow_LocationChanged. The clock, the waiting window
        /// and the waiting timer's screen sampling all place themselves from these two values
        /// rather than from Top and Left.
        /// </summary>
        public double changedTop;
        public double changedLeft;
        public double changedWidth;
        /// <summary>
        /// Starts false, so the first click on the camera-control button hides the camera buttons
        /// and the next click shows them again.
        /// </summary>
        private bool toolbarCameraFlag;
        /// <summary>
        /// Names of the audio devices, filled once in MainWindow_Loaded.
        /// </summary>
        private List<string> audioList;
        /// <summary>
        /// Panel that owns the diagram canvas; it is created in the constructor but added to the
        /// grid only in MainWindow_Loaded.
        /// </summary>
        private DiagramPanel mainDiagramPanel;
        private double _width;
        private double _height;
        private static bool isExistDocCamera;
        /// <summary>
        /// The canvas, taken from mainDiagramPanel in the constructor; every video and drawing node
        /// lives in it.
        /// </summary>
        public QCanvas diagram;
        /// <summary>
        /// The locked node that shows the main camera or network stream. It is created in
        /// InitDocCameraNode during MainWindow_Loaded, so handlers that run earlier must not touch
        /// it.
        /// </summary>
        public QDoCameraNode doCameraNode;
        /// <summary>
        /// Optional movable second camera node; it is null until a web camera is first chosen in
        /// insertWebCamera or the add-camera dialog.
        /// </summary>
        public QDoWebCameraNodeEx webCameraNode;
        /// <summary>
        /// Camera in use. It is null when none is selected, and WndProc sets it back to null when
        /// the camera disappears. Many handlers test it before acting, and CurrentResolution is set
        /// and cleared together with it.
        /// </summary>
        public DsDevice CurrentDevice;
        public Resolution CurrentResolution;
        /// <summary>
        /// Screen colour at the video node's centre, sampled once in MainWindow_Loaded before any
        /// camera is shown. WaitingTimerCallback compares fresh samples against it to tell when
        /// video has appeared.
        /// </summary>
        private System.Drawing.Color initCenterColor;
        /// <summary>
        /// Set only while WndProc handles the recorder's end message. During that window
        /// btnScreenRecord_Unchecked does not call StopScreenRecord.
        /// </summary>
        public bool EndRecordCMDFromRecordProcess;
        private UIElementAdorner titlebarAdnorner;
        private Button _leftResourceAdoner;
        private UIElementAdorner _adorner;
        /// <summary>
        /// Starts false, so the first click on the side arrow runs the expand animation of the
        /// resource panel.
        /// </summary>
        private bool isExpanded;
        private bool _autoCapturing;
        /// <summary>
        /// Win32 window-close message id; StopScreenRecord sends it to the external recorder's
        /// window.
        /// </summary>
        private const int WM_CLOSE = 16;
        /// <summary>
        /// Created on first use by ShowWaitingWindow and afterwards only hidden and re-shown, never
        /// recreated.
        /// </summary>
        private Zalverex.JalteVio.UI.WaitingWindow waitingWindow;
        /// <summary>
        /// Shared by both StartWaitingTimer overloads. Its callback and interval are fixed by
        /// whichever overload creates it first, and later calls reuse that timer.
        /// </summary>
        private CommonTimer waitingTimer;
        /// <summary>
        /// Read by the audio device callback: an unplugged microphone stops recording only when
        /// this is true.
        /// </summary>
        public bool isScreenRecord;
        /// <summary>
        /// Clock window created on the first clock click and moved together with the main window
        /// afterwards.
        /// </summary>
        private ClockWindow WinClock;
        /// <summary>
        /// Periodic 2-second timer that restarts the external device monitor process if it is
        /// missing; SetDeviceCaptureEnabled starts and stops it.
        /// </summary>
        private CommonTimer monitorSrvTimer;
        private const int SW_SHOW = 5;
        /// <summary>
        /// Show command passed to ShellExecuteEx so that the Explorer window opens maximised.
        /// </summary>
        private const int SW_SHOWMAXIMIZE = 3;
        /// <summary>
        /// Separate capture instances for the OCR and AI flows, so that each one keeps its own
        /// completion handler apart from the plain screenshot capture.
        /// </summary>
        private Zalverex.JalteVio.UI.ScreenCapture ocrScreenCaptureLib;
        private Zalverex.JalteVio.UI.ScreenCapture aiScreenCaptureLib;
        #endregion

        #region 使用相机 设置控件状态
        /// <summary>
        /// Start-up state with no camera: every camera-related button is disabled and most of them
        /// are hidden.
        /// </summary>
        public void LoadDCameraButtonState()
        {
            SetButtonState(false);
        }

        /// <summary>
        /// Enables or disables the camera toolbar as a whole. Most buttons are also hidden when
        /// disabled. Several panels need a second condition before they appear, so enabling does
        /// not always show everything.
        /// </summary>
        public void SetButtonState(bool enabled)
        {
            btnModelSwitch.IsEnabled = enabled;
            if (enabled)
            {
                btnModelSwitch.Visibility = Visibility.Visible;
            }
            else
            {
                btnModelSwitch.Visibility = Visibility.Collapsed;
            }
            btnBrightAdd.IsEnabled = enabled;
            btnBrightSub.IsEnabled = enabled;
            btnContrastAdd.IsEnabled = enabled;
            btnContrastSub.IsEnabled = enabled;
            btnTile.IsEnabled = enabled;
            btnSplit.IsEnabled = enabled;
            btnRotate.IsEnabled = enabled;
            if (enabled)
            {
                btnRotate.Visibility = Visibility.Visible;
            }
            else
            {
                btnRotate.Visibility = Visibility.Collapsed;
            }
            btnOptions.IsEnabled = enabled;
            btnMirror.IsEnabled = enabled;
            if (enabled)
            {
                btnMirror.Visibility = Visibility.Visible;
            }
            else
            {
                btnMirror.Visibility = Visibility.Collapsed;
            }
            if (enabled)
            {
                tbtnDeviceRecord.Visibility = Visibility.Visible;
            }
            else
            {
                tbtnDeviceRecord.Visibility = Visibility.Collapsed;
            }
            // ChangedDeviceInfo gates the brightness, focus and contrast panels. They appear only
            // when enabling and when this check passes for the current device. The step buttons
            // and the other controls follow the enabled flag alone.
            bool b = CameraDeviceManager.GetInstance().ChangedDeviceInfo(CurrentDevice);
            btnBright.IsEnabled = enabled;
            if (enabled && b)
            {
                btnBright.Visibility = Visibility.Visible;
            }
            else
            {
                btnBright.Visibility = Visibility.Collapsed;
            }
            Bright_ChangeBackgrandImage(enabled && b);
            btnFocus.IsEnabled = enabled;
            if (enabled && b)
            {
                btnFocus.Visibility = Visibility.Visible;
            }
            else
            {
                btnFocus.Visibility = Visibility.Collapsed;
            }
            Focus_ChangeBackgrandImage(enabled && b);

            #region titlesplit
            // The zoom popup button is enabled and shown on enable, but on disable it is only
            // hidden.
            if (enabled)
            {
                btnDocZoom2.IsEnabled = enabled;
                btnDocZoom2.Visibility = Visibility.Visible;
            }
            else
            {
                btnDocZoom2.Visibility = Visibility.Collapsed;
            }


            // On enable the title/split button appears only while the zoom control reports normal
            // size; otherwise its earlier state is kept. On disable it is always disabled and
            // hidden. Its icon follows the enabled flag, not the zoom state.
            if (enabled)
            {
                if (this.UCDocZoom.NormalSize)
                {
                    btnTitleSplit.IsEnabled = enabled;
                    btnTitleSplit.Visibility = Visibility.Visible;
                }
            }
            else
            {
                btnTitleSplit.IsEnabled = enabled;
                btnTitleSplit.Visibility = Visibility.Collapsed;
            }
            TitleSplit_ChangeBackgrandImage(enabled);
            #endregion
            btnContrast.IsEnabled = enabled;
            if (enabled && b)
            {
                btnContrast.Visibility = Visibility.Visible;
            }
            else
            {
                btnContrast.Visibility = Visibility.Collapsed;
            }
            Contrast_ChangeBackgrandImage(enabled && b);

            //camera device setting menu item
            this.UCStartPanel.cameraSetttingMenuItem.IsEnabled = enabled;
            // The camera-settings entry in the start panel follows the same enabled flag as the
            // toolbar.
            this.UCStartPanel.cameraSetttingMenuItem.Visibility = enabled ? Visibility.Visible : Visibility.Collapsed;
        }
        //是否镜头和实物两个模式
        private bool _is_video_model = true;
        /// <summary>
        /// True in live mode and false while the picture is frozen. HandleMessage ignores remote
        /// zoom commands while the picture is frozen.
        /// </summary>
        public bool Is_Video_Model
        {
            get { return _is_video_model; }
            set { _is_video_model = value; }
        }

        /// <summary>
        /// 切换到实物模式
        /// </summary>
        private void switch_to_image()
        {
            //停止
            doCameraNode.SetCameraPause(true);
            // Freezes the picture first, then disables the adjustment buttons and hides the panels
            // that act on live video. Tile and split are disabled only when the video node is not
            // locked.
            btnBrightAdd.IsEnabled = false;//亮度
            btnBrightSub.IsEnabled = false;
            btnContrastAdd.IsEnabled = false;
            btnContrastSub.IsEnabled = false;
            btnOptions.IsEnabled = false;//属性
            if (!doCameraNode.Locked)
            {
                btnTile.IsEnabled = false;
                btnSplit.IsEnabled = false;
            }
            bool b = false;
            btnBright.IsEnabled = b;
            btnBright.Visibility = Visibility.Collapsed;
            Bright_ChangeBackgrandImage(b);
            btnFocus.IsEnabled = b;
            btnFocus.Visibility = Visibility.Collapsed;
            Focus_ChangeBackgrandImage(b);
            btnTitleSplit.IsEnabled = b;
            btnTitleSplit.Visibility = Visibility.Collapsed;
            TitleSplit_ChangeBackgrandImage(b);
            btnContrast.IsEnabled = b;
            btnContrast.Visibility = Visibility.Collapsed;
            btnMirror.IsEnabled = b;
            btnMirror.Visibility = Visibility.Collapsed;
            Contrast_ChangeBackgrandImage(b);
        }

        /// <summary>
        /// 切换到视频模式
        /// </summary>
        private void switch_to_video()
        {
            //开始
            doCameraNode.SetCameraPause(false);
            // Restores the full camera button set through SetButtonState after resuming. It then
            // applies the same tile/split rule as the frozen path, so both modes treat an unlocked
            // node alike.
            SetButtonState(true);
            if (!doCameraNode.Locked)
            {
                btnTile.IsEnabled = false;
                btnSplit.IsEnabled = false;
            }
        }
        /// <summary>
        /// Toggles between live and frozen mode. The mode flag is flipped only after the matching
        /// switch helper has run.
        /// </summary>
        private void btnModelSwitch_Click(object sender, RoutedEventArgs e)
        {
            //取消工具条按下状态
            sendMessageToCanvasButton(null);

            if (_is_video_model) //切外实物模式
            {
                switch_to_image();
                _is_video_model = false;
            }
            else
            {
                switch_to_video();
                _is_video_model = true;
            }
        }
        /// <summary>
        /// select device and resolution
        /// </summary>
        /// <param name="device"></param>
        private void selectControl_DeviceSelected(object device, object resolution)
        {
            // Called by the device dialogs and at start-up. Device and resolution are compared by
            // reference, so picking the same objects again only activates the window. Any other
            // choice reloads the video at the chosen size and shows the waiting window until the
            // picture changes.
            DsDevice dev = device as DsDevice;
            Resolution res = resolution as Resolution;
            if (CurrentDevice != dev || CurrentResolution != res)
            {
                // Camera buttons and capture are disabled first; CloseWaitingWindow turns them
                // back on once the timer detects video.
                DisableDeviceFuction();
                SetDiagramPanelLableText("Please waiting...");
                CurrentDevice = device as DsDevice;
                CurrentResolution = resolution as Resolution;
                // Refits the canvas and video node to the new resolution's aspect ratio before the
                // device is restarted at that size.
                ReLoadVideoSource(CurrentDevice, CurrentResolution.Width, CurrentResolution.Height);
                ShowWaitingWindow();
                StartWaitingTimer();
                // WndProc uses this name to check whether the camera still exists after a
                // device-change message.
                cameraNodeDisplayName = CurrentDevice.Name;
                // Only cameras that pass ChangedDeviceInfo get their focus, brightness and
                // contrast panels loaded and the zoom control reset to normal size.
                if (CameraDeviceManager.GetInstance().ChangedDeviceInfo(CurrentDevice))
                {
                    UCFocus.InitData(CurrentDevice);
                    UCBright.InitData(CurrentDevice);
                    UCContrast.InitData(CurrentDevice);
                    UCDocZoom2.EnablebtnLockCamera(false);
                    UCDocZoom2.NormalSize = true;
                }

                if (CurrentDevice != null)
                {
                    // The device path and display resolution are saved under keys that end with
                    // the USB pid/vid, and LoadDefaultDC reads the resolution back at the next
                    // start. Nothing is saved when the path or the extracted pid/vid is empty.
                    string strUsbhubpath = CurrentDevice.DevicePath;
                    string strResolution = CurrentResolution.DisplayResolution;
                    string pid_vid = string.Empty;
                    JalteVioCommon.GetUSB_Pid_Vid(strUsbhubpath, out pid_vid);
                    if (strUsbhubpath != string.Empty && pid_vid != string.Empty)
                    {
                        SettingService.Set("CameraDevicePath", "DevicePath" + pid_vid, strUsbhubpath);
                        SettingService.Set("CameraDeviceResolution", "DeviceResolution" + pid_vid, strResolution);
                    }
                }
            }
            // Brings the main window forward again after the selection dialog.
            Activate();
        }

        /// <summary>
        /// Start-up entry that runs the same path as a manual selection.
        /// </summary>
        public void LoadDefaultDevice(DsDevice device, Resolution resolution)
        {
            selectControl_DeviceSelected(device, resolution);
        }

        /// <summary>
        /// Called from CloseWaitingWindow once a selected camera is showing video.
        /// </summary>
        public void EnableDeviceFuction()
        {
            SetDeviceCaptureEnabled(true);
            SetButtonState(true);
        }

        /// <summary>
        /// Also clears the title/split check, so no overlay stays selected while the camera is
        /// unavailable.
        /// </summary>
        public void DisableDeviceFuction()
        {
            SetDeviceCaptureEnabled(false);
            SetButtonState(false);
            CancelTitleSplitCheckState();
        }




        /// <summary>
        /// Advances the rotation by one quarter turn and shows the new angle (0, 90, 180 or 270) as
        /// the button's content.
        /// </summary>
        private void btnRotate_Click(object sender, RoutedEventArgs e)
        {

            //取消工具条按下状态
            sendMessageToCanvasButton(null);


            double angle = RotateDocCameraImageNode();
            this.btnRotate.Content = (int)angle;
        }

        public void CancelTitleSplitCheckState()
        {
            UCTitleSplit.IsCheckedTitleSplit(false);
        }
        /// <summary>
        /// Enables or disables the title/split button and shows or hides it with the matching icon,
        /// independent of the zoom check in SetButtonState.
        /// </summary>
        public void EnableTitleSplit(bool flag)
        {
            btnTitleSplit.IsEnabled = flag;
            if (flag)
            {
                btnTitleSplit.Visibility = Visibility.Visible;
            }
            else
            {
                btnTitleSplit.Visibility = Visibility.Collapsed;
            }
            TitleSplit_ChangeBackgrandImage(flag);
        }

        private void btnDocZoom_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Reads the current device values into the brightness panel each time the button is
        /// clicked; focus and contrast below do the same.
        /// </summary>
        private void btnBright_Click(object sender, RoutedEventArgs e)
        {

            UCBright.InitData(CurrentDevice);
        }

        private void btnFocus_Click(object sender, RoutedEventArgs e)
        {
            UCFocus.InitData(CurrentDevice);
        }

        private void btnContrast_Click(object sender, RoutedEventArgs e)
        {
            UCContrast.InitData(CurrentDevice);
        }

        /// <summary>
        /// Each icon helper builds a new Image from a pack URI in the Main assembly. The flag picks
        /// the normal icon when true and the _Disable variant otherwise, and the old content is
        /// cleared first.
        /// </summary>
        private void Zoom_ChangeBackgrandImage(bool flag)
        {
            btnDocZoom.Content = null;
            Image image = new System.Windows.Controls.Image();
            if (flag)
            {
                image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Main;component/Resources/Images/ZalverexNewToolBar/Zoom.png", UriKind.RelativeOrAbsolute));
            }
            else
            {
                image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Main;component/Resources/Images/ZalverexNewToolBar/Zoom_Disable.png", UriKind.RelativeOrAbsolute));
            }
            btnDocZoom.Content = image;
        }
        private void Bright_ChangeBackgrandImage(bool flag)
        {
            btnBright.Content = null;
            Image image = new System.Windows.Controls.Image();
            if (flag)
            {
                image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Main;component/Resources/Images/ZalverexNewToolBar/Bright.png", UriKind.RelativeOrAbsolute));
            }
            else
            {
                image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Main;component/Resources/Images/ZalverexNewToolBar/Bright_Disable.png", UriKind.RelativeOrAbsolute));
            }
            btnBright.Content = image;
        }
        private void Focus_ChangeBackgrandImage(bool flag)
        {
            btnFocus.Content = null;
            Image image = new System.Windows.Controls.Image();
            if (flag)
            {
                image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Main;component/Resources/Images/ZalverexNewToolBar/Focus.png", UriKind.RelativeOrAbsolute));
            }
            else
            {
                image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Main;component/Resources/Images/ZalverexNewToolBar/Focus_Disable.png", UriKind.RelativeOrAbsolute));
            }
            btnFocus.Content = image;
        }
        private void TitleSplit_ChangeBackgrandImage(bool flag)
        {
            btnTitleSplit.Content = null;
            Image image = new System.Windows.Controls.Image();
            if (flag)
            {
                image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Main;component/Resources/Images/ZalverexNewToolBar/Title_Split.png", UriKind.RelativeOrAbsolute));
            }
            else
            {
                image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Main;component/Resources/Images/ZalverexNewToolBar/Title_Split_Disable.png", UriKind.RelativeOrAbsolute));
            }
            btnTitleSplit.Content = image;
        }
        private void Contrast_ChangeBackgrandImage(bool flag)
        {
            btnContrast.Content = null;
            Image image = new System.Windows.Controls.Image();
            if (flag)
            {
                image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Main;component/Resources/Images/ZalverexNewToolBar/Contrast.png", UriKind.RelativeOrAbsolute));
            }
            else
            {
                image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Main;component/Resources/Images/ZalverexNewToolBar/Contrast_Disable.png", UriKind.RelativeOrAbsolute));
            }
            btnContrast.Content = image;
        }


        /// <summary>
        /// Widens the zoom popup to 148 when flag is true; otherwise it is 100.
        /// </summary>
        public void ChangeZoomPopupSize(bool flag)
        {
            if (flag)
            {
                btnDocZoom2.ContentWidth = 148;
            }
            else
            {
                btnDocZoom2.ContentWidth = 100;
            }
        }
        #endregion

        #region MainWindow
        /// <summary>
        /// A Normal state gets the standard border and drops Topmost. A Maximized state loses the
        /// border, and the window is hidden and shown again. stateChanged frames the handler so
        /// that a size change handled meanwhile uses the recorded location.
        /// </summary>
        void MainWindow_StateChanged(object sender, EventArgs e)
        {
            stateChanged = true;
            if (WindowState == WindowState.Normal)
            {
                this.WindowStyle = WindowStyle.SingleBorderWindow;
                Topmost = false;
            }
            else if (WindowState == WindowState.Maximized)
            {
                this.WindowStyle = WindowStyle.None;
                Hide();
                Show();
            }
            stateChanged = false;
        }
        /// <summary>
        /// Maps the window size to a toolbar scale. The result is 0.55 when width ≤ 800 or height ≤
        /// 600, 0.66 for anything else below 1440×900, and 1.0 otherwise. Example: 1366×768 gives
        /// 0.66, so the 49-pixel toolbar row becomes about 32.3 pixels.
        /// </summary>
        private float GetScaleFactor()
        {
            if (Width <= 800 || Height <= 600)
            {
                return 0.55f;
            }
            else if (Width <= 1024 || Height <= 768)
            {
                return 0.66f;
            }
            else if (Width < 1440 || Height < 900)
            {
                return 0.66f;
            }
            else
            {
                return 1.0f;
            }
        }
        /// <summary>
        /// Re-lays out everything that depends on window size: the clock, the title-bar control
        /// panel, the canvas, the centred video node and the toolbar buttons. It runs on every size
        /// change, including the one caused by the placement at the end of MainWindow_Loaded.
        /// </summary>
        void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the clock 20 pixels from the window's top-right corner. While stateChanged is
            // set it uses the recorded location instead and records the new width.
            if (WinClock != null)
            {
                WinClock.Top = Top + 20;
                WinClock.Left = Left + this.ActualWidth - WinClock.ActualWidth - 20;
                if (stateChanged)
                {
                    WinClock.Top = changedTop + 20;
                    WinClock.Left = changedLeft + this.ActualWidth - WinClock.ActualWidth - 20;
                    changedWidth = this.ActualWidth;
                }
            }


            // Keeps the window-control panel 154 pixels short of the right end of the title path.
            if (titlebarAdnorner != null)
            {
                titlebarAdnorner.SetOffsets(pathTop.ActualWidth - 154, -1.5);
            }

            var tmpWidth = this.Width;
            var tmpHeight = this.Height;
            var bMaximized = (WindowState == WindowState.Maximized);
            // When the window is not maximised, the caption height plus two border widths are
            // taken off the usable height; when maximised, nothing is taken off for the caption.
            var captionHeight = bMaximized ? 0 : (SystemParameters.CaptionHeight + 2 * SystemParameters.BorderWidth);
            if (diagram != null)
            {

                mainDiagramPanel.Width = tmpWidth - 14;
                // Example: a 1920×1040 normal window has scale 1.0, so the canvas becomes 1906
                // wide and 1040 − 7 − 49 − caption height tall.
                mainDiagramPanel.Height = tmpHeight - (bMaximized ? 14 : 7) - 49 * GetScaleFactor() - captionHeight;
                diagram.Bounds = new System.Windows.Rect(diagram.Bounds.X, diagram.Bounds.Y, tmpWidth - 14, tmpHeight - (bMaximized ? 14 : 7) - 49 * GetScaleFactor() - captionHeight);


            }

            // Skipped until doCameraNode exists. Locks the zoom control, refits the node to the
            // canvas at the current camera aspect ratio and centres it, then resizes the
            // title/split overlay and marks the zoom control as normal size again.
            if (doCameraNode != null)
            {
                UCDocZoom2.DoLockCamera();
                SetCameraSize(diagram.Bounds.Width, diagram.Bounds.Height, JalteVioCommon.CameraRatioWidth, JalteVioCommon.CameraRatioHeight);
                // Centring example: on a 1906×900 canvas a 1200×900 display gives a left of 953 −
                // 600 = 353 and a top of 0.
                doCameraNode.SetBounds(new Rect((int)diagram.Bounds.Width / 2 - (int)JalteVioCommon.CameraDisplayWidth / 2, (int)diagram.Bounds.Height / 2 - (int)(JalteVioCommon.CameraDisplayHeight / 2), JalteVioCommon.CameraDisplayWidth, JalteVioCommon.CameraDisplayHeight), false, false);
                doCameraNode.UpdateTitleSplitScreenControl(JalteVioCommon.CameraDisplayWidth, JalteVioCommon.CameraDisplayHeight);
                UCDocZoom2.NormalSize = true;
            }

            // Toolbar row height and square button size: 49 scaled by GetScaleFactor.
            double ctrlButtonBasicValue = 49;
            ctrlButtonBasicValue *= GetScaleFactor();

            if (maingrid != null)
            {
                maingrid.RowDefinitions[2].Height = new GridLength(ctrlButtonBasicValue);
            }
            if (gdToolbar != null)
            {
                gdToolbar.Height = ctrlButtonBasicValue;
            }
            // Every listed toolbar button gets the square size; null entries are skipped.
            List<ButtonBase> lstctrlButton = new List<ButtonBase>();
            lstctrlButton.Add(startButton);
            lstctrlButton.Add(btnAddCamera);
            lstctrlButton.Add(btnDeviceCapture);
            lstctrlButton.Add(undoButton);
            lstctrlButton.Add(redoButton);
            lstctrlButton.Add(btnClock);
            lstctrlButton.Add(btnRotate);
            lstctrlButton.Add(tcbtnScreenAndRecord);
            lstctrlButton.Add(tbtnScreenRecord);
            lstctrlButton.Add(tbtnDeviceRecord);
            lstctrlButton.Add(btnText);
            lstctrlButton.Add(btnTitleSplit);
            lstctrlButton.Add(ShowOrHideButton);
            lstctrlButton.Add(btnMode);
            lstctrlButton.Add(btnPen);
            lstctrlButton.Add(btnShape);
            lstctrlButton.Add(earseButton);
            lstctrlButton.Add(btnDocZoom2);
            lstctrlButton.Add(btnModelSwitch);
            lstctrlButton.Add(btnMirror);
            lstctrlButton.Add(btnBright);
            lstctrlButton.Add(btnContrast);
            lstctrlButton.Add(btnFocus);
            lstctrlButton.Add(btnViewFiles);
            lstctrlButton.Add(btnExportPic2PDF);
            lstctrlButton.Add(btnOCRRecog);
            lstctrlButton.Add(btnNetZoomIn);
            lstctrlButton.Add(btnNetZoomOut);
            lstctrlButton.Add(btnNetAutoFocus);
            lstctrlButton.Add(btnNetMirror);
            lstctrlButton.Add(btnNetRotate);
            lstctrlButton.Add(btnNetBright);
            lstctrlButton.Add(btnNetLight);
            if (lstctrlButton != null)
            {
                foreach (ButtonBase btnbase in lstctrlButton)
                {
                    if (btnbase != null)
                    {
                        // The rotate buttons keep their own size, and the rectangles and images
                        // inside btnRotate's visual tree are resized instead.
                        if (btnbase.Name == "btnRotate" || btnbase.Name == "btnNetRotate")
                        {
                            foreach (var item in FindVisualChild<System.Windows.Shapes.Rectangle>(btnRotate))
                            {
                                item.Width = ctrlButtonBasicValue;
                                item.Height = ctrlButtonBasicValue;
                            }
                            foreach (var item in FindVisualChild<System.Windows.Controls.Image>(btnRotate))
                            {
                                item.Width = ctrlButtonBasicValue;
                                item.Height = ctrlButtonBasicValue;
                            }
                        }
                        else
                        {
                            btnbase.Height = ctrlButtonBasicValue;
                            btnbase.Width = ctrlButtonBasicValue;
                            // A button whose content is a plain Image has the image resized with
                            // it.
                            if (btnbase.Content is Image)
                            {
                                (btnbase.Content as Image).Width = ctrlButtonBasicValue;
                                (btnbase.Content as Image).Height = ctrlButtonBasicValue;
                            }
                            // These two buttons keep a non-square icon inside the square: 34.4×42
                            // for export and 37×45 for OCR, both scaled. At scale 0.66 the export
                            // icon is about 22.7×27.7.
                            if (btnbase.Name == "btnExportPic2PDF")
                            {
                                foreach (var item in FindVisualChild<System.Windows.Shapes.Rectangle>(btnExportPic2PDF))
                                {
                                    item.Width = ctrlButtonBasicValue;
                                    item.Height = ctrlButtonBasicValue;
                                }
                                foreach (var item in FindVisualChild<System.Windows.Controls.Image>(btnExportPic2PDF))
                                {
                                    item.Width = 34.4 * GetScaleFactor();
                                    item.Height = 42 * GetScaleFactor();
                                }
                            }
                            else if (btnbase.Name == "btnOCRRecog")
                            {
                                foreach (var item in FindVisualChild<System.Windows.Shapes.Rectangle>(btnOCRRecog))
                                {
                                    item.Width = ctrlButtonBasicValue;
                                    item.Height = ctrlButtonBasicValue;
                                }
                                foreach (var item in FindVisualChild<System.Windows.Controls.Image>(btnOCRRecog))
                                {
                                    item.Width = 37 * GetScaleFactor();
                                    item.Height = 45 * GetScaleFactor();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 寻找可视化树里面 特定类型的控件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        private List<T> FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            // Depth-first walk of the visual tree below obj that collects every descendant of type
            // T, including matches nested inside other matches; obj itself is not included. Any
            // exception ends the search with null rather than a partial list. Visual children
            // exist only after a control's template is applied, so an unrendered control yields an
            // empty list.
            try
            {
                List<T> lstChila = new List<T>();
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                    if (child != null && child is T)
                    {
                        lstChila.Add((T)child);
                        List<T> lstchild = FindVisualChild<T>(child);
                        if (lstchild != null)
                        {
                            lstChila.AddRange(lstchild);
                        }
                    }
                    else
                    {
                        List<T> lstchild = FindVisualChild<T>(child);
                        if (lstchild != null)
                        {
                            lstChila.AddRange(lstchild);
                        }
                    }
                }
                return lstChila;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Moves the clock with the window and records the new position for the clock, the waiting
        /// window and the screen sampling.
        /// </summary>
        void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            if (WinClock != null)
            {
                WinClock.Top = Top + 20;
                WinClock.Left = Left + this.ActualWidth - WinClock.ActualWidth - 20;
            }
            changedTop = Top;
            changedLeft = Left;
        }

        /// <summary>
        /// Resolutions up to 1280 wide are returned unchanged. For wider ones, the device's list is
        /// searched for an entry with the same aspect ratio and a width under 1300, and the last
        /// match in list order wins. If there is no match, the input is returned.
        /// </summary>
        public Resolution GetBestVideoResolution(DsDevice device, Resolution resolution)
        {
            if (resolution.Width < 1280 || resolution.Width == 1280)
            {
                return resolution;
            }

            Resolution bestResolution = resolution;
            double r1 = Convert.ToDouble(resolution.Width) / Convert.ToDouble(resolution.Height);
            // Ratios are compared as percent strings, which rounds them to two decimals. For
            // example 1920×1080 and 1280×720 both give 177.78 %, so 1280×720 can replace
            // 1920×1080.
            string strRatio = r1.ToString("p");
            List<Resolution> res = CameraDeviceManager.GetInstance().GetAllAvailableResolution(device);
            foreach (var item in res)
            {
                double r2 = Convert.ToDouble(item.Width) / Convert.ToDouble(item.Height);
                string strRatio1 = r2.ToString("p");
                if (strRatio1 == strRatio && item.Width < 1300)
                {
                    bestResolution = item;
                }
            }
            return bestResolution;
        }

        /// <summary>
        /// Opens the camera driver's property page through the video node.
        /// </summary>
        private void btnOptions_Click(object sender, RoutedEventArgs e)
        {
            //取消工具条按下状态
            sendMessageToCanvasButton(null);
            ShowVideoPropertyPage();
        }
        /// <summary>
        /// One handler for the four step buttons, told apart by the sender's Name. Each click reads
        /// the device's range and current value, computes a step, and writes the new value and
        /// caches it only when it passes that case's bounds check.
        /// </summary>
        private void btnVideoProcAmp_Click(object sender, RoutedEventArgs e)
        {
            //取消工具条按下状态
            sendMessageToCanvasButton(null);

            int value = 0;

            var btn = sender as Button;
            switch (btn.Name)
            {
                case "btnBrightAdd":

                    currentBrightness = CameraDeviceManager.GetInstance().GetBrightnessInfo(CurrentDevice);
                    // The step is 1 when the range is under 10; otherwise it is a tenth of the
                    // range, truncated. Example: range 0–255 with current 100 gives step 25 and
                    // value 125, which passes the check and is written to the device.
                    int r = currentBrightness.Max - currentBrightness.Min;
                    if (r < 10)
                    {
                        value = currentBrightness.Current + 1;
                        if (value > currentBrightness.Min && value < (currentBrightness.Max + 1))
                        {
                            CameraDeviceManager.GetInstance().SetBrightnessInfo(CurrentDevice, value);
                            currentBrightness.Current = value;
                        }
                    }

                    else
                    {
                        double t = (double)r / 10;

                        value = currentBrightness.Current + (int)t;
                        if (value > currentBrightness.Min && value < (currentBrightness.Max + (int)t))
                        {
                            CameraDeviceManager.GetInstance().SetBrightnessInfo(CurrentDevice, value);
                            currentBrightness.Current = value;
                        }
                    }

                    break;
                // Decrement mirrors the increment with the same step. Example: range 0–9 with
                // current 5 gives 4, which passes the check and is written.
                case "btnBrightSub":

                    currentBrightness = CameraDeviceManager.GetInstance().GetBrightnessInfo(CurrentDevice);
                    int t1 = currentBrightness.Max - currentBrightness.Min;
                    if (t1 < 10)
                    {
                        value = currentBrightness.Current - 1;
                        if (value > (currentBrightness.Min - 1) && value < currentBrightness.Max)
                        {
                            CameraDeviceManager.GetInstance().SetBrightnessInfo(CurrentDevice, value);
                            currentBrightness.Current = value;
                        }
                    }
                    else
                    {
                        double t = (double)t1 / 10;
                        value = currentBrightness.Current - (int)t;
                        if (value > (currentBrightness.Min - (int)t) && value < currentBrightness.Max)
                        {
                            CameraDeviceManager.GetInstance().SetBrightnessInfo(CurrentDevice, value);
                            currentBrightness.Current = value;
                        }
                    }

                    break;
                // Contrast follows the same step rule as brightness. Example: range 0–100 with
                // current 50 gives step 10 and a new value of 60.
                case "btnContrastAdd":
                    currentContrast = CameraDeviceManager.GetInstance().GetContrastInfo(CurrentDevice);
                    int t2 = currentContrast.Max - currentContrast.Min;
                    if (t2 < 10)
                    {
                        value = currentContrast.Current + 1;
                        if (value > currentContrast.Min && value < (currentContrast.Max + 1))
                        {
                            CameraDeviceManager.GetInstance().SetContrastInfo(CurrentDevice, value);
                            currentContrast.Current = value;
                        }
                    }
                    else
                    {
                        double t = (double)t2 / 10;
                        value = currentContrast.Current + (int)t;
                        if (value > currentContrast.Min && value < (currentContrast.Max + (int)t))
                        {
                            CameraDeviceManager.GetInstance().SetContrastInfo(CurrentDevice, value);
                            currentContrast.Current = value;
                        }
                    }
                    break;
                case "btnContrastSub":
                    currentContrast = CameraDeviceManager.GetInstance().GetContrastInfo(CurrentDevice);
                    int t3 = currentContrast.Max - currentContrast.Min;
                    if (t3 < 10)
                    {
                        value = currentContrast.Current - 1;
                        if (value > (currentContrast.Min - 1) && value < currentContrast.Max)
                        {
                            CameraDeviceManager.GetInstance().SetContrastInfo(CurrentDevice, value);
                            currentContrast.Current = value;
                        }
                    }
                    else
                    {
                        double t = (double)t3 / 10;

                        value = currentContrast.Current - (int)t;
                        if (value > (currentContrast.Min - (int)t) && value < currentContrast.Max)
                        {
                            CameraDeviceManager.GetInstance().SetContrastInfo(CurrentDevice, value);
                            currentContrast.Current = value;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The tile and split toggles each send one capture command to the video node: checked
        /// shows the overlay and unchecked hides it.
        /// </summary>
        private void btnTile_Checked(object sender, RoutedEventArgs e)
        {

            //取消工具条按下状态
            sendMessageToCanvasButton(null);
            ControlTitleAndSplit(CaptureImageType.ShowTitle);
        }
        private void btnTile_Unchecked(object sender, RoutedEventArgs e)
        {


            //取消工具条按下状态
            sendMessageToCanvasButton(null);
            ControlTitleAndSplit(CaptureImageType.HideTitle);
        }
        private void btnSplit_Checked(object sender, RoutedEventArgs e)
        {


            //取消工具条按下状态
            sendMessageToCanvasButton(null);
            ControlTitleAndSplit(CaptureImageType.ShowSplit);
        }
        private void btnSplit_Unchecked(object sender, RoutedEventArgs e)
        {


            //取消工具条按下状态
            sendMessageToCanvasButton(null);
            ControlTitleAndSplit(CaptureImageType.HideSplit);
        }

        /// <summary>
        /// Passes the current flag and then inverts it, so consecutive clicks alternate between
        /// hiding and showing the camera buttons.
        /// </summary>
        private void btnCameraControl_Click(object sender, RoutedEventArgs e)
        {
            ShowOrHide_ToolbarCamera(toolbarCameraFlag);
            toolbarCameraFlag = !toolbarCameraFlag;
        }
        /// <summary>
        /// 显示或隐藏摄像头控制按钮
        /// </summary>
        /// <param name="flag"></param>
        public void ShowOrHide_ToolbarCamera(bool flag)
        {
            // Changes visibility only; the enabled state of each button is left as it is.
            btnModelSwitch.Visibility = flag ? Visibility.Visible : Visibility.Collapsed;
            btnBrightAdd.Visibility = flag ? Visibility.Visible : Visibility.Collapsed;
            btnBrightSub.Visibility = flag ? Visibility.Visible : Visibility.Collapsed;
            btnContrastAdd.Visibility = flag ? Visibility.Visible : Visibility.Collapsed;
            btnContrastSub.Visibility = flag ? Visibility.Visible : Visibility.Collapsed;
            btnTile.Visibility = flag ? Visibility.Visible : Visibility.Collapsed;
            btnSplit.Visibility = flag ? Visibility.Visible : Visibility.Collapsed;
            btnRotate.Visibility = flag ? Visibility.Visible : Visibility.Collapsed;
            btnOptions.Visibility = flag ? Visibility.Visible : Visibility.Collapsed;
            btnFocus.Visibility = flag ? Visibility.Visible : Visibility.Collapsed;
            btnBright.Visibility = flag ? Visibility.Visible : Visibility.Collapsed;
            btnContrast.Visibility = flag ? Visibility.Visible : Visibility.Collapsed;
            btnMirror.Visibility = flag ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// Opens the device picker modally; its choice arrives through
        /// selectControl_DeviceSelected.
        /// </summary>
        private void btnDevice_Click(object sender, RoutedEventArgs e)
        {
            //取消工具条按下状态
            sendMessageToCanvasButton(null);

            QDialog dlg = new QDialog();
            var selectControl = new Main.UserControls.DocDeviceSelUserControl(dlg);
            selectControl.DeviceSelected += selectControl_DeviceSelected;

            dlg.ShowInTaskbar = false;
            dlg.Owner = this;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            dlg.ShowDialog();

        }
        /// <summary>
        /// Flips the video node's image horizontally through the node.
        /// </summary>
        private void btnMirror_Click(object sender, RoutedEventArgs e)
        {

            //取消工具条按下状态
            sendMessageToCanvasButton(null);
            doCameraNode.Mirror();
        }


        /// <summary>
        /// UCAddCamera
        /// </summary>
        public bool UCAddCameraVisible { get; set; }

        /// <summary>
        /// ActiveAddCamera
        /// </summary>
        public UCAddCamera ActiveAddCamera { get; set; }
        #endregion

        /// <summary>
        /// Camera device manager
        /// </summary>
        private CameraDeviceManager deviceMgr = CameraDeviceManager.GetInstance();

        /// <summary>
        /// Camera node display name.
        /// </summary>
        public string cameraNodeDisplayName = string.Empty;

        /// <summary>
        /// Save hwnd for use when delegate.
        /// </summary>
        public IntPtr hRecordWnd = IntPtr.Zero;
        /// <summary>
        /// This window's native handle, set in MainWindow_Loaded once the window exists.
        /// StartScreenRecorder passes it on the recorder's command line.
        /// </summary>
        public IntPtr hSelfParentWnd = IntPtr.Zero;

        /// <summary>
        /// Arrow image shared by the side-panel adorner button; Switch replaces its source and
        /// rotation.
        /// </summary>
        Image img = new Image();
        /// <summary>
        /// 录屏相关的进程
        /// </summary>
        private Process ScreenProcess = new Process();
        /// <summary>
        /// Taken from settings at construction; StartVideoCapture reads it again before each
        /// capture.
        /// </summary>
        private string imageType = SettingService.Get("Config-" + Environment.UserName, "ImageType", ".Png");
        /// <summary>
        /// 视频状态标识
        /// </summary>
        public bool isVideo = true;
        /// <summary>
        /// 视频保存成功标识
        /// </summary>
        private bool isVideoSaved = true;

        /// <summary>
        /// MainWindow
        /// </summary>
        public MainWindow()
        {
            // Creates the canvas panel before any handler is hooked, because the diagram handlers
            // need diagram. Setup that depends on layout or a native handle waits for
            // MainWindow_Loaded.
            InitializeComponent();
            mainDiagramPanel = new DiagramPanel();
            diagram = mainDiagramPanel.diagram;
            Loaded += MainWindow_Loaded;
            Closing += MainWindow_Closing;
            diagram.MouseDown += diagram_MouseDown;
            diagram.ActionRedone += diagram_ActionRedone;
            diagram.ActionUndone += diagram_ActionUndone;
            diagram.NodeDoubleClicked += diagram_NodeDoubleClicked;
            StateChanged += MainWindow_StateChanged;
            SizeChanged += MainWindow_SizeChanged;
            LocationChanged += MainWindow_LocationChanged;

            InitText();
            AudioDeviceManager.CreateVolumeControlObj();
            // The delegate is kept in a static field so that it stays alive while native code
            // holds the callback.
            AudioDeviceManager.call_delegate = new AudioDeviceManager.DeviceStateChangedFun(onDeviceStateChangedFun);
            AudioDeviceManager.SetDeviceStateChanedCallBack(AudioDeviceManager.call_delegate, this.hSelfParentWnd);
            AudioDeviceManager.GetLanguageType();
            AudioDeviceManager.InitCom();
        }

        /// <summary>
        /// Callback from the audio manager that receives a UTF-16 device id of nLen characters.
        /// When the current microphone reports state 4 during screen recording, the ffmpeg process
        /// is killed at once. The UI cleanup is queued on the dispatcher because this callback may
        /// run off the UI thread.
        /// </summary>
        void onDeviceStateChangedFun(IntPtr pData, int nLen, int nNewState, IntPtr p)
        {
            string id = Marshal.PtrToStringUni(pData, nLen);

            if (id.CompareTo(AudioDeviceManager.currentDeviceId) == 0)
            {
                if (nNewState == 4 && isScreenRecord)
                {
                    FfmpegHelper.killProcess();
                    Action action = processUnplugMicrophoneDevice;
                    this.Dispatcher.BeginInvoke(action);
                }
            }
        }
        /// <summary>
        /// Tells the user that the microphone was removed, then ends screen recording through the
        /// inner record toggle.
        /// </summary>
        private void processUnplugMicrophoneDevice()
        {
            Zalverex.JalteVio.UI.MessageBox.Show(ResService.GetString("STR_AUDIO_DEVICE_UNPLUG_RECORDING"), "QCamera", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            //screen capture record button
            this.ucScreenAndRecord.tbtnScreenRecord.RaiseEvent(new RoutedEventArgs(ToggleButton.UncheckedEvent, this.ucScreenAndRecord.tbtnScreenRecord));
            // The toolbar toggle's Unchecked handler would raise Unchecked on the inner button a
            // second time. It is therefore detached while IsChecked is cleared and attached again
            // afterwards.
            this.tbtnScreenRecord.Unchecked -= tbtnScreenRecord_Unchecked;
            this.tbtnScreenRecord.IsChecked = false;
            this.tbtnScreenRecord.Unchecked += tbtnScreenRecord_Unchecked;
        }

        /// <summary>
        /// Sets the title, expander headers and tooltips from the resource strings; ReLoadText
        /// calls it again together with every child control's refresh.
        /// </summary>
        private void InitText()
        {
            this.Title = ResService.GetString("QCAMERA");
            Expander1.Header = ResService.GetString("LOCAL_RESOURCES");
            Expander2.Header = ResService.GetString("RECENT_CAPTURED");

            startButton.ToolTip = ResService.GetString("QCAMERA");
            btnAddCamera.ToolTip = ResService.GetString("CAMERA");
            btnDeviceCapture.ToolTip = ResService.GetString("WEBCAM_CAPTURE");
            tbtnScreenRecord.ToolTip = ResService.GetString("SCREEN_RECORDER");
            tcbtnScreenAndRecord.ToolTip = ResService.GetString("CAPTURE_AND_RECORD");
            tbtnDeviceRecord.ToolTip = ResService.GetString("VIDEO_RECORDER");
            undoButton.ToolTip = ResService.GetString("UNDO");
            redoButton.ToolTip = ResService.GetString("REDO");
            btnMode.ToolTip = ResService.GetString("SELECTOR");
            btnPen.ToolTip = ResService.GetString("PEN");
            btnShape.ToolTip = ResService.GetString("FIGURE");
            earseButton.ToolTip = ResService.GetString("CLEAR");
            btnText.ToolTip = ResService.GetString("TEXT");
            btnClock.ToolTip = ResService.GetString("TIME_STAMP");
            btnDocZoom2.ToolTip = ResService.GetString("ZOOM_IN_OUT");
            btnMirror.ToolTip = ResService.GetString("MIRROR");
            btnModelSwitch.ToolTip = ResService.GetString("FREEZE");
            btnBright.ToolTip = ResService.GetString("BRIGHTNESS");
            btnContrast.ToolTip = ResService.GetString("CONTRAST");
            btnFocus.ToolTip = ResService.GetString("FOCUS");
            btnTitleSplit.ToolTip = ResService.GetString("TITLE_AND_SPLIT");
            btnRotate.ToolTip = ResService.GetString("ROTATE");
            ShowOrHideButton.ToolTip = ResService.GetString("HIDE");
            btnViewFiles.ToolTip = ResService.GetString("VIEWFILES");
            btnExportPic2PDF.ToolTip = ResService.GetString("EXPORT");
            btnNetZoomIn.ToolTip = ResService.GetString("ZOOM_IN");
            btnNetZoomOut.ToolTip = ResService.GetString("ZOOM_OUT");
            btnNetMirror.ToolTip = ResService.GetString("MIRROR");
            btnNetRotate.ToolTip = ResService.GetString("ROTATE");
            btnNetBright.ToolTip = ResService.GetString("BRIGHTNESS");

            // The OCR button is shown only for the English, Chinese and Russian language settings;
            // a missing setting counts as English.
            string lang = SettingService.Get("General", "Language", "English");
            if (lang == "English" || lang == "Chinese" || lang == "Russian")
            {
                btnOCRRecog.Visibility = Visibility.Visible;
            }
            else
            {
                btnOCRRecog.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Refreshes the text of this window and of every hosted control.
        /// </summary>
        public void ReLoadText()
        {
            InitText();
            mainDiagramPanel.ReLoadText();
            resUserControl.ReLoadText();
            ctrlSystemResource.ReLoadText();
            ucScreenAndRecord.ReLoadText();
            UCMode.ReLoadText();
            UCPen.ReLoadText();
            UCShape.ReLoadText();
            UCErase.ReLoadText();
            UCBright.ReLoadText();
            UCContrast.ReLoadText();
            UCDocZoom2.ReLoadText();
            UCFocus.ReLoadText();
            UCTitleSplit.ReLoadText();
            UCNetBright.ReLoadText();
        }

        /// <summary>
        /// Undoing an add removes the node, so any media or camera playing in it is stopped first.
        /// </summary>
        void diagram_ActionUndone(object sender, UndoEventArgs e)
        {
            if (e.Command is MindFusion.Diagramming.Wpf.Commands.AddItemCmd) // ADD命令的话就要执行
            {
                var ditem = (e.Command as MindFusion.Diagramming.Wpf.Commands.AddItemCmd).Item;
                if (ditem != null)
                {
                    if (ditem is QVideoNode)
                    {
                        (ditem as QVideoNode).StopPlay();
                    }
                    else if (ditem is QDoWebCameraNode)
                    {
                        (ditem as QDoWebCameraNode).Stop();
                    }
                    else if (ditem is QDoWebCameraNodeEx)
                    {
                        (ditem as QDoWebCameraNodeEx).Stop();
                    }
                    else if (ditem is WebCamNode)
                    {
                        (ditem as WebCamNode).Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Redoing an add stops media playback. For camera node types it re-attaches the camera of
        /// the webCameraNode field, using its stored device path, rather than that of the redone
        /// item.
        /// </summary>
        void diagram_ActionRedone(object sender, UndoEventArgs e)
        {
            if (e.Command is MindFusion.Diagramming.Wpf.Commands.AddItemCmd) // ADD命令的话就要执行
            {
                var ditem = (e.Command as MindFusion.Diagramming.Wpf.Commands.AddItemCmd).Item;
                if (ditem is QVideoNode)
                {
                    (ditem as QVideoNode).StopPlay();
                }
                else if (ditem is QAudioNode)
                {
                    (ditem as QAudioNode).StopPlay();
                }
                else if (ditem is QDoCameraNode)
                {
                    string strPath = webCameraNode.Device.DevicePath;
                    webCameraNode.UpdateWebcam(strPath);
                }
                else if (ditem is QDoWebCameraNodeEx)
                {
                    string strPath = webCameraNode.Device.DevicePath;
                    webCameraNode.UpdateWebcam(strPath);
                }
            }
        }

        /// <summary>
        /// In selector or text mode, double-clicking a rich-text node opens an editor adorner over
        /// it. Any earlier editor is closed first, so at most one is open at a time.
        /// </summary>
        void diagram_NodeDoubleClicked(object sender, NodeEventArgs e)
        {
            if (diagram.PenType == Zalverex.JalteVio.Controls.PenType.Selector || diagram.PenType == Zalverex.JalteVio.Controls.PenType.InsertTextBox)
            {
                if (e.Node is QRichTextBox)
                {
                    AdornerLayer layer = AdornerLayer.GetAdornerLayer(diagram);
                    if (layer != null)
                    {
                        // Earlier rich-text editors have their format bar hidden and are removed
                        // from the layer.
                        Adorner[] adoners = layer.GetAdorners(diagram);
                        if (adoners != null && adoners.Length > 0)
                        {
                            foreach (Adorner item in adoners)
                            {
                                if (item is UIElementAdorner<RichTextBoxAdorner>)
                                {
                                    (item as UIElementAdorner<RichTextBoxAdorner>).Child.HideFormatBar();
                                    layer.Remove(item);
                                }
                            }
                        }
                        var adorner = new UIElementAdorner<RichTextBoxAdorner>(diagram);
                        var newAdorner = new RichTextBoxAdorner(e.Node as QRichTextBox);
                        newAdorner.RTB.FormatText = (e.Node as QRichTextBox).FormatText;
                        adorner.Child = newAdorner;
                        // The node stays in place, almost transparent and locked, under the
                        // editor. RTBLostFocus copies the editor's size and formatted text back
                        // and restores the node's opacity, visibility and lock.
                        e.Node.Opacity = 0.01;
                        e.Node.Locked = true;
                        newAdorner.RTBLostFocus += (objx, node, self) =>
                        {
                            if (node != null)
                            {
                                node.SetBounds(new Rect(node.Bounds.X, node.Bounds.Y, newAdorner.RTBSize.Width, newAdorner.RTBSize.Height), false, false);
                                node.FormatText = objx.FormatText;
                                node.Visibility = Visibility.Visible;
                                node.Opacity = 1;
                                node.Locked = false;
                            }
                        };
                        adorner.SetOffsets(e.Node.Bounds.X, e.Node.Bounds.Y);
                        (adorner.Child as FrameworkElement).Width = e.Node.Bounds.Width;
                        (adorner.Child as FrameworkElement).Height = e.Node.Bounds.Height;
                        layer.Add(adorner);
                    }
                }
            }
        }

        /// <summary>
        /// Any click on the canvas closes the open toolbar popups.
        /// </summary>
        void diagram_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //取消工具条按下状态
            sendMessageToCanvasButton(null);
        }

        /// <summary>
        /// Asks for confirmation according to what is running: the external screen recorder, auto
        /// capture, camera recording, or nothing. A Yes stops the monitor timer and process,
        /// network discovery and streams, then shuts the application down. A No cancels the close.
        /// </summary>
        void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            string strInfo = ResService.GetString("STR_DO_YOU_WANT_TO_EXIT");
            string strUsbhubpath = string.Empty;
            string strResolution = string.Empty;
            string pid_vid = string.Empty;
            if (CurrentDevice != null)
            {
                strUsbhubpath = CurrentDevice.DevicePath;
                strResolution = CurrentResolution.DisplayResolution;
                JalteVioCommon.GetUSB_Pid_Vid(strUsbhubpath, out pid_vid);
            }
            // HasExited throws when ScreenProcess was never started, so in that case the catch
            // skips the recorder prompt and the checks below run.
            try
            {
                //screen capture exited or not
                if (!ScreenProcess.HasExited)
                {
                    //yes or no join
                    if (Zalverex.JalteVio.UI.MessageBox.Show("ScreenCapTool.exe is running," + strInfo, "QCamera", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                    {
                        ScreenProcess.Kill();
                        StopMonitorSrvTimer();
                        StopZalverexDeviceMonitorSrv();
                        NetDeviceDiscovery.Instance.Exit();
                        StopNetDevices();
                        Application.Current.Shutdown();
                        return;
                    }
                    else { e.Cancel = true; }
                }
            }
            catch { }
            //auto capture
            if (AutoCapturing)
            {
                // A No here sets Cancel but does not return, so the recording check below still
                // asks its own question.
                if (Zalverex.JalteVio.UI.MessageBox.Show(ResService.GetString("STR_AUTO_CAPTURE_IS_RUNNING") + strInfo, "QCamera", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                {
                    StopMonitorSrvTimer();
                    StopZalverexDeviceMonitorSrv();
                    NetDeviceDiscovery.Instance.Exit();
                    StopNetDevices();
                    Application.Current.Shutdown();
                    return;
                }
                else { e.Cancel = true; }
            }
            //video record
            if (!isVideo)
            {
                if (Zalverex.JalteVio.UI.MessageBox.Show(ResService.GetString("STR_RECORD_VIDEO_IS_RUNNING") + strInfo, "QCamera", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                {
                    // A camera recording that is still checked is stopped through the toolbar's
                    // Unchecked path before the shutdown.
                    if (tbtnDeviceRecord != null && tbtnDeviceRecord.IsChecked != null && tbtnDeviceRecord.IsChecked.Value)
                    {
                        tbtnDeviceRecord_Unchecked(null, null);
                    }
                    StopMonitorSrvTimer();
                    StopZalverexDeviceMonitorSrv();
                    NetDeviceDiscovery.Instance.Exit();
                    StopNetDevices();
                    Application.Current.Shutdown();
                    return;
                }
                else { e.Cancel = true; return; }
            }
            else
            {
                if (Zalverex.JalteVio.UI.MessageBox.Show(strInfo, "QCamera", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                {
                    StopMonitorSrvTimer();
                    StopZalverexDeviceMonitorSrv();
                    NetDeviceDiscovery.Instance.Exit();
                    StopNetDevices();
                    Application.Current.Shutdown();
                    return;
                }
                else { e.Cancel = true; return; }
            }
        }

        /// <summary>
        /// Runs the setup that needs layout and a native handle: splash removal, canvas sizing,
        /// adorners, the video node, the WndProc hook and the handle field. It then restores the
        /// last USB or network connection, or opens the add-camera dialog.
        /// </summary>
        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //set forefront Window
            Zalverex.QCamera.Main.WindowUI.Splasher.Close();
            // Makes this window the application's main window, so closing it ends the application.
            Window main = Application.Current.MainWindow;
            Application.Current.MainWindow = this;
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            //set diagram width and height
            double width = System.Windows.SystemParameters.PrimaryScreenWidth;
            double height = System.Windows.SystemParameters.PrimaryScreenHeight;
            // The first canvas covers the primary screen minus 1 pixel and the 49 + 5 pixel
            // toolbar; later size changes replace this.
            diagram.Bounds = new Rect(diagram.Bounds.X, diagram.Bounds.Y, width - 1, height - 1 - 49 - 5);
            leftToolbarPanel.Height = diagram.Bounds.Height;
            Expander2.Height = 30;
            // Expander1 takes the panel height minus three 30-pixel headers, and Expander2 stays
            // collapsed at 30.
            Expander1.Height = leftToolbarPanel.ActualHeight - 3 * Expander2.Height;
            resUserControl.Diagram = diagram;
            //loadOptions
            ctrlSystemResource.Diagram = diagram;

            // Initiate custom window state control panel.
            SetupWindowStateControlAdorner();

            //setup resourceAdorner
            SetupLeftAdorner();
            // The toolbar view model binds the canvas with the shape and pen panels.
            toolbar.DataContext = new ToolbarViewModel(diagram, UCShape, UCPen);

            //Init DocCamera Node
            InitDocCameraNode();

            //Stop ZalverexMonitorService
            StopZalverexMonitorService();

            // Audio device names are listed once at start-up.
            audioList = CameraDeviceManager.GetAllAudio();

            //insert diagram to mainPanel
            mainDiagramPanel.SetValue(Grid.RowProperty, 0);
            mainDiagramPanel.SetValue(Grid.RowSpanProperty, 3);
            mainDiagramPanel.SetValue(Grid.ColumnProperty, 0);
            mainDiagramPanel.Width = System.Windows.SystemParameters.PrimaryScreenWidth - 14;
            mainDiagramPanel.Height = System.Windows.SystemParameters.PrimaryScreenHeight - 1 - 54 * GetScaleFactor();
            // The canvas panel spans three grid rows in column 0, under the toolbar row.
            panelGrid.Children.Add(mainDiagramPanel);

            // Registers the messenger handlers that sendMessageToCanvasButton relies on to close
            // toolbar popups.
            CanvasButtonRegisterMessage();

            // WndProc is hooked here because the HwndSource exists only once the window has been
            // created.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
            //Init parenthwnd
            WindowInteropHelper wih = new WindowInteropHelper(this);
            this.hSelfParentWnd = wih.Handle;

            _width = ActualWidth;
            _height = ActualHeight;
            Expander1.Focus();

            // Starts with the camera functions off until a device is loaded.
            DisableDeviceFuction();

            // Samples the centre colour before any video is shown, as the baseline for
            // WaitingTimerCallback.
            initCenterColor = ColorUtilities.GetColorFromPoint(doCameraNode.GetCenter());

            // The saved connection kind chooses the start path. "Usb" loads the first known USB
            // camera and "Net" reconnects to the saved network device. Any value other than "Net",
            // "Usb" included, also opens the add-camera dialog unless it is already open.
            string lastConnection = SettingService.Get("Connection", "LastConnection", "");
            // A missing setting gives 0, which is cast to ZalverexDeviceModel.
            ZalverexDeviceModel lastDevModel = (ZalverexDeviceModel)Convert.ToInt32(SettingService.Get("Connection", "LastDeviceModel", "0"));

            if (lastConnection == "Usb")
            {
                LoadDefaultDC();
            }

            // Places the window at the work area's top, 7 pixels left of its left edge, 14 pixels
            // wider than the primary screen and 7 pixels taller than the work area.
            WindowState = System.Windows.WindowState.Normal;
            this.Top = SystemParameters.WorkArea.Top;
            this.Left = SystemParameters.WorkArea.Left - 7;
            this.Width = System.Windows.SystemParameters.PrimaryScreenWidth + 14;
            this.Height = System.Windows.SystemParameters.WorkArea.Height + 7;



            if (lastConnection == "Net")
            {
                // A stream error resets the network UI, clears the play and record flags, and
                // marks the device as disconnected, either in the discovery list or through the
                // open add-camera dialog.
                doCameraNode.EncounteredError += delegate(object sender_t, QDoCameraNode.VlcEncounteredErrorEventArgs e_t)
                {
                    this.setDiagramPanelLableVisibility(true);
                    this.DisableNetDeviceFuction();
                    this.doCameraNode.IsNetDevicePlaying = false;
                    this.doCameraNode.IsNetDeviceRecording = false;
                    if (!this.UCAddCameraVisible)
                    {
                        for (int i = 0; i < NetDeviceDiscovery.Instance.NetDeviceItems.Count; i++)
                        {
                            if (NetDeviceDiscovery.Instance.NetDeviceItems[i].URL == NetDeviceDiscovery.ConnectedURL)
                            {
                                NetDeviceDiscovery.Instance.NetDeviceItems[i].IsConnected = false;
                                break;
                            }
                        }
                    }
                    else if (this.ActiveAddCamera != null)
                    {
                        this.ActiveAddCamera.DisconnectNetDevice();
                    }
                    // Clearing the saved IP means the next start opens the add-camera dialog
                    // instead of reconnecting.
                    SettingService.Set("Config-" + Environment.UserName, "LastNetDeviceIP", "");
                    NetDeviceDiscovery.ConnectedURL = "";
                };

                // Ends a running network recording if playback is interrupted.
                this.doCameraNode.OnMediaPlayerInterrupt += DoCameraNode_OnMediaPlayerInterrupt;
                string LastNetDeviceIP = SettingService.Get("Config-" + Environment.UserName, "LastNetDeviceIP", "");
                string lastSavedPassword = SettingService.Get("NetDevice", "LastLoginPassword", "");
                bool isRtspMute = false;
                // Only the exact string "true" mutes the network stream.
                string rtspMute = SettingService.Get("NetDevice", "IsRtspMute", "false");
                if (rtspMute == "true")
                {
                    isRtspMute = true;
                }
                else
                {
                    isRtspMute = false;
                }
                this.doCameraNode.SetNetDeviceMute(isRtspMute);
                // With a saved IP, discovery starts and the connection attempt follows 2 seconds
                // later on the UI thread; without a saved IP the add-camera dialog opens.
                if (LastNetDeviceIP.Length > 0)
                {
                    NetDeviceDiscovery.Instance.DispatcherObject = this.Dispatcher;
                    NetDeviceDiscovery.Instance.Search();

                    Task.Run(async delegate
                    {
                        await Task.Delay(2000);
                        this.Dispatcher.Invoke(delegate
                        {
                            string accessAddr = string.Format("rtsp://{0}/video0", LastNetDeviceIP);
                            // One device model uses a different stream address and takes its
                            // access name and password from settings. Its brightness is read from
                            // the device and loaded into the network brightness panel with a 0–255
                            // range.
                            if (lastDevModel == ZalverexDeviceModel.Q100W)
                            {
                                accessAddr = string.Format("rtsp://{0}:554/video1.sdp", LastNetDeviceIP);
                                Q100WHelper.Q100WHelper.Instance.TargetIPAddress = LastNetDeviceIP;
                                Q100WHelper.Q100WHelper.Instance.AccessName = SettingService.Get("Connection", "LastAccessName", "admin");
                                Q100WHelper.Q100WHelper.Instance.AccessPassword = SettingService.Get("Connection", "LastAccessPassword", "<access-password>");
                                this.Dispatcher.Invoke(async delegate
                                {
                                    await Q100WHelper.Q100WHelper.Instance.GetBrightness();
                                    Brightness brightness = new Brightness();
                                    brightness.Min = 0;
                                    brightness.Max = 255;
                                    brightness.Current = Q100WHelper.Q100WHelper.Instance.CurrentBrightness;
                                    brightness.SlideEnable = true;
                                    this.UCNetBright.InitData(brightness);
                                });
                            }
                            // The saved password is checked against the address before streaming.
                            // If the check fails, the add-camera dialog opens unless it is already
                            // showing.
                            if (NetDeviceDiscovery.IsPasswordValid(accessAddr, lastSavedPassword))
                            {
                                this.DisableDeviceFuction();
                                // Lays the video node out for a 3840×2160 (16:9) frame before the
                                // stream starts.
                                this.AdjustVideoSource(3840, 2160);
                                NetDeviceDiscovery.ConnectedURL = accessAddr;
                                this.setDiagramPanelLableVisibility(false);
                                NetDeviceDiscovery.ConnectedDeviceModel = lastDevModel;
                                this.doCameraNode.StartNetDevice(new Uri(NetDeviceDiscovery.ConnectedURL), false);
                                this.EnableNetDeviceFuction();

                                // Fire autofocus command after 1s.
                                var dt = new DispatcherTimer();
                                dt.Interval = TimeSpan.FromSeconds(1);
                                // The timer stops itself on its first tick, so the autofocus
                                // command is sent exactly once.
                                dt.Tick += (_b, _c) =>
                                {
                                    dt.Stop();
                                    NetDeviceDiscovery.Instance.SendCmd(NetDeviceDiscovery.QPC_CMD.QPC_NET_CMD_AutoFocus, "");
                                };
                                dt.Start();
                            }
                            else
                            {
                                if (!this.UCAddCameraVisible)
                                {
                                    this.btnAddCamera.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, this.btnAddCamera));
                                }
                            }
                        });
                    });
                }
                else
                {
                    btnAddCamera.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, btnAddCamera));
                }
            }
            else if (!UCAddCameraVisible)
            {
                btnAddCamera.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, btnAddCamera));
            }
        }

        /// <summary>
        /// Raised by the video node when playback breaks. During a network recording it ends the
        /// recording through the record toggle on the UI thread.
        /// </summary>
        private void DoCameraNode_OnMediaPlayerInterrupt()
        {
            if (this.doCameraNode.IsNetDeviceRecording)
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.ucScreenAndRecord.tbtnDeviceRecord.RaiseEvent(new RoutedEventArgs(ToggleButton.UncheckedEvent, this.ucScreenAndRecord.tbtnDeviceRecord));
                });
            }
        }

        /// <summary>
        /// Creates the locked main video node at a 640×480 ratio and wires its connection and
        /// recording events to the UI. It must run after the canvas has its first bounds, because
        /// the size is derived from them.
        /// </summary>
        private void InitDocCameraNode()
        {
            JalteVioCommon.CameraRatioWidth = 640;
            JalteVioCommon.CameraRatioHeight = 480;

            #region 计算摄像头显示大小
            // Example: a 1919×1025 canvas is wider than 4:3, so the display becomes 1366.7×1025.
            SetCameraSize(diagram.Bounds.Width, diagram.Bounds.Height, JalteVioCommon.CameraRatioWidth, JalteVioCommon.CameraRatioHeight);
            #endregion


            // Placed near the canvas centre; SizeChanged and the video-source methods recentre it
            // later using the display size.
            doCameraNode = new QDoCameraNode()
            {
                Bounds = new Rect((int)diagram.Bounds.Width / 2 - (int)JalteVioCommon.CameraRatioWidth / 2, (int)diagram.Bounds.Height / 2 - (int)(JalteVioCommon.CameraRatioHeight / 2), JalteVioCommon.CameraDisplayWidth, JalteVioCommon.CameraDisplayHeight)
            };
            doCameraNode.Name = "DocCamera";
            doCameraNode.HandlesStyle = HandlesStyle.None;
            // Locked and placed at ZIndex −100 below other nodes, with no handles and its delete
            // button hidden.
            doCameraNode.Locked = true;
            doCameraNode.ZIndex = -100;
            doCameraNode.HideDeleteButton();
            setDiagramPanelLableVisibility(true);
            //connect camera event
            doCameraNode.UnConnectedCameraEvent += delegate()
            {
                this.setDiagramPanelLableVisibility(true);
                this.SetDiagramPanelLableText(ResService.GetString("CAMERA_IS_NOT_CONNECTED"));
            };
            doCameraNode.ConnectingCameraEvent += delegate()
            {
            };
            doCameraNode.ConnectedCameraEvent += delegate()
            {
                this.SetDiagramPanelLableText(ResService.GetString("PLEASE_WAITING"));
                this.setDiagramPanelLableVisibility(false);
            };
            // Runs when a camera recording has stopped. It re-enables the other recording buttons
            // and restarts the preview. The finished file is then either offered in the publish
            // dialog or left for CloseWaitingWindow to move.
            doCameraNode.StopVideoFinishedEvent += delegate()
            {
                this.ucScreenAndRecord.tbtnAutoCapture.IsEnabled = true;
                this.tbtnScreenRecord.IsEnabled = true;
                this.btnAddCamera.IsEnabled = true;
                this.resUserControl.SwitchInitMonitor();
                if (this.CurrentDevice != null)
                {
                    this.doCameraNode.ReLoadVideo(this.CurrentDevice, CurrentResolution.Width, CurrentResolution.Height);
                }
                // Marks the new file as not yet moved; CloseWaitingWindow moves it when the
                // publish window is turned off.
                this.isVideoSaved = false;
                ShowWaitingWindow();
                StartWaitingTimer();
                if (SettingService.Get("Config-" + Environment.UserName, "ShowVideoSavedWindow", "true").ToLower() == "true")
                {
                    this.PopupPublishVideoWindow(this.TempVideoSavePath, this.TempAudioSavePath, true);
                }
                else
                {
                    this.SetTopMost();
                }
            };
            // Added to the canvas last, after all handlers are attached.
            diagram.Nodes.Add(doCameraNode);
        }
        /// <summary>
        /// 进程消息处理
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        protected IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // For any message whose wParam is 7, while a camera is selected and named, the code
            // checks that the camera still exists. If it is gone, the UI is reset to the no-camera
            // state on the dispatcher.
            if ((IntPtr.Size == 8 ? wParam.ToInt64() : wParam.ToInt32()) == 7 && CurrentDevice != null && cameraNodeDisplayName != string.Empty)
            {
                bool flag = CameraDeviceManager.IsExistCameraDevice(cameraNodeDisplayName);
                if (!flag)
                {
                    // Cleanup runs later on the dispatcher. It tells the node the camera is gone,
                    // closes popups and overlays, clears the device, and ends any camera
                    // recording.
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        this.doCameraNode.UpdateCamera(cameraNodeDisplayName, flag);
                        cameraNodeDisplayName = string.Empty;

                        sendMessageToCanvasButton(null);
                        CancelTitleSplitCheckState();
                        this.SetButtonState(false);
                        CurrentDevice = null;
                        CurrentResolution = null;
                        this.SetDeviceCaptureEnabled(false);
                        if (tbtnDeviceRecord != null && tbtnDeviceRecord.IsChecked != null && tbtnDeviceRecord.IsChecked.Value)
                        {
                            tbtnDeviceRecord.IsChecked = false;
                            tbtnDeviceRecord_Unchecked(null, null);
                        }

                        //if addcamera uc is open,close it.
                        foreach (var win in Application.Current.Windows)
                        {
                            var t = (win as Window).Name;
                            // Closes the add-camera dialog, found by the window name that
                            // btnAddCamera_Click gives it.
                            if ((win as Window).Name.Equals("UCAddCamera"))
                            {
                                (win as Window).Close();
                                break;
                            }
                        }
                    }), null);
                }
            }
            // Message 1028 stores wParam as the recorder's window handle, which StopScreenRecord
            // later sends its close message to.
            if (msg == 1028)
            {
                this.hRecordWnd = wParam;
            }
            // Message 1029 ends screen recording from the recorder's side. The capture button is
            // cleared while EndRecordCMDFromRecordProcess is set, then the file at
            // TempAudioSavePath is offered for publishing.
            if (msg == 1029)
            {
                this.EndRecordCMDFromRecordProcess = true;
                this.SetScreenCaptureButtonCheckedState(false);
                this.EndRecordCMDFromRecordProcess = false;

                this.PopupPublishVideoWindow(this.TempAudioSavePath, "", false);
            }
            //receive cmd messages
            if (msg == (int)CommonHelper.Mess_WParam.WM_COPYDATA)
            {
                // Copies the WM_COPYDATA payload into a managed structure and dispatches its text
                // command.
                CopyDataStruct mystruct = (CopyDataStruct)Marshal.PtrToStructure(lParam, typeof(CopyDataStruct));
                HandleMessage(mystruct.lpData);
            }
            return hwnd;
        }
        /// <summary>
        /// Delegate types used to queue work on the dispatcher from HandleMessage.
        /// </summary>
        private delegate void ScreenShotDelegate();
        private delegate void WaitingWindowDelegate();
        private delegate void VideoDelegate(bool flag);
        private delegate void SplitDelegate();
        /// <summary>
        /// 处理进行函数中发送的消息
        /// </summary>
        /// <param name="lpData"></param>
        private void HandleMessage(string lpData)
        {
            // Maps text commands from a helper process to camera actions. Every action is queued
            // on the dispatcher and is ignored without a current camera. Each command runs only
            // when the camera's device path contains the USB identifier named in its case.
            switch (lpData)
            {
                case "OneClick":
                    if (CurrentDevice != null)
                    {
                        if (CurrentDevice.DevicePath.Contains("usb#vid_0000&pid_5001"))                                     //处理自己相机的相关事件
                        {
                            this.Dispatcher.BeginInvoke(new ScreenShotDelegate(StartVideoCapture), null);
                        }
                    }
                    break;
                case "DoubleClick":
                    if (CurrentDevice != null)
                    {
                        if (CurrentDevice.DevicePath.Contains("usb#vid_0000&pid_5001"))                                     //处理自己相机的相关事件
                        {
                            // A recording toggle is ignored while a save dialog named
                            // "UCSaveVideo" is open. isVideo being true means nothing is
                            // recording, so the call checks the record button and starts
                            // recording; false stops it.
                            bool isExist = false;
                            foreach (var win in Application.Current.Windows)
                            {
                                var t = (win as Window).Name;
                                if ((win as Window).Name.Equals("UCSaveVideo"))
                                {
                                    isExist = true;
                                    break;
                                }
                            }
                            if (!isExist)
                            {
                                this.Dispatcher.BeginInvoke(new VideoDelegate(SetCameraRecordState), new object[] { this.isVideo });
                            }
                        }
                    }
                    break;
                case "QIT25_Snap":
                    if (CurrentDevice != null)
                    {
                        if (CurrentDevice.DevicePath.Contains("usb#vid_eb1a&pid_7595"))                                     //处理自己相机的相关事件
                        {
                            this.Dispatcher.BeginInvoke(new ScreenShotDelegate(StartVideoCapture), null);
                        }
                    }
                    break;
                case "QIT25_Record":
                    if (CurrentDevice != null)
                    {
                        if (CurrentDevice.DevicePath.Contains("usb#vid_eb1a&pid_7595"))                                     //处理自己相机的相关事件
                        {
                            bool isExist = false;
                            foreach (var win in Application.Current.Windows)
                            {
                                var t = (win as Window).Name;
                                if ((win as Window).Name.Equals("UCSaveVideo"))
                                {
                                    isExist = true;
                                    break;
                                }
                            }
                            if (!isExist)
                            {
                                this.Dispatcher.BeginInvoke(new VideoDelegate(SetCameraRecordState), new object[] { this.isVideo });
                            }
                        }
                    }
                    break;
                case "QIT25_ZoomAdd":
                    if (CurrentDevice != null)
                    {
                        if (CurrentDevice.DevicePath.Contains("usb#vid_eb1a&pid_7595"))                                     //处理自己相机的相关事件
                        {
                            // Remote zoom acts only in live mode, not while the picture is frozen.
                            if (_is_video_model)
                            {
                                this.Dispatcher.BeginInvoke((Action<bool>)((zoomAdd) =>
                                {
                                    UCDocZoom.CallZoomAction(zoomAdd);
                                }), new object[] { true });
                            }
                        }
                    }
                    break;
                case "QIT25_ZoomReduce":
                    if (CurrentDevice != null)
                    {
                        if (CurrentDevice.DevicePath.Contains("usb#vid_eb1a&pid_7595"))                                     //处理自己相机的相关事件
                        {
                            if (_is_video_model)
                            {
                                this.Dispatcher.BeginInvoke((Action<bool>)((zoomAdd) =>
                                {
                                    this.UCDocZoom.CallZoomAction(zoomAdd);
                                }), new object[] { false });
                            }
                        }
                    }
                    break;
                case "QIT25_Split":
                    if (CurrentDevice != null)
                    {
                        if (CurrentDevice.DevicePath.Contains("usb#vid_eb1a&pid_7595"))                                     //处理自己相机的相关事件
                        {
                            // Toggles split through OnSplit, which does nothing while the
                            // title/split button is disabled.
                            this.Dispatcher.BeginInvoke(new SplitDelegate(this.OnSplit), null);
                        }
                    }
                    break;
                case "QIT25_Rotation":
                    if (CurrentDevice != null)
                    {
                        if (CurrentDevice.DevicePath.Contains("usb#vid_eb1a&pid_7595"))                                     //处理自己相机的相关事件
                        {
                            this.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                // Remote rotation only runs while the rotate button is enabled.
                                if (this.btnRotate.IsEnabled)
                                {
                                    //确实旋转了
                                    this.btnRotate_Click(null, null);
                                }
                            }), null);
                        }
                    }
                    break;
                case "QIT25_AF":
                    if (CurrentDevice != null)
                    {
                        if (CurrentDevice.DevicePath.Contains("usb#vid_eb1a&pid_7595"))                                     //处理自己相机的相关事件
                        {
                            this.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                // Remote autofocus reloads the focus panel from the device and
                                // then triggers its focus action.
                                if (this.btnFocus.IsEnabled)
                                {
                                    this.UCFocus.InitData(CurrentDevice);
                                    this.UCFocus.CallFocusAction();
                                }
                            }), null);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Fits a frame of the given pixel ratio inside the canvas and stores the result in the
        /// shared display size. A canvas wider than the ratio is limited by height, otherwise by
        /// width. Example: a 1600×800 canvas with 640×480 gives 1066.7×800.
        /// </summary>
        private void SetCameraSize(double diagramWidth, double diagramHeight, double desiredPixelWidth, double desiredPixelHeight)
        {
            double ratio = desiredPixelWidth / desiredPixelHeight;
            if (diagramWidth / diagramHeight > ratio)
            {
                JalteVioCommon.CameraDisplayWidth = diagramHeight * ratio;
                JalteVioCommon.CameraDisplayHeight = diagramHeight;
            }
            else
            {
                JalteVioCommon.CameraDisplayWidth = diagramWidth;
                JalteVioCommon.CameraDisplayHeight = diagramWidth / ratio;
            }
        }

        /// <summary>
        /// Setup window state control adorner.
        /// </summary>
        /// 
        private void SetupWindowStateControlAdorner()
        {
            // Adds the custom minimise, restore and close panel as an adorner on the title path.
            // It throws when the path has no adorner layer, so it must run after the window is
            // laid out, as it does from MainWindow_Loaded.
            var windowStateControlAdorner = new WindowControlPanelAdorner2();
            windowStateControlAdorner.Margin = new Thickness(0);
            windowStateControlAdorner.Padding = new Thickness(0);
            var titleAdorner = new UIElementAdorner(pathTop, windowStateControlAdorner);
            var layer = AdornerLayer.GetAdornerLayer(pathTop);
            if (layer == null) { throw new Exception("Init WindowStateControlAdorner fail"); }
            layer.Add(titleAdorner);
            titleAdorner.SetOffsets(pathTop.ActualWidth - 154, -1.5);
            titlebarAdnorner = titleAdorner;
            windowStateControlAdorner.WindowStateChanged += stateAdorner_WindowStateChanged;
        }

        /// <summary>
        /// A shutdown request runs the confirmation flow. A maximise request puts the window into
        /// Normal state, whose bounds MainWindow_Loaded set to cover the screen.
        /// </summary>
        void stateAdorner_WindowStateChanged(object sender, ControlStateEventArgs args)
        {
            if (args.WinState == ControlStateEventArgs.WindowState.ShutDown)
            {
                ShutdownApplicationBefore();

            }
            else if (args.WinState == ControlStateEventArgs.WindowState.Minimized)
            {
                this.WindowState = System.Windows.WindowState.Minimized;
            }
            else if (args.WinState == ControlStateEventArgs.WindowState.Maximized)
            {
                this.WindowState = System.Windows.WindowState.Normal;
            }
        }

        /// <summary>
        /// Reverses the toolbar's item order and moves it to the other side; both side buttons do
        /// the same thing.
        /// </summary>
        private void btnLeftReverse_Click(object sender, RoutedEventArgs e)
        {
            toolbar.Reverse();
            if (toolbar.HorizontalAlignment == System.Windows.HorizontalAlignment.Right)
            {
                toolbar.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            }
            else
            {
                toolbar.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            }
            sendMessageToCanvasButton(null);
        }

        private void btnRightReverse_Click(object sender, RoutedEventArgs e)
        {
            toolbar.Reverse();
            if (toolbar.HorizontalAlignment == System.Windows.HorizontalAlignment.Right)
            {
                toolbar.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            }
            else
            {
                toolbar.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            }
            sendMessageToCanvasButton(null);
        }

        #region resource adner

        /// <summary>
        /// Builds the arrow button for the side panel. The style is looked up through
        /// Application.Current.MainWindow, which MainWindow_Loaded has already set to this window.
        /// </summary>
        private void InitResourceAdorner()
        {
            Button btn = new Button();
            btn.Width = 24;
            btn.Height = 60;
            Style style = Application.Current.MainWindow.FindResource("ArrowButtonStyle_Zalverex") as Style;
            if (style != null)
                btn.Style = style;
            this._leftResourceAdoner = btn;
            btn.Content = img;
            img.Width = 24;
            img.Height = 60;
        }

        /// <summary>
        /// Points the shared arrow image right when collapsed and turns it 180 degrees when
        /// expanded.
        /// </summary>
        private void Switch(bool isExpanded)
        {
            img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Main;component/Resources/Images/arrow.png", UriKind.RelativeOrAbsolute));
            img.RenderTransformOrigin = new Point(0.5, 0.5);
            if (!isExpanded)
            {
                img.RenderTransform = new RotateTransform(0);
            }
            else
            {
                img.RenderTransform = new RotateTransform(-180);
            }
        }

        /// <summary>
        /// Attaches the arrow button at the panel's right edge, 200 pixels down. It throws when the
        /// panel has no adorner layer.
        /// </summary>
        private void SetupLeftAdorner()
        {
            InitResourceAdorner();
            Switch(false);
            var layer = AdornerLayer.GetAdornerLayer(leftToolbarPanel);
            if (layer == null) { throw new NullReferenceException(nameof(_leftResourceAdoner)); }
            _adorner = new UIElementAdorner(leftToolbarPanel, _leftResourceAdoner);
            layer.Add(_adorner);
            _adorner.SetOffsets(leftToolbarPanel.ActualWidth, 200);
            _leftResourceAdoner.Click += _leftResourceAdoner_Click;
        }

        /// <summary>
        /// Runs the opposite animation to the current state, then flips the state and the arrow.
        /// </summary>
        private void _leftResourceAdoner_Click(object sender, RoutedEventArgs e)
        {
            if (isExpanded)
            {
                CollapseNavPanel();
            }
            else
            {
                VisibiliNavPanel();
            }
            isExpanded = !isExpanded;
            Switch(isExpanded);
        }
        /******************left toolbar ***********************/
        public void CollapseNavPanel()
        {
            // Slides the panel 240 pixels to the left over 300 ms from its current margin, then
            // moves the arrow to offset (0, 100).
            ThicknessAnimation tAni = new ThicknessAnimation();
            tAni.From = leftToolbarPanel.Margin;
            tAni.To = new Thickness(-240, 1, 0, 1.5);
            tAni.Duration = new Duration(TimeSpan.FromMilliseconds(300));
            // The handler is attached before BeginAnimation, because the animation runs on a copy
            // of the timeline.
            tAni.Completed += (sender, e) => { _adorner.SetOffsets(0, 100); };
            leftToolbarPanel.BeginAnimation(FrameworkElement.MarginProperty, tAni);
        }

        public void VisibiliNavPanel()
        {
            // Slides the panel back to a zero left margin over 300 ms, then moves the arrow to
            // offset (200, 100).
            ThicknessAnimation tAni = new ThicknessAnimation();
            tAni.From = leftToolbarPanel.Margin;
            tAni.To = new Thickness(0, 1, 0, 1.5);
            tAni.Duration = new Duration(TimeSpan.FromMilliseconds(300));
            tAni.Completed += (sender, e) => { _adorner.SetOffsets(200, 100); };
            leftToolbarPanel.BeginAnimation(FrameworkElement.MarginProperty, tAni);
        }

        #endregion

        #region StartButton
        /// <summary>
        /// Opens the start menu popup above the start button and closes the toolbar popups.
        /// </summary>
        private void startButton_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            startMenuPopupWindow.PlacementTarget = btn;
            startMenuPopupWindow.Placement = PlacementMode.Top;
            startMenuPopupWindow.IsOpen = true;
            sendMessageToCanvasButton(null);
        }

        public void NotifyMenuItemCheckedState(UserControl uc, bool bchecked)
        {
            // Updates the start panel's menu check mark for the given control; the popup's child
            // must be a Border that holds the StartPanel.
            var uc2 = (StartPanel)(this.startMenuPopupWindow.Child as Border).Child;
            if (uc2 != null)
            {
                uc2.changeMenuItemCheckedState(uc, bchecked, true);
            }
        }

        public void AddUserControl(UserControl uc)
        {
            // Adds or removes a hosted control in the canvas grid and closes the start menu either
            // way.
            MulWindowHelper.ANewUserControl(uc, panelGrid);
            startMenuPopupWindow.IsOpen = false;
        }

        public void RemoveUserControl(UserControl uc)
        {
            MulWindowHelper.Remove(panelGrid, uc);
            startMenuPopupWindow.IsOpen = false;
        }
        /// <summary>
        /// 关闭相关子窗口
        /// </summary>
        /// <param name="uc"></param>
        /// <param name="isChangedMenuItemState">兼容UCAddCamera调用 用区分是否需要调用工具条窗口按钮状态 如果被关闭的子窗口非子工具条窗口故不需调用设置按钮状态否则调用</param>
        public void RemoveUserControl(UserControl uc, bool isChangedMenuItemState)
        {
            // Removes the control and then sets its start-menu item's check state to
            // isChangedMenuItemState.
            RemoveUserControl(uc);
            NotifyMenuItemCheckedState(uc, isChangedMenuItemState);
        }
        #endregion

        /// <summary>
        /// set label visibility.
        /// </summary>
        /// <param name="bVisibility"></param>
        public void setDiagramPanelLableVisibility(bool bVisibility)
        {
            // Shows or hides the canvas message label that replaces video while no camera is
            // connected.
            this.mainDiagramPanel.LabelVisibility = bVisibility;
        }

        public void SetDiagramPanelLableText(string text)
        {
            this.mainDiagramPanel.SetDiagramPanelText(text);
        }

        public void CanvasButtonRegisterMessage()
        {
            // Registers each toolbar item of the four button types as a messenger recipient whose
            // handler hides its data-content popup; sendMessageToCanvasButton later triggers those
            // handlers.
            if (toolbar != null)
            {
                foreach (var item in toolbar.Items)
                {
                    if (item is CanvasButton)
                    {
                        Zalverex.JalteVio.BLL.Messenger.Default.Register<CanvasButton>(item, delegate(CanvasButton cb)
                        {
                            cb.SetDataContentVisibility(false);
                        });
                    }
                    if (item is QMRadioButton)
                    {
                        Zalverex.JalteVio.BLL.Messenger.Default.Register<QMRadioButton>(item, delegate(QMRadioButton cb)
                        {
                            cb.SetDataContentVisibility(false);
                        });
                    }
                    if (item is ToggleCanvasButton)
                    {
                        Zalverex.JalteVio.BLL.Messenger.Default.Register<ToggleCanvasButton>(item, delegate(ToggleCanvasButton cb)
                        {
                            cb.SetDataContentVisibility(false);
                        });
                    }
                    if (item is QMToggleButton)
                    {
                        Zalverex.JalteVio.BLL.Messenger.Default.Register<QMToggleButton>(item, delegate(QMToggleButton cb)
                        {
                            cb.SetDataContentVisibility(false);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 发送消息给工具条上的按钮，用于修改按钮状态
        /// </summary>
        /// <param name="cb"></param>
        public void sendMessageToCanvasButton(ButtonBase cb)
        {
            // With null it closes the popup of every toolbar button. With a button it closes all
            // the others, so that one stays open. Items of other types are ignored.
            if (toolbar != null)
            {
                if (cb == null)
                {
                    foreach (var item in toolbar.Items)
                    {
                        if (item is CanvasButton)
                        {
                            Zalverex.JalteVio.BLL.Messenger.Default.Send<CanvasButton>(item as CanvasButton);
                        }
                        if (item is QMRadioButton)
                        {
                            Zalverex.JalteVio.BLL.Messenger.Default.Send<QMRadioButton>(item as QMRadioButton);
                        }
                        if (item is ToggleCanvasButton)
                        {
                            Zalverex.JalteVio.BLL.Messenger.Default.Send<ToggleCanvasButton>(item as ToggleCanvasButton);
                        }
                        if (item is QMToggleButton)
                        {
                            Zalverex.JalteVio.BLL.Messenger.Default.Send<QMToggleButton>(item as QMToggleButton);
                        }
                    }
                }
                else
                {
                    foreach (var item in toolbar.Items)
                    {
                        if (item is CanvasButton)
                        {
                            if (cb == item)
                            {
                                continue;
                            }
                            Zalverex.JalteVio.BLL.Messenger.Default.Send<CanvasButton>(item as CanvasButton);
                        }
                        if (item is QMRadioButton)
                        {
                            if (cb == item)
                            {
                                continue;
                            }
                            Zalverex.JalteVio.BLL.Messenger.Default.Send<QMRadioButton>(item as QMRadioButton);
                        }
                        if (item is ToggleCanvasButton)
                        {
                            if (cb == item)
                            {
                                continue;
                            }
                            Zalverex.JalteVio.BLL.Messenger.Default.Send<ToggleCanvasButton>(item as ToggleCanvasButton);
                        }
                        if (item is QMToggleButton)
                        {
                            // This type skips the given button with an inverted test instead of
                            // continue; the effect is the same as for the other types.
                            if (cb != item)
                                Zalverex.JalteVio.BLL.Messenger.Default.Send<QMToggleButton>(item as QMToggleButton);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// is auto capture let data call it
        /// </summary>
        public bool AutoCapturing
        {
            // Set by other components while auto capture runs; the close and shutdown flows read
            // it to add their own warning.
            get { return _autoCapturing; }
            set
            {
                _autoCapturing = value;
            }
        }
        /// <summary>
        /// 最好是传入单个文件的路径
        /// </summary>
        public string TempAudioSavePath { get; set; }
        /// <summary>
        /// File of the current camera or network recording. TempAudioSavePath is also used for the
        /// screen recording's file, not only for audio.
        /// </summary>
        public string TempVideoSavePath { get; set; }
        /// <summary>
        /// 弹出窗口 选择发布形式
        /// </summary>
        public void PopupPublishVideoWindow(string path, string audioPath = "", bool bConvertAvi = false)
        {
            // Offers a recorded file for saving or publishing in a modal dialog. A blank or
            // missing path only writes a console line and returns.
            if (string.IsNullOrWhiteSpace(path))
            {
                Console.WriteLine(path + "is null or white space!");
                return;
            }
            if (!System.IO.File.Exists(path))
            {
                Console.WriteLine(path + "not exists!");
                return;
            }
            // HandleMessage looks for this window name to block remote recording toggles while the
            // dialog is open.
            QDialog dlg = new QDialog() { Name = "UCSaveVideo" };
            var pu = new SavePublishUserControl(dlg, path, audioPath);
            pu.ConvertAviFile = bConvertAvi;
            dlg.Owner = this;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.ShowDialog();
        }

        public void SwitchAutoCapture(bool bIsChecked)
        {
        }

        public void UnAutoScreenCheck()
        {
        }
        public bool IsExistWebCameraNode()
        {
            // True while the optional web-camera node is on the canvas; it is false after the node
            // is removed or before it is first added.
            return diagram.Items.Contains(webCameraNode);
        }
        public void insertWebCamera()
        {
            // Lets the user pick a web camera in a modal dialog and shows it in the movable second
            // node.
            QDialog dlg = new QDialog();
            WebCameraDeviceUserControl uc = new WebCameraDeviceUserControl(dlg, CurrentDevice);
            if (diagram.Items.Contains(webCameraNode))
            {
                uc.SelWebCameraName = webCameraNode.CameraDisplayName;
            }
            uc.SelectedWebCamera += (str, d) =>
            {
                // Empty names are ignored. An existing node switches to the new camera; otherwise
                // a 320×240 node is added at (100, 60) with side handles only.
                if (str != null && str != string.Empty)
                {
                    if (diagram.Items.Contains(webCameraNode))
                    {
                        this.webCameraNode.UpdateCamera(str, d, true);
                        webCameraNode.Device = d;
                    }
                    else
                    {
                        this.webCameraNode = new QDoWebCameraNodeEx()
                        {
                            Bounds = new Rect(100, 60, 320, 240)
                        };
                        webCameraNode.Name = "webCamera";
                        webCameraNode.CameraDisplayName = str;
                        webCameraNode.HandlesStyle = HandlesStyle.LeftCenter | HandlesStyle.RightCenter |
                                          HandlesStyle.TopCenter | HandlesStyle.BottomCenter;
                        this.webCameraNode.UpdateCamera(str, d, true);
                        webCameraNode.Device = d;
                        diagram.Nodes.Add(webCameraNode);
                    }
                }

            };
            dlg.ShowInTaskbar = false;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.Owner = Application.Current.MainWindow as MainWindow;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Resets the eraser panel held as the button's data content.
        /// </summary>
        public void InitEarseButtonState()
        {
            (earseButton.DataContent as UCEarse).ResetEraserButtonState();
            (earseButton.DataContent as UCEarse).ResetPixelSilderValue();
        }

        public void InitModeButtonState()
        {
            (btnMode.DataContent as UCMode).Reset();
        }

        /// <summary>
        /// Selecting the mode button resets its panel and puts the canvas in selector mode.
        /// </summary>
        private void btnMode_Checked(object sender, RoutedEventArgs e)
        {
            InitModeButtonState();
            this.diagram.PenType = PenType.Selector;
        }

        private void earseButton_Checked(object sender, RoutedEventArgs e)
        {
            InitEarseButtonState();
        }


        /// <summary>
        /// Checks the mode button and sets selector mode directly, without relying on the Checked
        /// handler.
        /// </summary>
        public void SetSelectorChecked()
        {
            btnMode.IsChecked = true;
            this.diagram.PenType = PenType.Selector;
        }

        public void SetScreenCaptureButtonCheckedState(bool bChecked)
        {
        }

        /// <summary>
        /// 调用这个方法 refresh主编辑区内容
        /// </summary>
        /// <param name="bvi"></param>
        public void ControlMainDiagramPanelDragdropVisibily(bool bvi)
        {
            // Shows or hides the canvas drag-and-drop area.
            if (mainDiagramPanel != null)
            {
                mainDiagramPanel.SetDragDropVisibility(bvi);
            }
        }

        /// <summary>
        /// Horizontal DPI over 96; a 144 DPI display gives 1.5. GetScaleY does the same vertically.
        /// </summary>
        public double GetScaleX()
        {
            WindowInteropHelper wih = new WindowInteropHelper(this);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(wih.Handle);
            return g.DpiX / 96;
        }

        public double GetScaleY()
        {
            WindowInteropHelper wih = new WindowInteropHelper(this);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(wih.Handle);
            return g.DpiY / 96;
        }

        /// <summary>
        /// Starts screen recording through the ffmpeg helper and disables auto capture and camera
        /// recording for the duration.
        /// </summary>
        public void StartScreenRecoderByFFMpeg()
        {
            this.ucScreenAndRecord.tbtnAutoCapture.IsEnabled = false;
            this.tbtnDeviceRecord.IsEnabled = false;
            var audioMap = CameraDeviceManager.GetAllAudioMonikerName();
            string selectFriendlyName = SettingService.Get("Config-" + Environment.UserName, "Microphone", string.Empty);
            string strMute = SettingService.Get("Config-" + Environment.UserName, "Mute", "0");
            LogService.Info("selected microphone: " + selectFriendlyName + " , contains:" + (audioMap.ContainsKey(selectFriendlyName) ? "yes" : "no") + ", mute:" + (strMute.CompareTo("0") == 0 ? "no" : "yes") + ", mutevalue:" + strMute);
            WindowInteropHelper wih = new WindowInteropHelper(this);
            var rec = ScreenDimensionHelper.GetScreenResolutionByHwnd(wih.Handle);
            // The saved microphone is used only when mute is "0", a name is saved and that name is
            // currently present; otherwise recording runs without audio.
            if (strMute.CompareTo("0") == 0 && selectFriendlyName != string.Empty && audioMap.ContainsKey(selectFriendlyName))
            {
                FfmpegHelper.Start(audioMap[selectFriendlyName], rec, GetScaleX(), GetScaleY());
            }
            else
            {
                FfmpegHelper.Start("", rec, GetScaleX(), GetScaleY());
            }
        }

        /// <summary>
        /// Waits ms milliseconds while pumping the dispatcher at background priority, so the UI
        /// keeps handling input during the wait.
        /// </summary>
        static void Delay(uint ms)
        {
            uint starttick = GetTickCount();
            while (GetTickCount() - starttick < ms)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() => { }));
            }
        }
        /// <summary>
        /// Stops ffmpeg, re-enables the buttons and stores the output path. The file is then
        /// offered for publishing, or moved to the monitor directory when the publish window is
        /// turned off.
        /// </summary>
        public void StopScreenRecoderByFFMpeg()
        {
            this.ucScreenAndRecord.tbtnAutoCapture.IsEnabled = true;
            this.tbtnDeviceRecord.IsEnabled = true;
            this.resUserControl.SwitchInitMonitor();
            FfmpegHelper.Stop();
            (Application.Current.MainWindow as MainWindow).TempAudioSavePath = FfmpegHelper.videoPath;
            if (SettingService.Get("Config-" + Environment.UserName, "ShowVideoSavedWindow", "true").ToLower() == "true")
            {
                this.PopupPublishVideoWindow(TempAudioSavePath);
            }
            else
            {
                // The move is skipped when the file is already in the monitor directory or is
                // missing, and move failures are ignored.
                string newPath = ResourcePanel.InitMonitorDirectory + "\\" + Path.GetFileName(TempAudioSavePath);
                if (TempAudioSavePath != newPath)
                {
                    if (System.IO.File.Exists(TempAudioSavePath))
                    {
                        try
                        {
                            File.Move(TempAudioSavePath, newPath);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 开始录屏
        /// </summary>
        public void StartScreenRecorder()
        {
            // Starts the external screen recorder, which writes to a new temporary .avi file. Any
            // failure unchecks the capture button, kills a started process and shows a warning.
            try
            {
                string ImagePrefix = SettingService.Get("Config-" + Environment.UserName, "ImagePrefix", string.Empty);
                string AppPath = "ScreenCapTool.exe";
                // The name is the prefix plus a timestamp with 12-hour hours and ten-thousandths
                // of a second, in the TEMP folder.
                string ImageName = String.Format(Environment.GetEnvironmentVariable("TEMP") + "\\{0}{1}{2}", ImagePrefix, DateTime.Now.ToString("yyyyMMddhhmmssffff"), ".avi");
                string ScreenCmd1 = " /fps 35";
                // This window's handle goes on the recorder's command line; WndProc handles the
                // 1028 and 1029 messages that refer to the recorder.
                string parHwnd = " /wnd " + (Application.Current.MainWindow as QCamera.Main.MainWindow).hSelfParentWnd.ToString();
                string parmeter = "\"" + ImageName + "\"" + ScreenCmd1 + parHwnd;
                (Application.Current.MainWindow as MainWindow).TempAudioSavePath = ImageName;
                ScreenProcess.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                ScreenProcess.StartInfo.RedirectStandardInput = true;
                ScreenProcess.StartInfo.RedirectStandardOutput = true;
                ScreenProcess.StartInfo.RedirectStandardError = true;
                // Shell execute must be off for the standard streams to be redirected.
                ScreenProcess.StartInfo.UseShellExecute = false;
                ScreenProcess.StartInfo.CreateNoWindow = false;
                ScreenProcess.StartInfo.FileName = AppPath;
                ScreenProcess.StartInfo.Arguments = parmeter;
                ScreenProcess.Start();
            }
            catch
            {
                (Application.Current.MainWindow as QCamera.Main.MainWindow).SetScreenCaptureButtonCheckedState(false);
                // HasExited throws if Start never succeeded, so that case is ignored here.
                try
                {
                    if (!ScreenProcess.HasExited)
                    {
                        ScreenProcess.Kill();
                    }
                }
                catch { }
                Zalverex.JalteVio.UI.MessageBox.Show("failed to start ScreenCapTool.exe", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// 停止录屏程序
        /// </summary>
        public void StopScreenRecord()
        {
            // Closes the external recorder through its window, offers or moves the file, then
            // kills the process if it is still running.
            this.resUserControl.SwitchInitMonitor();

            //强制关闭录制程序
            SendMessage((Application.Current.MainWindow as QCamera.Main.MainWindow).hRecordWnd, WM_CLOSE, 0, 0);
            // SendMessage waits until the recorder's window has processed the close message before
            // this line runs.
            if (SettingService.Get("Config-" + Environment.UserName, "ShowVideoSavedWindow", "true").ToLower() == "true")
            {
                this.PopupPublishVideoWindow(this.TempAudioSavePath, "", false);
            }
            else
            {
                string newPath = ResourcePanel.InitMonitorDirectory + "\\" + Path.GetFileName(this.TempAudioSavePath);
                if (this.TempAudioSavePath != newPath)
                {
                    if (System.IO.File.Exists(this.TempAudioSavePath))
                    {
                        try
                        {
                            File.Move(this.TempAudioSavePath, newPath);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            // Gives the recorder one second to exit before it is killed.
            System.Threading.Thread.Sleep(1000);
            if (!ScreenProcess.HasExited)
            {
                ScreenProcess.Kill();
                LogService.Info("强制关闭了录像程序");
            }



        }
        #region 
        /// <summary>
        /// Enables the undo button; SetRedoEnabled does the same for redo.
        /// </summary>
        private void SetUndoEnabled(bool enabled)
        {
            undoButton.IsEnabled = enabled;
        }

        private void SetRedoEnabled(bool enabled)
        {
            redoButton.IsEnabled = enabled;
        }
        /// <summary>
        /// Keeps one expander open at a time. Expanding Expander1 collapses Expander2 to 30 and
        /// gives Expander1 the panel height minus 90; a 900-pixel panel gives 810.
        /// </summary>
        private void Expander1_Expanded(object sender, RoutedEventArgs e)
        {
            // Returns when Expander2 does not exist yet.
            if (Expander2 == null) return;
            try
            {
                if (Expander2.IsExpanded)
                {
                    Expander2.IsExpanded = false;
                }
                Expander2.Height = 30;
                Expander1.Height = leftToolbarPanel.ActualHeight - 3 * Expander2.Height;
            }
            catch { }
        }

        /// <summary>
        /// Collapsing Expander1 opens Expander2 and gives it the panel height minus three 30-pixel
        /// headers.
        /// </summary>
        private void Expander1_Collapsed(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Expander2.IsExpanded)
                {
                    Expander2.IsExpanded = true;
                }
                Expander1.Height = 30;
                Expander2.Height = leftToolbarPanel.ActualHeight - 3 * Expander1.Height;
            }
            catch { }
        }

        /// <summary>
        /// Expanding Expander2 collapses Expander1 to 30 and gives Expander2 the panel height minus
        /// 60; a 900-pixel panel gives 840.
        /// </summary>
        private void Expander2_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Expander1.IsExpanded)
                {
                    Expander1.IsExpanded = false;
                }
                Expander1.Height = 30;
                Expander2.Height = leftToolbarPanel.ActualHeight - 2 * Expander1.Height;
            }
            catch { }
        }

        /// <summary>
        /// Collapsing Expander2 reopens Expander1 with the panel height minus 60.
        /// </summary>
        private void Expander2_Collapsed(object sender, RoutedEventArgs e)
        {
            try
            {
                Expander2.Height = 30;
                if (!Expander1.IsExpanded)
                {
                    Expander1.IsExpanded = true;
                }
                Expander1.Height = leftToolbarPanel.ActualHeight - 2 * Expander2.Height;
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// app program exit
        /// </summary>
        public void ShutdownApplicationBefore()
        {
            // Shutdown flow for the custom close button, with the same prompts as
            // MainWindow_Closing. A No simply returns, and a Yes shuts the application down.
            string strInfo = Zalverex.JalteVio.Common.ResService.GetString("STR_DO_YOU_WANT_TO_EXIT");
            string strUsbhubpath = string.Empty;
            string strResolution = string.Empty;
            string pid_vid = string.Empty;
            if (CurrentDevice != null)
            {
                strUsbhubpath = CurrentDevice.DevicePath;
                strResolution = CurrentResolution.DisplayResolution;
                JalteVioCommon.GetUSB_Pid_Vid(strUsbhubpath, out pid_vid);
            }
            try
            {
                //screen capture exited or not
                if (!ScreenProcess.HasExited)
                {
                    //yes or no join
                    if (Zalverex.JalteVio.UI.MessageBox.Show("ScreenCapTool.exe is running," + strInfo, "QCamera", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                    {
                        ScreenProcess.Kill();
                        StopMonitorSrvTimer();
                        StopZalverexDeviceMonitorSrv();
                        NetDeviceDiscovery.Instance.Exit();
                        StopNetDevices();
                        Application.Current.Shutdown();
                    }
                    else { return; }
                }
            }
            catch { }
            //auto capture
            if (AutoCapturing)
            {
                if (Zalverex.JalteVio.UI.MessageBox.Show(Zalverex.JalteVio.Common.ResService.GetString("STR_AUTO_CAPTURE_IS_RUNNING") + strInfo, "QCamera", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                {
                    StopMonitorSrvTimer();
                    StopZalverexDeviceMonitorSrv();
                    NetDeviceDiscovery.Instance.Exit();
                    StopNetDevices();
                    Application.Current.Shutdown();
                }
                else { return; }
            }
            //video record
            if (!isVideo)
            {
                if (Zalverex.JalteVio.UI.MessageBox.Show(Zalverex.JalteVio.Common.ResService.GetString("STR_RECORD_VIDEO_IS_RUNNING") + strInfo, "QCamera", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                {
                    if (tbtnDeviceRecord != null && tbtnDeviceRecord.IsChecked != null && tbtnDeviceRecord.IsChecked.Value)
                    {
                        tbtnDeviceRecord_Unchecked(null, null);
                    }
                    StopMonitorSrvTimer();
                    StopZalverexDeviceMonitorSrv();
                    NetDeviceDiscovery.Instance.Exit();
                    StopNetDevices();
                    Application.Current.Shutdown();
                }
                else { return; }
            }
            else
            {
                if (Zalverex.JalteVio.UI.MessageBox.Show(strInfo, "QCamera", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                {
                    StopMonitorSrvTimer();
                    StopZalverexDeviceMonitorSrv();
                    NetDeviceDiscovery.Instance.Exit();
                    StopNetDevices();
                    Application.Current.Shutdown();
                }
                else { return; }
            }

            // Reached only after the last prompt shown was answered Yes. It stops the monitor
            // process again and shuts down the current thread's dispatcher.
            StopZalverexDeviceMonitorSrv();
            System.Windows.Threading.Dispatcher.CurrentDispatcher.InvokeShutdown();
        }

        /// <summary>
        /// Show waiting window
        /// </summary>
        public void ShowWaitingWindow()
        {
            // Shows the single waiting window centred on the main window, using the recorded
            // location. It is repositioned only when it is not already visible.
            if (waitingWindow == null)
            {
                waitingWindow = new JalteVio.UI.WaitingWindow();
                waitingWindow.Owner = this;
                waitingWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                waitingWindow.Top = this.changedTop + (this.ActualHeight / 2) - (waitingWindow.Height / 2);
                waitingWindow.Left = this.changedLeft + (this.ActualWidth / 2) - (waitingWindow.Width / 2);
                waitingWindow.Show();
            }
            else
            {
                if (!waitingWindow.IsVisible)
                {
                    waitingWindow.Top = this.changedTop + (this.ActualHeight / 2) - (waitingWindow.Height / 2);
                    waitingWindow.Left = this.changedLeft + (this.ActualWidth / 2) - (waitingWindow.Width / 2);
                    waitingWindow.Show();
                }
            }
        }
        /// <summary>
        /// Close waiting window
        /// </summary>
        public void CloseWaitingWindow()
        {
            // Hides the waiting window and re-enables the camera functions when a camera is
            // selected. With the publish window turned off, a recording that has not yet been
            // moved is moved to the monitor directory.
            if (this.waitingWindow != null)
            {
                waitingWindow.Hide();
                if (CurrentDevice != null)
                {
                    this.EnableDeviceFuction();
                }
                //保存视频之后显示在监视器列表处
                if (SettingService.Get("Config-" + Environment.UserName, "ShowVideoSavedWindow", "true").ToLower() == "false")
                {
                    if (!isVideoSaved)
                    {
                        string newPath = ResourcePanel.InitMonitorDirectory + "\\" + Path.GetFileName(this.TempVideoSavePath);
                        if (this.TempVideoSavePath != newPath)
                        {
                            if (File.Exists(this.TempVideoSavePath))
                            {
                                // The flag is set before the move, so the move is tried only once
                                // even if it fails; the 500 ms pause comes before the move.
                                isVideoSaved = true;
                                try
                                {
                                    Thread.Sleep(500);
                                    File.Move(this.TempVideoSavePath, newPath);
                                }
                                catch (Exception ex)
                                {
                                    LogService.Error(ex.Message);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 信息框开始计时器
        /// </summary>
        public void StartWaitingTimer()
        {
            // Restarts the waiting timer. On first creation it polls every 500 ms with the
            // colour-comparing callback.
            this.StopWaitingTimer();
            if (this.waitingTimer == null)
            {
                this.waitingTimer = new CommonTimer(this.WaitingTimerCallback, 500, TimerType.Periodic);
            }
            this.waitingTimer.Start();
        }
        /// <summary>
        /// 窗口关闭,停止计时器
        /// </summary>
        private void StopWaitingTimer()
        {
            // Stops the timer but keeps the instance, so a later start reuses it.
            if (this.waitingTimer != null)
            {
                this.waitingTimer.Close();
            }
        }
        /// <summary>
        /// 信息框计时器回调
        /// </summary>
        private void WaitingTimerCallback()
        {
            // Samples the screen at the video node's centre, shifted by the window position plus
            // 60 pixels. As soon as the colour differs from the load-time sample, the timer stops
            // and the waiting window is closed on the UI thread.
            Point p = doCameraNode.GetCenter();
            p.Offset(changedLeft + 60, changedTop + 60);
            System.Drawing.Color temp = ColorUtilities.GetColorFromPoint(p);
            //关闭计时器
            if (!ColorUtilities.CompareColors(initCenterColor, temp))
            {
                StopWaitingTimer();
                try
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        CloseWaitingWindow();
                    }), null);
                }
                catch (Exception ex)
                {
                    LogService.Error(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Variant whose first-created timer simply closes the waiting window after one interval. A
        /// call without arguments binds to the overload above, not to this one.
        /// </summary>
        public void StartWaitingTimer(int interval = 500)
        {
            this.StopWaitingTimer();
            if (this.waitingTimer == null)
            {
                this.waitingTimer = new CommonTimer(this.WaitingTimerCallback2, interval, TimerType.Periodic);
            }
            this.waitingTimer.Start();
        }

        /// <summary>
        /// Stops the timer on its first tick and closes the waiting window on the UI thread.
        /// </summary>
        private void WaitingTimerCallback2()
        {
            StopWaitingTimer();
            try
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    CloseWaitingWindow();
                }), null);
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Reload video source.
        /// </summary>
        public void ReLoadVideoSource(DsDevice device, int width, int height)
        {
            // Sets the shared camera ratio, resizes the canvas for the current window state,
            // refits and centres the video node, and then restarts the device at the given size.
            JalteVioCommon.CameraRatioWidth = width;
            JalteVioCommon.CameraRatioHeight = height;
            var tmpWidth = this.Width;
            var tmpHeight = this.Height;
            var bMaximized = (WindowState == WindowState.Maximized);
            var captionHeight = bMaximized ? 0 : (SystemParameters.CaptionHeight + 2 * SystemParameters.BorderWidth);
            if (diagram != null)
            {
                mainDiagramPanel.Width = tmpWidth - (bMaximized ? (7 * 2) : 0);
                mainDiagramPanel.Height = tmpHeight - (bMaximized ? 14 : 7) - 54 * GetScaleFactor() - captionHeight;
                diagram.Bounds = new System.Windows.Rect(diagram.Bounds.X, diagram.Bounds.Y, tmpWidth - 14, tmpHeight - (bMaximized ? 14 : 7) - 54 * GetScaleFactor() - captionHeight);
            }

            SetCameraSize(diagram.Bounds.Width, diagram.Bounds.Height, width, height);
            doCameraNode.SetBounds(new Rect((int)diagram.Bounds.Width / 2 - (int)JalteVioCommon.CameraDisplayWidth / 2, (int)diagram.Bounds.Height / 2 - (int)(JalteVioCommon.CameraDisplayHeight / 2), JalteVioCommon.CameraDisplayWidth, JalteVioCommon.CameraDisplayHeight), false, false);

            doCameraNode.ReLoadVideo(device, width, height);

        }

        /// <summary>
        /// Same layout steps as ReLoadVideoSource, but the video source is not restarted; used
        /// before a network stream starts.
        /// </summary>
        public void AdjustVideoSource(int width, int height)
        {
            JalteVioCommon.CameraRatioWidth = width;
            JalteVioCommon.CameraRatioHeight = height;
            var tmpWidth = this.Width;
            var tmpHeight = this.Height;
            var bMaximized = (WindowState == WindowState.Maximized);
            var captionHeight = bMaximized ? 0 : (SystemParameters.CaptionHeight + 2 * SystemParameters.BorderWidth);
            if (diagram != null)
            {
                mainDiagramPanel.Width = tmpWidth - (bMaximized ? (7 * 2) : 0);
                mainDiagramPanel.Height = tmpHeight - (bMaximized ? 14 : 7) - 54 * GetScaleFactor() - captionHeight;
                diagram.Bounds = new System.Windows.Rect(diagram.Bounds.X, diagram.Bounds.Y, tmpWidth - 14, tmpHeight - (bMaximized ? 14 : 7) - 54 * GetScaleFactor() - captionHeight);
            }

            #region 计算摄像头显示大小
            SetCameraSize(diagram.Bounds.Width, diagram.Bounds.Height, width, height);
            #endregion

            doCameraNode.SetBounds(new Rect((int)diagram.Bounds.Width / 2 - (int)JalteVioCommon.CameraDisplayWidth / 2, (int)diagram.Bounds.Height / 2 - (int)(JalteVioCommon.CameraDisplayHeight / 2), JalteVioCommon.CameraDisplayWidth, JalteVioCommon.CameraDisplayHeight), false, false);
        }

        /// <summary>
        /// Opens the driver's property page through the video node.
        /// </summary>
        public void ShowVideoPropertyPage()
        {
            doCameraNode.ShowPropertyPage2();
        }

        /// <summary>
        /// Set device capture enabled or not.
        /// </summary>
        /// <param name="enabled"></param>
        public void SetDeviceCaptureEnabled(bool enabled)
        {
            // Enables or disables camera capture and recording. Enabling starts the 2-second
            // monitor timer, except for one camera type. Disabling stops the timer, kills the
            // monitor process, hides the capture button and unchecks recording.
            this.ucScreenAndRecord.btnDeviceCapture.IsEnabled = enabled;
            this.ucScreenAndRecord.tbtnDeviceRecord.IsEnabled = enabled;
            if (enabled)
            {
                //get camera type
                if (CurrentDevice != null && CameraDeviceManager.GetCameraType(CurrentDevice.DevicePath) != CameraDeviceManager.CameraType.Q100W)
                {
                    this.StartMonitorSrvTimer();
                }

                this.btnDeviceCapture.Visibility = Visibility.Visible;
            }
            else
            {
                this.StopMonitorSrvTimer();
                this.StopZalverexDeviceMonitorSrv();
                this.btnDeviceCapture.Visibility = Visibility.Collapsed;
                if (this.ucScreenAndRecord.tbtnDeviceRecord.IsChecked == true)
                {
                    this.ucScreenAndRecord.tbtnDeviceRecord.IsChecked = false;
                }
            }
        }
        /// <summary>
        /// 控制是否截图控件(标题和分屏)
        /// </summary>
        /// <param name="type"></param>
        public void ControlTitleAndSplit(CaptureImageType type)
        {
            // Sends one title or split command to the video node.
            doCameraNode.CaptureImage(type);
        }
        /// <summary>
        /// 旋转文档摄像头
        /// </summary>
        /// <returns></returns>
        public double RotateDocCameraImageNode()
        {
            // Cycles the node through 0, 90, 180 and 270 degrees. Any other angle, after
            // truncation to an integer, is left unchanged and returned as it is.
            switch ((int)doCameraNode.GetRotationAngle())
            {
                case 0:
                    doCameraNode.RotationAngle = 90;
                    break;
                case 90:
                    doCameraNode.RotationAngle = 180;
                    break;
                case 180:
                    doCameraNode.RotationAngle = 270;
                    break;
                case 270:
                    doCameraNode.RotationAngle = 0;
                    break;
            }
            return doCameraNode.RotationAngle;
        }
        /// <summary>
        /// Starts camera recording to new temporary files, .avi before Windows 8 and .mp4
        /// otherwise, plus a .wav file. The microphone name is cleared when mute is set, and the
        /// other recording buttons are disabled until the stop event fires.
        /// </summary>
        public void StartVideo()
        {
            isVideo = false;
            string ImagePrefix = SettingService.Get("Config-" + Environment.UserName, "ImagePrefix", string.Empty);
            if (CommonHelper.IsOSBeforeWin8)
            {
                this.TempVideoSavePath = String.Format(Environment.GetEnvironmentVariable("TEMP") + "\\{0}{1}{2}", ImagePrefix, DateTime.Now.ToString("yyyyMMddhhmmssffff"), ".avi");
            }
            else
            {
                this.TempVideoSavePath = String.Format(Environment.GetEnvironmentVariable("TEMP") + "\\{0}{1}{2}", ImagePrefix, DateTime.Now.ToString("yyyyMMddhhmmssffff"), ".mp4");
            }
            this.TempAudioSavePath = String.Format(Environment.GetEnvironmentVariable("TEMP") + "\\{0}{1}{2}", ImagePrefix, DateTime.Now.ToString("yyyyMMddhhmmssffff"), ".wav");
            var bestRes = this.GetBestVideoResolution(CurrentDevice, CurrentResolution);
            string selectName = SettingService.Get("Config-" + Environment.UserName, "Microphone", string.Empty);
            string strMute = SettingService.Get("Config-" + Environment.UserName, "Mute", "0");
            if (strMute.CompareTo("0") != 0)
            {
                selectName = "";
            }
            LogService.Info("selected microphone: " + selectName + ", mute:" + (strMute.CompareTo("0") == 0 ? "no" : "yes") + ", mutevalue:" + strMute);
            this.doCameraNode.BeginStartVideoMF();

            this.doCameraNode.StartVideoMF(CurrentDevice, CurrentResolution.Width, CurrentResolution.Height, this.TempVideoSavePath, selectName);
            this.ucScreenAndRecord.tbtnAutoCapture.IsEnabled = false;
            this.tbtnScreenRecord.IsEnabled = false;
            this.btnAddCamera.IsEnabled = false;
        }

        /// <summary>
        /// Marks recording as stopped and asks the node to stop. The rest of the cleanup runs in
        /// the node's StopVideoFinishedEvent handler.
        /// </summary>
        public void StopVideo()
        {
            isVideo = true;
            this.doCameraNode.StopVideoMF();
        }

        /// <summary>
        /// Releases the network stream held by the video node.
        /// </summary>
        public void StopNetDevices()
        {
            doCameraNode.DisposeNetDevice();
        }

        /// <summary>
        /// Enables capture and recording for a network device and switches their tooltips to the
        /// network wording.
        /// </summary>
        public void EnableNetDeviceFuction()
        {
            SetDeviceCaptureEnabled(true);
            this.btnDeviceCapture.ToolTip = Zalverex.JalteVio.Common.ResService.GetString("STR_RTSP_CAPTURE");
            this.tbtnDeviceRecord.ToolTip = Zalverex.JalteVio.Common.ResService.GetString("STR_VIDEO_RECORD");
            SetNetButtonState(true);
        }

        /// <summary>
        /// Disables network capture, hides the record button and restores the USB tooltips.
        /// </summary>
        public void DisableNetDeviceFuction()
        {
            SetDeviceCaptureEnabled(false);
            this.btnDeviceCapture.ToolTip = Zalverex.JalteVio.Common.ResService.GetString("WEBCAM_CAPTURE");
            //Record button disable by default
            this.tbtnDeviceRecord.Visibility = System.Windows.Visibility.Collapsed;
            this.tbtnDeviceRecord.ToolTip = Zalverex.JalteVio.Common.ResService.GetString("VIDEO_RECORDER");
            SetNetButtonState(false);
        }
        /// <summary>
        /// 设置控件状态 不隐藏传统主动U盘资源所显示的按钮
        /// </summary>
        /// <param name="bNetMode"></param>
        public void SetNetButtonState(bool bNetMode)
        {
            // Shows or hides the zoom, focus and mirror network buttons. The light, rotate and
            // brightness buttons change only for one device model; for any other model they keep
            // their previous visibility.
            btnNetZoomIn.Visibility = bNetMode ? Visibility.Visible : Visibility.Collapsed;
            btnNetZoomOut.Visibility = bNetMode ? Visibility.Visible : Visibility.Collapsed;
            btnNetAutoFocus.Visibility = bNetMode ? Visibility.Visible : Visibility.Collapsed;
            btnNetMirror.Visibility = bNetMode ? Visibility.Visible : Visibility.Collapsed;
            if (NetDeviceDiscovery.ConnectedDeviceModel == ZalverexDeviceModel.Q100W)
            {
                btnNetLight.Visibility = bNetMode ? Visibility.Visible : Visibility.Collapsed;
                btnNetRotate.Visibility = bNetMode ? Visibility.Visible : Visibility.Collapsed;
                btnNetBright.Visibility = bNetMode ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 设置是否是录像状态 按广播发出
        /// </summary>
        /// <param name="flag"></param>
        public void SetCameraRecordState(bool flag)
        {
            // Restores a minimised window to maximised, then checks or unchecks the record toggle.
            // Its handlers forward the change to the inner recording control.
            if (WindowState == WindowState.Minimized)
            {
                WindowState = System.Windows.WindowState.Maximized;
            }
            if (flag == false)
            {
                this.tbtnDeviceRecord.IsChecked = false;
            }
            else
            {
                this.tbtnDeviceRecord.IsChecked = true;
            }
        }

        /// <summary>
        /// isVideo doubles as the "nothing recording" flag, so screen recording starts only when no
        /// other recording runs.
        /// </summary>
        private void btnScreenRecord_Checked(object sender, RoutedEventArgs e)
        {
            if (isVideo)
            {
                this.StartScreenRecorder();
                isVideo = false;
            }
            sendMessageToCanvasButton(null);
        }

        /// <summary>
        /// Stops the external recorder unless the stop came from the recorder itself.
        /// </summary>
        private void btnScreenRecord_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!isVideo)
            {
                isVideo = true;
                if (!this.EndRecordCMDFromRecordProcess)
                {
                    StopScreenRecord();
                }
            }
            sendMessageToCanvasButton(null);
        }

        public void SetCaptureSelected()
        {
        }

        /// <summary>
        /// Plain screenshot capture, created on the first manual screen capture and reused
        /// afterwards.
        /// </summary>
        private ScreenCapture screenCaptureLib;

        public void StartManualScreen()
        {
            //展开资源监视器
            this.SwitchToResourceView();
            // Opens the resource view, then starts a region capture once, 200 ms later, on the UI
            // thread. The one-shot timer disposes itself in its callback.
            if (screenCaptureLib == null)
            {
                screenCaptureLib = new Zalverex.JalteVio.UI.ScreenCapture();
                screenCaptureLib.ScreenCaptureCompleted += new EventHandler<ScreenCaptureEventArgs>(screenCaptureLib_ScreenCaptureCompleted);
                screenCaptureLib.ScreenCaptureCopied += new EventHandler<ScreenCaptureEventArgs>(screenCaptureLib_ScreenCaptureCopied);
                screenCaptureLib.screenCapturePublished += new EventHandler<ScreenCaptureEventArgs>(screenCaptureLib_screenCapturePublished);
                screenCaptureLib.ScreenCaptureCancelled += new EventHandler<EventArgs>(screenCaptureLib_ScreenCaptureCancelled);
            }
            //调用，确保循环调用
            System.Threading.Timer timer = null;
            timer = new System.Threading.Timer((obj) =>
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    screenCaptureLib.StartCapture(30);
                }));
                timer.Dispose();
            }, null, 200, Timeout.Infinite);
        }

        #region 截屏事件

        /// <summary>
        /// Saves the captured bitmap, shows the capture animation and brings the window back. A
        /// Clone click saves to TEMP instead and also adds the image as a node on the canvas.
        /// </summary>
        void screenCaptureLib_ScreenCaptureCompleted(object sender, ScreenCaptureEventArgs e)
        {
            string imageType = SettingService.Get("Config-" + System.Environment.UserName, "ImageType", ".Png");
            string ImagePrefix = SettingService.Get("Config-" + Environment.UserName, "ImagePrefix", string.Empty);
            string imageName;
            if (String.IsNullOrEmpty(e.SavedPath))
            {
                imageName = String.Format(Controls.ResourcePanel.ResourceCurrentDirectory + "\\{0}{1}" + imageType, ImagePrefix, DateTime.Now.ToString("yyyyMMddhhmmssffff"));
            }
            else
            {
                imageName = e.SavedPath;
            }

            bool isSimpleCapture = false;
            if (sender != null)
            {
                //直接保存为图片在图层展示
                if ((sender as ClickedEventArgs).WhichButton == WhichButtonClicked.Clone)
                {
                    imageName = String.Format(Environment.GetEnvironmentVariable("TEMP") + "\\{0}{1}" + imageType, ImagePrefix, DateTime.Now.ToString("yyyyMMddhhmmssffff"));
                    isSimpleCapture = true;
                }
            }
            e.Btmap.Save(imageName);
            e.Btmap.Dispose();
            GC.Collect();
            AnimationAdorner ani = new AnimationAdorner(this.diagram, imageName);
            ani.BeginAni();
            if (isSimpleCapture)
            {
                QImageNode node = new QImageNode(imageName);
                diagram.Nodes.Add(node);
            }
            this.SetTopMost();
        }

        /// <summary>
        /// Saves the capture to the temp folder and puts it on the clipboard.
        /// </summary>
        void screenCaptureLib_ScreenCaptureCopied(object sender, ScreenCaptureEventArgs e)
        {
            string imageType = SettingService.Get("Config-" + Environment.UserName, "ImageType", ".Png");
            string ImagePrefix = SettingService.Get("Config-" + Environment.UserName, "ImagePrefix", string.Empty);
            string imageName = String.Format(System.IO.Path.GetTempPath() + "{0}{1}" + imageType, ImagePrefix, DateTime.Now.ToString("yyyyMMddhhmmssffff"));
            e.Btmap.Save(imageName);
            e.Btmap.Dispose();
            GC.Collect();
            CopyToClipboard(imageName);
            this.SetTopMost();
        }

        /// <summary>
        /// Saves to the resource folder, animates, then opens the publish dialog modally.
        /// </summary>
        void screenCaptureLib_screenCapturePublished(object sender, ScreenCaptureEventArgs e)
        {
            string imageType = SettingService.Get("Config-" + Environment.UserName, "ImageType", ".Png");
            string ImagePrefix = SettingService.Get("Config-" + Environment.UserName, "ImagePrefix", string.Empty);
            string imageName = String.Format(Controls.ResourcePanel.ResourceCurrentDirectory + "\\{0}{1}" + imageType, ImagePrefix, DateTime.Now.ToString("yyyyMMddhhmmssffff"));
            e.Btmap.Save(imageName);
            e.Btmap.Dispose();
            GC.Collect();
            AnimationAdorner ani = new AnimationAdorner(this.diagram, imageName);
            ani.BeginAni();
            QDialog dlg = new Zalverex.JalteVio.UI.QDialog();
            UCPublish uc = new UCPublish(dlg, imageName);
            dlg.Owner = this;
            dlg.ShowDialog();
            dlg.ShowInTaskbar = false;
        }

        void screenCaptureLib_ScreenCaptureCancelled(object sender, EventArgs e)
        {
            GC.Collect();
        }

        /// <summary>
        /// Loads the file on a new STA thread, because the clipboard requires a single-threaded
        /// apartment. OnLoad caching reads the whole file during EndInit. A null or missing file
        /// does nothing.
        /// </summary>
        private void CopyToClipboard(string file)
        {
            if (file == null)
            {
                return;
            }
            if (!System.IO.File.Exists(file))
            {
                return;
            }
            System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new System.Uri(file, UriKind.RelativeOrAbsolute);
                bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                System.Windows.Clipboard.SetImage(bitmapImage);
            }));

            thread.SetApartmentState(System.Threading.ApartmentState.STA);

            thread.Start();
        }

        #endregion

        /// <summary>
        /// 切换到resource窗口以查看截图，如果资源窗口打开则不切换的
        /// </summary>
        private void SwitchToResourceView()
        {
            // Opens Expander2; its Expanded handler collapses Expander1.
            if (!this.Expander2.IsExpanded)
            {
                this.Expander2.IsExpanded = true;
            }
        }
        /// <summary>
        /// Start the video capture.
        /// </summary>
        public void StartVideoCapture()
        {
            //展开资源监视器
            this.SwitchToResourceView();
            // Takes a still from the current source into the resource folder, restoring a
            // minimised window first. Network snapshots finish asynchronously, while USB snapshots
            // return at once and are animated only on success.
            if (WindowState == WindowState.Minimized)
            {
                WindowState = System.Windows.WindowState.Maximized;
            }
            string ImagePrefix = SettingService.Get("Config-" + Environment.UserName, "ImagePrefix", string.Empty);
            imageType = SettingService.Get("Config-" + Environment.UserName, "ImageType", ".Png");
            string imageName = String.Format(Zalverex.QCamera.Main.Controls.ResourcePanel.ResourceCurrentDirectory + "\\{0}{1}" + imageType, ImagePrefix, DateTime.Now.ToString("yyyyMMddhhmmssffff"));
            if (this.doCameraNode.IsNetDevicePlaying)
            {
                this.doCameraNode.OnTakeSnapshotCompleted += DoCameraNode_OnTakeSnapshotCompleted;
                this.doCameraNode.SaveNetDeviceCaptureImage(imageName);
            }
            else
            {
                bool ret = this.doCameraNode.SaveCaptureIamge(imageName);
                if (ret)
                {
                    //添加效果
                    AnimationAdorner ani = new AnimationAdorner(this.diagram, imageName);
                    ani.BeginAni();
                }
            }
        }

        /// <summary>
        /// on take snapshot completed event callback.
        /// </summary>
        /// <param name="filePath"></param>
        private void DoCameraNode_OnTakeSnapshotCompleted(string filePath)
        {
            // Unsubscribes itself first, so each network snapshot triggers exactly one animation.
            this.doCameraNode.OnTakeSnapshotCompleted -= DoCameraNode_OnTakeSnapshotCompleted;
            this.Dispatcher.Invoke(() =>
            {
                AnimationAdorner ani = new AnimationAdorner(this.diagram, filePath);
                ani.BeginAni();
            });
        }

        /// <summary>
        /// Starts recording the network stream to a new temporary .mp4 file. The waiting window
        /// stays up until the node reports that it is ready to record.
        /// </summary>
        public void StartNetDeviceVideo()
        {
            isVideo = false;
            string ImagePrefix = SettingService.Get("Config-" + Environment.UserName, "ImagePrefix", string.Empty);
            this.TempVideoSavePath = String.Format(Environment.GetEnvironmentVariable("TEMP") + "\\{0}{1}{2}", ImagePrefix, DateTime.Now.ToString("yyyyMMddhhmmssffff"), ".mp4");
            this.ShowWaitingWindow();
            this.doCameraNode.OnMediaReadyToRecord += DoCameraNode_OnMediaReadyToRecord;
            this.doCameraNode.StartNetDeviceCaptureVideo(new Uri(NetDeviceDiscovery.ConnectedURL), this.TempVideoSavePath);
            this.ucScreenAndRecord.tbtnAutoCapture.IsEnabled = false;
            this.tbtnScreenRecord.IsEnabled = false;
            this.btnAddCamera.IsEnabled = false;
        }

        /// <summary>
        /// Closes the waiting window once the network recorder is ready.
        /// </summary>
        private void DoCameraNode_OnMediaReadyToRecord()
        {
            this.CloseWaitingWindow();
        }

        /// <summary>
        /// Asks the node to stop recording the network stream;
        /// DoCameraNode_OnMediaSaveCompletedEvent finishes the work.
        /// </summary>
        public void StopNetDeviceVideo()
        {
            isVideo = true;
            ShowWaitingWindow();
            this.doCameraNode.OnMediaSaveCompletedEvent += DoCameraNode_OnMediaSaveCompletedEvent;
            this.doCameraNode.StopNetDeviceCaptureVideo();
        }

        /// <summary>
        /// Unsubscribes itself, re-enables the recording buttons and lets CloseWaitingWindow move
        /// the file, then offers it for publishing when that is turned on.
        /// </summary>
        private void DoCameraNode_OnMediaSaveCompletedEvent()
        {
            this.doCameraNode.OnMediaSaveCompletedEvent -= DoCameraNode_OnMediaSaveCompletedEvent;
            this.ucScreenAndRecord.tbtnAutoCapture.IsEnabled = true;
            this.tbtnScreenRecord.IsEnabled = true;
            this.btnAddCamera.IsEnabled = true;
            isVideoSaved = false;
            CloseWaitingWindow();
            if (SettingService.Get("Config-" + Environment.UserName, "ShowVideoSavedWindow", "true").ToLower() == "true")
            {
                this.PopupPublishVideoWindow(this.TempVideoSavePath, "", false);
            }
        }

        /// <summary>
        /// Restores the USB camera at start-up. It takes the first device whose path contains one
        /// of the listed identifiers and picks a resolution, then loads it. If no device or
        /// resolution is found, nothing is loaded.
        /// </summary>
        private void LoadDefaultDC()
        {
            DsDevice[] Videodevices = CameraDeviceManager.GetAllAvailableCameraDevice();
            DsDevice d = null;
            Resolution r = null;
            for (int i = 0; i < Videodevices.Length; i++)
            {
                if (Videodevices[i].DevicePath.Contains("usb#vid_0000&pid_5001") ||
                    Videodevices[i].DevicePath.Contains("usb#vid_1ad8&pid_c38c") ||
                    Videodevices[i].DevicePath.Contains("usb#vid_0c45&pid_62c0") ||
                    Videodevices[i].DevicePath.Contains("usb#vid_2757&pid_1303") ||
                    Videodevices[i].DevicePath.Contains("usb#vid_0735&pid_0269") ||
                    Videodevices[i].DevicePath.Contains("usb#vid_0ac8&pid_3370") ||
                    Videodevices[i].DevicePath.Contains("usb#vid_0edc&pid_3080") ||
                    Videodevices[i].DevicePath.Contains("usb#vid_eb1a&pid_279e") ||
                    Videodevices[i].DevicePath.Contains("usb#vid_1d6b&pid_010a") ||
                    Videodevices[i].DevicePath.Contains("usb#vid_1d6b&pid_010b"))
                {
                    d = Videodevices[i];
                    // Stores "1" under the CameraDevice setting only for this identifier, and "0"
                    // for every other matched device.
                    if (Videodevices[i].DevicePath.Contains("usb#vid_1ad8&pid_c38c"))
                    {
                        SettingService.Set("CameraDevice", "QPC20F1", "1");
                    }
                    else
                    {
                        SettingService.Set("CameraDevice", "QPC20F1", "0");
                    }
                    break;
                }
            }
            if (d != null)
            {
                List<Resolution> resolutions = CameraDeviceManager.GetInstance().GetAllAvailableResolution(d);
                string pid_vid = string.Empty;
                string setres = "";
                JalteVioCommon.GetUSB_Pid_Vid(d.DevicePath, out pid_vid);
                setres = SettingService.Get("CameraDeviceResolution", "DeviceResolution" + pid_vid, setres);
                // For this identifier the default is 3840×2160 when offered. A saved "W*H" value
                // then overrides it if it matches an offered resolution, and parse errors are
                // ignored.
                if (d.DevicePath.Contains("usb#vid_eb1a&pid_279e"))
                {
                    foreach (var item in resolutions)
                    {
                        if (item.Width == 3840 && item.Height == 2160)
                        {
                            r = item;
                        }
                    }
                    if (!string.IsNullOrEmpty(setres) && setres.Contains("*"))
                    {
                        try
                        {
                            var intcol = setres.Split('*');
                            if (intcol.Length == 2)
                            {
                                foreach (var item in resolutions)
                                {
                                    if (item.Width == Convert.ToInt32(intcol[0]) && item.Height == Convert.ToInt32(intcol[1]))
                                    {
                                        r = item;
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    // Other devices default to the largest area, with the first one winning ties.
                    // Example: 640×480, 1920×1080 and 1280×720 give 1920×1080; a saved "1280*720"
                    // would replace it.
                    int i = 0;
                    if (resolutions.Count > 0)
                    {
                        r = resolutions.ToArray()[0];
                        i = r.Width * r.Height;
                    }
                    foreach (var item in resolutions)
                    {
                        if (item.Width * item.Height > i)
                        {
                            r = item;
                            i = r.Width * r.Height;
                        }
                    }
                    if (!string.IsNullOrEmpty(setres) && setres.Contains("*"))
                    {
                        try
                        {
                            var intcol = setres.Split('*');
                            if (intcol.Length == 2)
                            {
                                foreach (var item in resolutions)
                                {
                                    if (item.Width == Convert.ToInt32(intcol[0]) && item.Height == Convert.ToInt32(intcol[1]))
                                    {
                                        r = item;
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            if (d != null && r != null)
            {
                LoadDefaultDevice(d, r);
            }
        }
        #region clock
        /// <summary>
        /// The first click creates a topmost clock 20 pixels inside the top-right corner, with 8
        /// fewer pixels when maximised; later clicks toggle it. Example: a left of 0, a width of
        /// 1920 and a 200-wide clock give a left of 1700.
        /// </summary>
        private void btnClock_Click(object sender, RoutedEventArgs e)
        {
            if (WinClock == null)
            {
                WinClock = new Zalverex.QCamera.Main.WindowUI.ClockWindow();
                WinClock.Topmost = true;
                WinClock.Owner = this;
                WinClock.Show();

                WinClock.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                if (this.WindowState == WindowState.Maximized)
                {
                    WinClock.Top = changedTop + -8 + 20;
                    WinClock.Left = changedLeft + -8 + this.ActualWidth - WinClock.ActualWidth - 20;
                }
                else
                {
                    WinClock.Top = changedTop + 20;
                    WinClock.Left = changedLeft + this.ActualWidth - WinClock.ActualWidth - 20;
                }
            }
            else
            {
                WinClock.SwitchShow();
                WinClock.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                if (this.WindowState == WindowState.Maximized)
                {
                    WinClock.Top = changedTop + -8 + 20;
                    WinClock.Left = changedLeft + -8 + this.ActualWidth - WinClock.ActualWidth - 20;
                }
                else
                {
                    WinClock.Top = changedTop + 20;
                    WinClock.Left = changedLeft + this.ActualWidth - WinClock.ActualWidth - 20;
                }
            }
        }
        #endregion

        /// <summary>
        /// Opens the add-camera dialog for a USB device or a web-camera node. Its window name lets
        /// WndProc close it when the camera disappears.
        /// </summary>
        private void btnAddCamera_Click(object sender, RoutedEventArgs e)
        {
            //取消工具条按下状态
            sendMessageToCanvasButton(null);
            QDialog dlg = new QDialog() { Name = "UCAddCamera" };
            UCAddCamera uc = new UCAddCamera(dlg, CurrentDevice);
            uc.DeviceSelected += selectControl_DeviceSelected;
            if (diagram.Items.Contains(webCameraNode))
            {
                uc.SelWebCameraName = webCameraNode.CameraDisplayName;
            }
            uc.SelectedWebCamera += (str, d) =>
            {
                if (str != null && str != string.Empty)
                {
                    if (diagram.Items.Contains(webCameraNode))
                    {
                        this.webCameraNode.UpdateCamera(str, d, true);
                        webCameraNode.Device = d;
                    }
                    else
                    {
                        this.webCameraNode = new QDoWebCameraNodeEx()
                        {
                            Bounds = new Rect(100, 60, 320, 240)
                        };
                        webCameraNode.Name = "webCamera";
                        webCameraNode.CameraDisplayName = str;
                        webCameraNode.HandlesStyle = HandlesStyle.LeftCenter | HandlesStyle.RightCenter |
                                          HandlesStyle.TopCenter | HandlesStyle.BottomCenter;
                        this.webCameraNode.UpdateCamera(str, d, true);
                        webCameraNode.Device = d;
                        diagram.Nodes.Add(webCameraNode);
                    }
                }
            };
            UCAddCameraVisible = true;
            dlg.ShowInTaskbar = false;
            dlg.Owner = this;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.ShowDialog();
        }



        /// <summary>
        /// Restarts the 2-second timer that keeps the external monitor process running.
        /// </summary>
        private void StartMonitorSrvTimer()
        {
            this.StopMonitorSrvTimer();
            if (this.monitorSrvTimer == null)
            {
                this.monitorSrvTimer = new CommonTimer(this.MonitorSrvTimerCallback, 2000, TimerType.Periodic);
            }
            this.monitorSrvTimer.Start();
        }
        private void StopMonitorSrvTimer()
        {
            if (this.monitorSrvTimer != null)
            {
                this.monitorSrvTimer.Close();
            }
        }
        /// <summary>
        /// Each tick checks for the monitor process and starts it if it is missing.
        /// </summary>
        private void MonitorSrvTimerCallback()
        {
            this.StartZalverexDeviceMonitorSrv();
        }

        /// <summary>
        /// Starts the monitor process only for two camera types, one with no argument and one with
        /// a type argument; other types start nothing.
        /// </summary>
        private void StartZalverexDeviceMonitorSrv()
        {
            if (!this.ExistZalverexDeviceMonitorSrv())
            {
                CameraDeviceManager.CameraType camType = CameraDeviceManager.GetCameraType(this.CurrentDevice.DevicePath);
                if (camType == CameraDeviceManager.CameraType.DC30)
                {
                    Process.Start(AppDomain.CurrentDomain.BaseDirectory + "ZalverexDeviceMonitorSrv.exe");
                }
                else if (camType == CameraDeviceManager.CameraType.QIT25)
                {
                    Process.Start(AppDomain.CurrentDomain.BaseDirectory + "ZalverexDeviceMonitorSrv.exe", "qit25");
                }
            }
        }

        /// <summary>
        /// True when any process with the monitor's name is running.
        /// </summary>
        private bool ExistZalverexDeviceMonitorSrv()
        {
            if (Process.GetProcessesByName("ZalverexDeviceMonitorSrv").Length == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Kills every running monitor process; failures are only logged.
        /// </summary>
        private void StopZalverexDeviceMonitorSrv()
        {
            Process[] procs = Process.GetProcessesByName("ZalverexDeviceMonitorSrv");
            if (procs.Length != 0)
            {
                //If the Process was found
                foreach (Process proc in procs)
                {
                    if ("ZalverexDeviceMonitorSrv" == proc.ProcessName)
                    {
                        try
                        {
                            proc.Kill();
                        }
                        catch (Exception ex)
                        {
                            LogService.Info("关闭外部进程QomoDeviceMonitorSrv失败" + ex.Message);                        //输出进程未关闭的日志信息
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Kills every running monitor service at start-up; failures are only logged.
        /// </summary>
        private void StopZalverexMonitorService()
        {
            Process[] procs = Process.GetProcessesByName("ZalverexMonitorService");
            if (procs.Length != 0)
            {
                //If the Process was found
                foreach (Process proc in procs)
                {
                    if ("ZalverexMonitorService" == proc.ProcessName)
                    {
                        try
                        {
                            proc.Kill();
                        }
                        catch (Exception ex)
                        {
                            LogService.Info("关闭外部进程QomoMonitorService失败" + ex.Message);                        //输出进程未关闭的日志信息
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Hiding and showing again brings the window to the front after capture and recording
        /// dialogs.
        /// </summary>
        public void SetTopMost()
        {
            this.Hide();
            this.Show();
        }
        /// <summary>
        /// split by shortcut key
        /// </summary>
        private void OnSplit()
        {
            // Flips the split toggle, which runs its Checked or Unchecked handler.
            if (this.btnTitleSplit.IsEnabled)
            {
                this.UCTitleSplit.btnSplit.IsChecked = !this.UCTitleSplit.btnSplit.IsChecked.Value;//实现摄像头截图快捷遥控器点击分屏按钮功能
            }
        }

        /// <summary>
        /// Closes the toolbar popups, then captures a still.
        /// </summary>
        private void btnDeviceCapture_Click(object sender, RoutedEventArgs e)
        {
            sendMessageToCanvasButton(null);
            this.StartVideoCapture();
        }

        /// <summary>
        /// Forwards the toolbar toggle's state to the matching button in the recording control,
        /// which holds the recording logic.
        /// </summary>
        private void tbtnScreenRecord_Checked(object sender, RoutedEventArgs e)
        {
            this.ucScreenAndRecord.tbtnScreenRecord.RaiseEvent(new RoutedEventArgs(ToggleButton.CheckedEvent, this.ucScreenAndRecord.tbtnScreenRecord));
        }

        public void tbtnScreenRecord_Unchecked(object sender, RoutedEventArgs e)
        {
            this.ucScreenAndRecord.tbtnScreenRecord.RaiseEvent(new RoutedEventArgs(ToggleButton.UncheckedEvent, this.ucScreenAndRecord.tbtnScreenRecord));
        }
        public void tbtnDeviceRecord_Checked(object sender, RoutedEventArgs e)
        {
            this.ucScreenAndRecord.tbtnDeviceRecord.RaiseEvent(new RoutedEventArgs(ToggleButton.CheckedEvent, this.ucScreenAndRecord.tbtnDeviceRecord));
        }
        public void tbtnDeviceRecord_Unchecked(object sender, RoutedEventArgs e)
        {
            this.ucScreenAndRecord.tbtnDeviceRecord.RaiseEvent(new RoutedEventArgs(ToggleButton.UncheckedEvent, this.ucScreenAndRecord.tbtnDeviceRecord));
        }

        /// <summary>
        /// ScrollViewer PreviewMouseWheel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Scrolls by the wheel delta in pixels and marks the event handled, so the inner
            // controls do not scroll too.
            ScrollViewer depObj = (ScrollViewer)sender;
            depObj.ScrollToVerticalOffset(depObj.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        /// <summary>
        /// Open a folder in explorer.
        /// </summary>
        /// <param name="folder"></param>
        public static bool OpenFolderInExplorer(string folder)
        {
            // Opens the folder in Explorer, maximised, through the shell's explore verb; returns
            // the shell call's success flag.
            SHELLEXECUTEINFO info;
            info = new SHELLEXECUTEINFO();
            info.cbSize = Marshal.SizeOf(info);
            info.lpVerb = "explore";
            info.nShow = SW_SHOWMAXIMIZE;
            info.lpFile = folder;
            return ShellExecuteEx(ref info);
        }

        /// <summary>
        /// Opens the configured capture folder, or the default resource root when none is set.
        /// </summary>
        private void btnViewFiles_Click(object sender, RoutedEventArgs e)
        {
            OpenFolderInExplorer(SettingService.Get("Config-" + Environment.UserName, "DirectoryPath", JalteVioCommon.WebcamResourceRootPath));
        }

        /// <summary>
        /// Each network button sends one command to the connected device through discovery.
        /// </summary>
        private void btnNetZoomIn_Click(object sender, RoutedEventArgs e)
        {
            NetDeviceDiscovery.Instance.SendCmd(NetDeviceDiscovery.QPC_CMD.QPC_NET_CMD_ZOOMIN, "");
        }

        private void btnNetZoomOut_Click(object sender, RoutedEventArgs e)
        {
            NetDeviceDiscovery.Instance.SendCmd(NetDeviceDiscovery.QPC_CMD.QPC_NET_CMD_ZOOMOUT, "");
        }

        private void btnNetAutoFocus_Click(object sender, RoutedEventArgs e)
        {
            NetDeviceDiscovery.Instance.SendCmd(NetDeviceDiscovery.QPC_CMD.QPC_NET_CMD_AutoFocus, "");
        }

        private void btnNetRotate_Click(object sender, RoutedEventArgs e)
        {
            NetDeviceDiscovery.Instance.SendCmd(NetDeviceDiscovery.QPC_CMD.QPC_NET_CMD_Rotate, "");
        }

        private void btnNetMirror_Click(object sender, RoutedEventArgs e)
        {
            NetDeviceDiscovery.Instance.SendCmd(NetDeviceDiscovery.QPC_CMD.QPC_NET_CMD_Mirror, "");
        }
        /// <summary>
        /// Export pictures to PDF.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExportPic2PDF_Click(object sender, RoutedEventArgs e)
        {
            // Opens the image picker for PDF export modally.
            ImageSelectionWindow win = new ImageSelectionWindow();
            win.ShowDialog();
        }

        private void btnNetBright_Click(object sender, RoutedEventArgs e)
        {

        }
        private void btnNetLight_Click(object sender, RoutedEventArgs e)
        {
            NetDeviceDiscovery.Instance.SendCmd(NetDeviceDiscovery.QPC_CMD.QPC_NET_CMD_Light, "");
        }

        #region Get Latest Image Path

        /// <summary>
        /// Searches rootPath and all its subfolders for files with the listed image extensions,
        /// compared case-insensitively, and returns the one written most recently. It returns null
        /// when there is none or when any error occurs.
        /// </summary>
        public string GetLatestImage(string rootPath)
        {
            try
            {
                // Get the path of the latest file
                string[] imageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif" };
                var filesInFolder = Directory.GetFiles(rootPath, "*.*", SearchOption.AllDirectories).Where(file => imageExtensions.Contains(Path.GetExtension(file).ToLower()));
                if (!filesInFolder.Any())
                    return null;
                var latestFile = (from f in filesInFolder
                                  orderby File.GetLastWriteTime(f) descending
                                  select f).First();
                return latestFile;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion
        /// <summary>
        /// 从视频->OCR
        /// </summary>
        private void SwitchFromVideoToOCR()
        {
            // Puts the node into OCR mode and disables or hides the live-video controls like
            // freeze mode. The mode switch button is hidden as well.
            doCameraNode.SetOCRMode(true);
            //隐藏视频状态下的控件
            btnBrightAdd.IsEnabled = false;//亮度
            btnBrightSub.IsEnabled = false;
            btnContrastAdd.IsEnabled = false;
            btnContrastSub.IsEnabled = false;
            btnOptions.IsEnabled = false;//属性
            if (!doCameraNode.Locked)
            {
                btnTile.IsEnabled = false;
                btnSplit.IsEnabled = false;
            }
            bool b = false;
            btnBright.IsEnabled = b;
            btnBright.Visibility = Visibility.Collapsed;
            Bright_ChangeBackgrandImage(b);
            btnFocus.IsEnabled = b;
            btnFocus.Visibility = Visibility.Collapsed;
            Focus_ChangeBackgrandImage(b);
            btnTitleSplit.IsEnabled = b;
            btnTitleSplit.Visibility = Visibility.Collapsed;
            TitleSplit_ChangeBackgrandImage(b);
            btnContrast.IsEnabled = b;
            btnContrast.Visibility = Visibility.Collapsed;
            btnMirror.IsEnabled = b;
            btnMirror.Visibility = Visibility.Collapsed;
            Contrast_ChangeBackgrandImage(b);
            btnModelSwitch.IsEnabled = b;
            btnModelSwitch.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 从OCR->视频
        /// </summary>
        private void SwitchFromOCRToVideo()
        {
            // Leaves OCR mode and restores the camera buttons with the same tile/split rule as
            // switch_to_video.
            doCameraNode.SetOCRMode(false);
            SetButtonState(true);
            if (!doCameraNode.Locked)
            {
                btnTile.IsEnabled = false;
                btnSplit.IsEnabled = false;
            }
        }
        //截图进行OCR
        private void btnOCRRecog_Click(object sender, RoutedEventArgs e)
        {
            // Starts an OCR region capture 200 ms later, on the UI thread, through a one-shot
            // timer. The capture instance is created on the first click.
            sendMessageToCanvasButton(null);
            if (ocrScreenCaptureLib == null)
            {
                ocrScreenCaptureLib = new JalteVio.UI.ScreenCapture();
                ocrScreenCaptureLib.ScreenCaptureCompleted += ocrScreenCaptureLib_ScreenCaptureCompleted;
                ocrScreenCaptureLib.ScreenCaptureCancelled += screenCaptureLib_ScreenCaptureCancelled;
            }
            //调用，确保循环调用
            Timer timer = null;
            timer = new Timer((obj) => {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ocrScreenCaptureLib.StartCapture(30);
                }));
                timer.Dispose();
            }, null, 200, Timeout.Infinite);
        }
        /// <summary>
        /// Saves the region to a temp .jpg with a GUID name. After 200 ms it opens a maximised OCR
        /// window in simple mode that recognises the image and stays modal.
        /// </summary>
        void ocrScreenCaptureLib_ScreenCaptureCompleted(object sender, ScreenCaptureEventArgs e)
        {
            string regionImageFilePath = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString("N") + ".jpg");
            e.Btmap.Save(regionImageFilePath);
            e.Btmap.Dispose();
            GC.Collect();
            this.SetTopMost();
            Timer timer = null;
            timer = new Timer((obj) =>
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    OCRRecogWindow win = new OCRRecogWindow();
                    win.WindowState = System.Windows.WindowState.Maximized;
                    win.InputPicturePath = regionImageFilePath;
                    win.SetSimpleMode(true);
                    win.DoRecognize();
                    win.ShowDialog();
                }));
                timer.Dispose();
            }, null, 200, Timeout.Infinite);
        }
        /// <summary>
        /// 打开Q语AI窗口
        /// </summary>
        private void btnZalverexAI_Click(object sender, RoutedEventArgs e)
        {
            // Opens the AI window over the work area, at the primary screen's width, as a modal
            // dialog.
            ZalverexAIWindow win = new ZalverexAIWindow();
            win.Left = System.Windows.SystemParameters.WorkArea.Left;
            win.Top = System.Windows.SystemParameters.WorkArea.Top;
            win.Width = System.Windows.SystemParameters.PrimaryScreenWidth;
            win.Height = System.Windows.SystemParameters.WorkArea.Height;
            win.ShowDialog();
        }


        /// <summary>
        /// Saves the region to a temp .jpg, brings the main window forward, then opens the AI
        /// window modally 200 ms later.
        /// </summary>
        private void aiScreenCaptureLib_ScreenCaptureCompleted(object sender, ScreenCaptureEventArgs e)
        {
            string regionImageFilePath = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString("N") + ".jpg");
            e.Btmap.Save(regionImageFilePath);
            e.Btmap.Dispose();
            GC.Collect();
            this.SetTopMost();
            Timer timer = null;
            timer = new Timer((obj) =>
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Zalverex.QCamera.Main.Controls.ZalverexAIWindow win = new Zalverex.QCamera.Main.Controls.ZalverexAIWindow();
                    win.ShowDialog();
                }));
                timer.Dispose();
            }, null, 200, Timeout.Infinite);
        }
    }
}
