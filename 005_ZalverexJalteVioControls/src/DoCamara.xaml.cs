/*
 * Hosts a DirectShow capture element with two image overlays and a snapshot routine. The
 * constructor takes the requested capture size, renderer and overlay size from JalteVioCommon. The
 * Loaded handler and UpdateCamera take the device from CameraDeviceManager, while UpdateWebcam and
 * ReLoadVideo switch or restart capture directly. Setting TitleIamge or SplitIamge first writes a
 * snapshot of the live video to that path through SaveIamge and CaptureBitmap, then shows the
 * written file on the overlay control. The MediaOpened and MediaFailed handlers keep the isOpened
 * flag that IsOpenedCamera reports.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Media;
using System.Timers;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WPFMediaKit.DirectShow.Controls;
using System.Windows.Controls;
using DirectShowLib;
using System.IO.IsolatedStorage;
using System.Windows.Media.Animation;
using System.IO.Pipes;
using System.Security;

using Zalverex.JalteVio.Common;
namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// DoCamara.xaml 的交互逻辑
    /// </summary>
    public partial class DoCamara : UserControl, INotifyPropertyChanged
    {
        #region Feilds and constructor
        /// <summary>
        /// Defaults to an empty string and has no change callback; only the Loaded handler reads
        /// it, so a later change does not switch the device by itself.
        /// </summary>
        public static readonly DependencyProperty CameraNameProperty =
            DependencyProperty.Register("CameraName", typeof(string), typeof(DoCamara),
                                        new PropertyMetadata(""));

        public static readonly DependencyProperty CamWidthProperty =
            DependencyProperty.Register("CamWidth", typeof(double), typeof(DoCamara), new PropertyMetadata());
        public static readonly DependencyProperty CamHeightProperty =
           DependencyProperty.Register("CamHeight", typeof(double), typeof(DoCamara), new PropertyMetadata());
        /// <summary>
        /// A change runs Title_OnValueChanged, which snapshots the video into this path and shows
        /// the file as the title overlay.
        /// </summary>
        public static readonly DependencyProperty TitleIamgeProperty =
          DependencyProperty.Register("TitleIamge", typeof(string), typeof(DoCamara), new PropertyMetadata(new PropertyChangedCallback(Title_OnValueChanged)));
        /// <summary>
        /// A change runs Split_OnValueChanged, which does the same as the title path but for the
        /// split overlay.
        /// </summary>
        public static readonly DependencyProperty SplitIamgeProperty =
         DependencyProperty.Register("SplitIamge", typeof(string), typeof(DoCamara), new PropertyMetadata(new PropertyChangedCallback(Split_OnValueChanged)));
        /// <summary>
        /// Defaults: zoom and focus 1.0, contrast 0.5, brightness 0.0; none of these four registers
        /// a change callback.
        /// </summary>
        public static readonly DependencyProperty CamZoomProperty =
            DependencyProperty.Register("CamZoom", typeof(double), typeof(DoCamara), new PropertyMetadata(1.0));
        public static readonly DependencyProperty CamFocusProperty =
            DependencyProperty.Register("CamFocus", typeof(double), typeof(DoCamara), new PropertyMetadata(1.0));
        public static readonly DependencyProperty CamContrastProperty =
            DependencyProperty.Register("CamContrast", typeof(double), typeof(DoCamara), new PropertyMetadata(0.5));
        public static readonly DependencyProperty CamBrightnessProperty =
            DependencyProperty.Register("CamBrightness", typeof(double), typeof(DoCamara), new PropertyMetadata(0.0));

        /// <summary>
        /// Any change, to true or to false, opens the capture device's property page; the bool
        /// itself is never read.
        /// </summary>
        public static readonly DependencyProperty CamShowPropertyPageProperty =
          DependencyProperty.Register("CamShowPropertyPage", typeof(bool), typeof(DoCamara), new PropertyMetadata(new PropertyChangedCallback(CamShowPropertyPage_OnValueChanged)));

        IAMCameraControl m_icc = null;
        DispatcherTimer timer;
        SoundPlayer player;
        public string CameraName
        {
            get { return (string)GetValue(CameraNameProperty); }
            set { SetValue(CameraNameProperty, value); }
        }
        public double CamWidth
        {
            get { return (double)GetValue(CamWidthProperty); }
            set { SetValue(CamWidthProperty, value); }
        }
        public double CamHeight
        {
            get { return (double)GetValue(CamHeightProperty); }
            set { SetValue(CamHeightProperty, value); }
        }
        public string TitleIamge
        {
            get { return (string)GetValue(TitleIamgeProperty); }
            set { SetValue(TitleIamgeProperty, value); }
        }
        public string SplitIamge
        {
            get { return (string)GetValue(SplitIamgeProperty); }
            set { SetValue(SplitIamgeProperty, value); }
        }
        /// <summary>
        /// 摄像头下辅助线或叠印图属性值有变化时发生。此事件为静态
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        static void Title_OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DoCamara)d).Title_OnValueChanged((string)e.OldValue, (string)e.NewValue);
        }

        /// <summary>
        /// Replaces the title overlay from a path: the file is first overwritten with a current
        /// snapshot, then loaded. So setting "a.png" writes a.png from the live video and then
        /// displays it.
        /// </summary>
        protected virtual void Title_OnValueChanged(string oldPath, string newPath)
        {
            // A null or empty path only hides the title layer; no snapshot is written.
            if (newPath == "" || newPath == string.Empty || newPath == null)
            {
                this.CtrlTitleSplit.TitleVisibility = false;
                return;
            }
            this.SaveIamge(newPath);
            // If nothing was written (unsupported extension or a caught error) and no file exists,
            // visibility and the previous image stay as they were.
            if (File.Exists(newPath))
            {
                this.CtrlTitleSplit.TitleVisibility = true;
                // RelativeOrAbsolute lets a bare file name resolve relative to the current
                // directory as well as take a full path. The picture is read whole, not taken from
                // the image cache, so a path shown before shows the new frame and stays unlocked.
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(newPath, UriKind.RelativeOrAbsolute);
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitmap.EndInit();
                this.CtrlTitleSplit.TitleImageSource = bitmap;
            }
        }
        /// <summary>
        /// 摄像头下辅助线或叠印图属性值有变化时发生。此事件为静态
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        static void Split_OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DoCamara)d).Split_OnValueChanged((string)e.OldValue, (string)e.NewValue);
        }

        /// <summary>
        /// Same steps as Title_OnValueChanged, applied to the split layer.
        /// </summary>
        protected virtual void Split_OnValueChanged(string oldPath, string newPath)
        {
            if (newPath == "" || newPath == string.Empty || newPath == null)
            {
                this.CtrlTitleSplit.SplitVisibility = false;
                return;
            }
            this.SaveIamge(newPath);
            if (File.Exists(newPath))
            {
                this.CtrlTitleSplit.SplitVisibility = true;
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(newPath, UriKind.RelativeOrAbsolute);
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitmap.EndInit();
                this.CtrlTitleSplit.SplitImageSource = bitmap;
            }
        }


        public double CamZoom
        {
            get { return (double)GetValue(CamZoomProperty); }
            set { SetValue(CamZoomProperty, value); }
        }
        public double CamFocus
        {
            get { return (double)GetValue(CamFocusProperty); }
            set { SetValue(CamFocusProperty, value); }
        }
        public double CamContrast
        {
            get { return (double)GetValue(CamContrastProperty); }
            set { SetValue(CamContrastProperty, value); }
        }
        public double CamBrightness
        {
            get { return (double)GetValue(CamBrightnessProperty); }
            set { SetValue(CamBrightnessProperty, value); }
        }
        public bool CamShowPropertyPage
        {
            get { return (bool)GetValue(CamShowPropertyPageProperty); }
            set { SetValue(CamShowPropertyPageProperty, value); }
        }
        
        /// <summary>
        /// The callback casts d to DoCamara.
        /// </summary>
        static void CamShowPropertyPage_OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DoCamara)d).videoElement.ShowPropertyPage();
        }
       
        /// <summary>
        /// Starts true, so IsOpenedCamera reports true before any media event arrives; only
        /// MediaFailed clears it.
        /// </summary>
        private bool isOpened = true;
        public DoCamara()
        {
            this.InitializeComponent();
            // With itself as DataContext, bindings in the control's markup that name no source
            // resolve against its own properties.
            this.DataContext = this;
            
            // Requested capture size comes from the shared JalteVioCommon settings; the device may
            // deliver a different size.
            videoElement.DesiredPixelWidth = JalteVioCommon.CameraRatioWidth;
            videoElement.DesiredPixelHeight = JalteVioCommon.CameraRatioHeight;
            // Uses the Enhanced Video Renderer on Vista or later, otherwise Video Mixing Renderer
            // 9.
            if (Common.IsVistaOrBetter)
            {
                videoElement.PropVideoRendererType = WPFMediaKit.DirectShow.MediaPlayers.VideoRendererType.EnhancedVideoRenderer;
            }
            else
            {
                videoElement.PropVideoRendererType = WPFMediaKit.DirectShow.MediaPlayers.VideoRendererType.VideoMixingRenderer9;
            }
            // The overlay takes the display size, which can differ from the requested capture size
            // set above.
            CtrlTitleSplit.Width = JalteVioCommon.CameraDisplayWidth;
            CtrlTitleSplit.Height = JalteVioCommon.CameraDisplayHeight;
            // Device selection waits for Loaded, so a CameraName set in markup is already applied.
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
        }

        /// <summary>
        /// Closes the media element; the device object is not disposed here.
        /// </summary>
        public void Stop()
        {
            this.videoElement.Close();
        }
        /// <summary>
        /// 切换视频
        /// </summary>
        /// <param name="webcamName"></param>
        public void UpdateWebcam(string webcamName)
        {
            // The previous device object is disposed before the new one is looked up by name,
            // assigned and played.
            if (videoElement.VideoCaptureDevice != null)
            {
                videoElement.VideoCaptureDevice.Dispose();
            }

            DsDevice c = CameraDeviceManager.GetDeviceByName(webcamName);

            videoElement.VideoCaptureDevice = c;
            videoElement.Play();
        }
        /// <summary>
        /// 重新加载视频
        /// </summary>
        /// <param name="device"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void ReLoadVideo(DsDevice device,int width, int height)
        {
            // New size and renderer settings are applied while stopped, and the output file name
            // and SetNull are cleared before the device is assigned and Play is called.
            this.videoElement.Stop();

            videoElement.DesiredPixelWidth = width;
            videoElement.DesiredPixelHeight = height;
            if (Common.IsVistaOrBetter)
            {
                videoElement.PropVideoRendererType = WPFMediaKit.DirectShow.MediaPlayers.VideoRendererType.EnhancedVideoRenderer;
            }
            else
            {
                videoElement.PropVideoRendererType = WPFMediaKit.DirectShow.MediaPlayers.VideoRendererType.VideoMixingRenderer9;
            }

            videoElement.OutputFileName = null;
            videoElement.SetNull();
            videoElement.VideoCaptureDevice = device;
            videoElement.Play();
        }

        /// <summary>
        /// Both overlays start hidden. The return value of IsExistCameraDevice is not used; the
        /// device assigned is whatever CameraDeviceManager.currentDevice holds after that call.
        /// </summary>
        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            CtrlTitleSplit.TitleVisibility = false;
            CtrlTitleSplit.SplitVisibility = false;
            CameraDeviceManager.IsExistCameraDevice(CameraName);
            videoElement.VideoCaptureDevice = CameraDeviceManager.currentDevice;
        }
        /// <summary>
        /// 启动或切换摄像头
        /// </summary>
        /// <param name="cameraName"></param>
        public void UpdateCamera(string cameraName)
        {
            // Same steps as the Loaded handler but with the given name; both overlays are hidden
            // again as the camera changes.
            CtrlTitleSplit.TitleVisibility = false;
            CtrlTitleSplit.SplitVisibility = false;
            CameraDeviceManager.IsExistCameraDevice(cameraName);
            videoElement.VideoCaptureDevice = CameraDeviceManager.currentDevice;
        }

        /// <summary>
        /// 把对象生成图片
        /// </summary>
        /// <param name="target"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        private RenderTargetBitmap CaptureBitmap(Visual target, int width, int height)
        {
            // A null target yields null, which makes BitmapFrame.Create in SaveIamge throw, so the
            // warning box shows.
            if (target == null)
            {
                return null;
            }
             // The image size comes from the visual's drawn bounds; at 96 DPI one unit is one
             // pixel, so bounds of 640 by 480 give a 640 by 480 image.
             Rect bounds = VisualTreeHelper.GetDescendantBounds(target);
              RenderTargetBitmap rtb = new RenderTargetBitmap((int)bounds.Width, (int)bounds.Height, 96, 96,
             PixelFormats.Pbgra32);

             // Drawing through a VisualBrush into a rectangle at the origin puts the content at
             // (0,0) even when its bounds are offset.
             DrawingVisual dv = new DrawingVisual();
             using (DrawingContext dc = dv.RenderOpen())
             {
                 VisualBrush vb = new VisualBrush(target);
                 dc.DrawRectangle(vb, null, new Rect(0, 0, bounds.Width, bounds.Height));
             }
             rtb.Render(dv);
             return rtb;
        }

        /// <summary>
        /// 保存图片
        /// </summary>
        /// <param name="filePath"></param>
        private void SaveIamge(string filePath)
        {
            try
            {
                // The snapshot is the current rendering of the video element.
                RenderTargetBitmap save = CaptureBitmap(videoElement, videoElement.DesiredPixelWidth, videoElement.DesiredPixelHeight);

                // The extension is compared in lower case, and only .jpg, .png, .bmp, .gif and
                // .tif get an encoder. For example, "shot.JPG" is saved as JPEG, but "shot.jpeg"
                // or a path with no extension returns without writing.
                string extension = Path.GetExtension(filePath).ToLower();
                BitmapEncoder encoder = null;
                switch (extension)
                {
                    case ".jpg": encoder = new JpegBitmapEncoder(); break;
                    case ".png": encoder = new PngBitmapEncoder(); break;
                    case ".bmp": encoder = new BmpBitmapEncoder(); break;
                    case ".gif": encoder = new GifBitmapEncoder(); break;
                    case ".tif": encoder = new TiffBitmapEncoder(); break;
                }
                if (encoder == null)
                {
                    return;
                }
                encoder.Frames.Add(BitmapFrame.Create(save));

                // File.Create replaces any existing file at this path.
                using (var fs = System.IO.File.Create(filePath))
                {
                    encoder.Save(fs);
                }

            }
            catch (Exception ex)
            {
                // Any failure while capturing, encoding or writing is shown in a warning box and
                // not rethrown, so the callers go on to their File.Exists check.
                QMessageBox.Show(string.Format("failure to save {0}.", filePath) + "\n\n" + ex.Message +"\n\nPlease check the antivirus software protection settings and file permissions",
                    "Warning", System.Windows.MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        #endregion

        #region Public Methods
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the handler to a local keeps it from turning null between the check and the call
        /// if the last subscriber leaves.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion


        private void videoElement_MediaFailed(object sender, WPFMediaKit.DirectShow.MediaPlayers.MediaFailedEventArgs e)
        {
            // A failed open makes IsOpenedCamera return false until MediaOpened fires again.
            isOpened = false;
        }
     
        /// <summary>
        /// Reports the last state set by the media events, or true if none has arrived.
        /// </summary>
        public bool IsOpenedCamera()
        {
            return isOpened;
        }

        private void videoElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            isOpened = true;
        }

        private void videoElement_MediaClosed(object sender, RoutedEventArgs e)
        {
            
        }

        private void videoElement_MediaEnded(object sender, RoutedEventArgs e)
        {
           
        }

        private void videoElement_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
    }


   
}
