/*
 * Shows and records a camera picture inside a diagram node through three views that take turns: a
 * DirectShow capture element for local cameras, a MediaCapture preview that records to a file, and
 * a VLC player for network streams. Showing one view collapses the others, so the containers'
 * Visibility is shared state that every start and stop method rewrites. Stills come from rendering
 * the capture element into a bitmap, or from VLC snapshots that finish later through an event. To
 * record a stream, the player is stopped on a worker task, and its Stopped event restarts playback
 * with a file-output option. Ending a recording stops the player again and plays the stream
 * without that option once the file is free.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MindFusion.Diagramming.Wpf;
using WPFMediaKit.DirectShow.MediaPlayers;
using Vlc.DotNet.Wpf;
using Vlc.DotNet.Core;
using DirectShowLib;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Zalverex.JalteVio.Common;
using System.Threading;
using System.Windows.Media.Effects;
using System.IO;
using System.Windows.Interop;
using WPFMediaKit.DirectShow.Controls;
using System.Windows.Threading;
using Windows.Media.Capture;
using MediaCaptureWPF;
using Windows.Devices.Enumeration;
using System.Diagnostics;
using System.Drawing.Imaging;
using Zalverex.JalteVio.Common.Helper;
using System.Threading.Tasks;
using System.Windows.Media.Animation;

namespace Zalverex.JalteVio.Controls
{
    #region QDoCameraNode
    /// <summary>
    /// Diagram node whose template parts are looked up by name in the constructor, so the style
    /// applied through the static constructor has to supply all of them.
    /// </summary>
    public class QDoCameraNode : TemplatedNode, InplaceEditable, INotifyPropertyChanged
    {
        #region Private Member Fields

        /// <summary>
        /// Id of the audio device that StartVideoMF matched by microphone name; it becomes the
        /// AudioDeviceId of the capture settings.
        /// </summary>
        private string CurAudioDevId { get; set; }

        /// <summary>
        /// Id of the video device that StartVideoMF matched to the DirectShow device path.
        /// </summary>
        private string CurDeviceId { get; set; }

        /// <summary>
        /// 裁切宽
        /// </summary>
        private int ResWidth { get; set; }

        /// <summary>
        /// 裁切高
        /// </summary>
        private int ResHeight { get; set; }

        /// <summary>
        /// 录制中
        /// </summary>
        private bool IsRecording { get; set; }

        #endregion private Member Fields

        /// <summary>
        /// RTSP 是否正在播放
        /// </summary>
        private bool _isNetDevicePlaying;
        /// <summary>
        /// Signature of OnNetDevicePlayStateChanged; the argument is the new value of
        /// IsNetDevicePlaying.
        /// </summary>
        public delegate void NetDevicePlayStateChanged(bool bPlay);


        public event NetDevicePlayStateChanged OnNetDevicePlayStateChanged;

        /// <summary>
        /// The setter raises OnNetDevicePlayStateChanged only when the value really changes.
        /// StopNetDevice sets it from a worker task, so handlers may run off the UI thread.
        /// </summary>
        public bool IsNetDevicePlaying
        {
            get
            {
                return _isNetDevicePlaying;
            }

            set
            {
                if (_isNetDevicePlaying != value)
                {
                    _isNetDevicePlaying = value;
                    if (OnNetDevicePlayStateChanged != null)
                    {
                        OnNetDevicePlayStateChanged(_isNetDevicePlaying);
                    }
                }

            }
        }

        /// <summary>
        /// 是否正在录制
        /// </summary>
        public bool IsNetDeviceRecording { get; set; }

        /// <summary>
        /// Set to true when VLC reports an error or the end of the stream. Cleared just before the
        /// stopped-handler restarts playback.
        /// </summary>
        private bool HasEncounteredError { get; set; }

        /// <summary>
        /// Raised on the UI thread, both for a VLC error and for the end of the stream.
        /// </summary>
        public event EventHandler<VlcEncounteredErrorEventArgs> EncounteredError;
        #region Member Fields

        /// <summary>
        /// Filled in the constructor from Path.GetTempPath, which ends with a directory separator,
        /// so a file name can be appended directly.
        /// </summary>
        private string tempCaptureImagePath = string.Empty;
        /// <summary>
        /// Signalled by _videoElement_NewVideoSample once a requested frame has been stored in
        /// _captureSample.
        /// </summary>
        private ManualResetEvent VideoFrameReadyEvent = new System.Threading.ManualResetEvent(false);
        /// <summary>
        /// One-shot request flag: the sample handler clears it, so only the first frame after it is
        /// set is kept.
        /// </summary>
        private bool ToCaptureSample;
        private System.Drawing.Bitmap _captureSample;


        private double cameraBrightness;
        /// <summary>
        /// Contrast starts at 0.5 and brightness at 0; both reach bindings only through
        /// PropertyChanged.
        /// </summary>
        private double cameraConstrast = 0.5;
        private string cameraDisplayName;
        private double cameraWidth;
        private double cameraHeight;
        private string cameraname;
        private bool _isInOCR;
        private Uri _rtspUri;
        private string _recordFilePath;
        private bool _isRtspMute;

        #endregion Private Member Fields

        #region controls

        /// <summary>
        /// Template parts, located in the constructor by the PART_ names below. The OCR parts are
        /// looked up last.
        /// </summary>
        public VideoCaptureElement _videoElement;
        private TitleSplitUserControl _titleSplit;
        private Button btnDeleteSelf;
        public Viewbox _previewContainer;
        public Image _preview;
        public Viewbox _vlcPlayerContainer;
        public VlcControl _vlcPlayer;

        public Grid _ocrImageContainer;
        public Image _ocrImage;
        public Canvas _ocrCanvas;

        #endregion

        /// <summary>
        /// Points the default style key at this type, so the theme style and its template (with the
        /// PART_ elements) apply to the node.
        /// </summary>
        static QDoCameraNode()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QDoCameraNode), new FrameworkPropertyMetadata(typeof(QDoCameraNode)));
        }
        const string PART_VideoCaptureElement = "PART_VideoCaptureElement";
        const string PART_TitleSplit = "PART_TitleSplitUserControl";
        const string PART_DeleteSelf = "PART_DeleteSelf";

        const string PART_MFPreviewContainer = "PART_MFPreviewContainer";
        const string PART_MFPreview = "PART_MFPreview";

        const string PART_VlcContainer = "PART_VlcContainer";
        const string PART_VlcPlayer = "PART_VlcPlayer";

        const string PART_ImageContainer = "PART_ImageContainer";
        const string PART_PreviewImage = "PART_PreviewImage";
        const string PART_OverlayCanvas = "PART_OverlayCanvas";
        /// <summary>
        /// Created anew by each StartVideoMF call, and released either by its failure path or by
        /// StopVideoMF.
        /// </summary>
        MediaCapture m_capture;
        CapturePreview m_preview;
        private const string DsDevicePrefix = "@device:pnp:";
        //Id for UWP camera device category.
        private const String KSCATEGORY_VIDEO_CAMERA = "{E5323777-F976-4f5b-9B55-B94699C46E44}";
        //Id for DirectShow device category.
        private const String KSCATEGORY_CAPTURE = "{65e8773d-8f56-11d0-a3b9-00a0c9223196}";
        #region Constructors

        /// <summary>
        /// Order of work: find the template parts, create the VLC player and hook its events,
        /// configure the capture element's size and renderer, then subscribe to the capture and
        /// button events.
        /// </summary>
        public QDoCameraNode()
        {
            _videoElement = this.FindFirstVisualChild<VideoCaptureElement>(PART_VideoCaptureElement);
            _titleSplit = this.FindFirstVisualChild<TitleSplitUserControl>(PART_TitleSplit);
            btnDeleteSelf = this.FindFirstVisualChild<Button>(PART_DeleteSelf);
            _previewContainer = this.FindFirstVisualChild<Viewbox>(PART_MFPreviewContainer);
            _preview = this.FindFirstVisualChild<Image>(PART_MFPreview);
            _vlcPlayerContainer = this.FindFirstVisualChild<Viewbox>(PART_VlcContainer);
            _vlcPlayer = this.FindFirstVisualChild<VlcControl>(PART_VlcPlayer);
            
            string libDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // The player loads its native libraries from the application base directory. The
            // options set a 200 ms network cache, drop frames that arrive late and enlarge the
            // RTSP frame buffer; the same three options are passed again on every Play call in
            // this class.
            _vlcPlayer.SourceProvider.CreatePlayer(new DirectoryInfo(libDirectory),
                "--network-caching=200", "--drop-late-frames", "--rtsp-frame-buffer-size=900000");
            // Marshalled with Dispatcher.Invoke because StopNetDevice collapses a container, which
            // must happen on the UI thread.
            _vlcPlayer.SourceProvider.MediaPlayer.EncounteredError += (sender, e) =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    HasEncounteredError = true;
                    StopNetDevice();
                    if (EncounteredError != null)
                        EncounteredError(this, new VlcEncounteredErrorEventArgs());
                });
                
            };
            // End of stream is handled exactly like an error, so EncounteredError subscribers see
            // both cases alike.
            _vlcPlayer.SourceProvider.MediaPlayer.EndReached += (sender, e) =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    HasEncounteredError = true;
                    StopNetDevice();
                    if (EncounteredError != null)
                        EncounteredError(this, new VlcEncounteredErrorEventArgs());
                });
            };
            // Stopped drives the switch between plain playback and recording, through
            // MediaPlayer_Stopped and QDoCameraNode_OnMediaPlayerStopped.
            _vlcPlayer.SourceProvider.MediaPlayer.Stopped += MediaPlayer_Stopped;
            // Completes SaveNetDeviceCaptureImage: the file name reaches subscribers only once VLC
            // has written the snapshot.
            _vlcPlayer.SourceProvider.MediaPlayer.SnapshotTaken += (sender, e) =>
            {
                if (OnTakeSnapshotCompleted != null)
                    OnTakeSnapshotCompleted(e.FileName);
            };
            // Reapplies the mute flag on every time update, so changes made through IsRtspMute or
            // SetNetDeviceMute take effect while a stream plays.
            _vlcPlayer.SourceProvider.MediaPlayer.TimeChanged += MediaPlayer_TimeChanged;
            _vlcPlayer.SourceProvider.MediaPlayer.VideoOutChanged += MediaPlayer_VideoOutChanged;
            
            if (_videoElement == null && _titleSplit == null)
            {
                throw new NullReferenceException("_videoElement || _titleSplit");
            }

            // Requested capture size comes from the shared camera settings. ReLoadVideo and
            // StartVideo later overwrite it with their own width and height.
            _videoElement.DesiredPixelHeight = JalteVioCommon.CameraRatioHeight;
            _videoElement.DesiredPixelWidth = JalteVioCommon.CameraRatioWidth;
            // EnhancedVideoRenderer on Vista or later, VideoMixingRenderer9 otherwise; ReLoadVideo
            // repeats the same choice.
            if (Common.IsVistaOrBetter)
            {
                _videoElement.PropVideoRendererType = VideoRendererType.EnhancedVideoRenderer;
            }
            else
            {
                _videoElement.PropVideoRendererType = VideoRendererType.VideoMixingRenderer9;
            }

            _titleSplit.Width = Zalverex.JalteVio.Common.JalteVioCommon.CameraDisplayWidth;
            _titleSplit.Height = Zalverex.JalteVio.Common.JalteVioCommon.CameraDisplayHeight;
            tempCaptureImagePath = Path.GetTempPath();

            this.Loaded += QDoCameraNode_Loaded;
            _videoElement.MediaOpened += _videoElement_MediaOpened;
            _videoElement.MediaClosed += _videoElement_MediaClosed;
            _videoElement.MediaEnded += _videoElement_MediaEnded;
            _videoElement.MediaFailed += _videoElement_MediaFailed;
            // Enables per-frame samples, so that NewVideoSample can hand frames to
            // _videoElement_NewVideoSample.
            _videoElement.EnableSampleGrabbing = true;

            _videoElement.NewVideoSample += _videoElement_NewVideoSample;
            btnDeleteSelf.Click += btnDeleteSelf_Click;

            // Resizing the node in the diagram keeps its aspect ratio.
            this.Constraints.KeepRatio = true;

            _ocrImageContainer = this.FindFirstVisualChild<Grid>(PART_ImageContainer);
            _ocrImage = this.FindFirstVisualChild<Image>(PART_PreviewImage);
            _ocrCanvas = this.FindFirstVisualChild<Canvas>(PART_OverlayCanvas);
        }

        /// <summary>
        /// Copies IsRtspMute onto the player's audio on each time change; the original remark says
        /// that muting mid-session otherwise leaves noise in the muted part of the recording.
        /// </summary>
        private void MediaPlayer_TimeChanged(object sender, VlcMediaPlayerTimeChangedEventArgs e)
        {
            _vlcPlayer.SourceProvider.MediaPlayer.Audio.IsMute = IsRtspMute;//如果教师过程中静音，录制的视频中，静音后的部分有杂音
        }

        private void MediaPlayer_VideoOutChanged(object sender, VlcMediaPlayerVideoOutChangedEventArgs e)
        {
        }

        /// <summary>
        /// Keeps one frame per request: only while ToCaptureSample is set and a frame is present.
        /// It then clears the flag and wakes whoever waits on VideoFrameReadyEvent.
        /// </summary>
        private void _videoElement_NewVideoSample(object sender, VideoSampleArgs e)
        {
            if (ToCaptureSample && e.VideoFrame != null)
            {
                ToCaptureSample = false;
                _captureSample = e.VideoFrame;
                VideoFrameReadyEvent.Set();
            }
        }
        

        public bool IsMirrored { get; private set; }

        /// <summary>
        /// Toggles a horizontal flip: the matrix with M11 = -1 mirrors x. A LayoutTransform is used
        /// so that layout measures the flipped element. Nothing happens when there is no capture
        /// element.
        /// </summary>
        public void Mirror()
        {
            if (_videoElement!=null)
            {
                if(!IsMirrored)
                    _videoElement.LayoutTransform = new MatrixTransform(-1, 0, 0, 1, 0, 0);
                else
                    _videoElement.LayoutTransform = new MatrixTransform(1, 0, 0, 1, 0, 0);
                IsMirrored = !IsMirrored;
            }
        }
        //增加改变相机fps，从而实现视频加速或减速的功能
        public void ChangeFPS(int newFPS)
        {
            _videoElement.FPS = newFPS;
        }

        /// <summary>
        /// Returns -1 as a sentinel when there is no capture element, otherwise the element's
        /// current FPS.
        /// </summary>
        public int GetFPS()
        {
            if (_videoElement != null)
            {
                return _videoElement.FPS;
            }
            else
            {
                return -1;
            }
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Hides the title and split overlays when the node first loads; CaptureImage shows them
        /// again on request.
        /// </summary>
        private void QDoCameraNode_Loaded(object sender, RoutedEventArgs e)
        {
            _titleSplit.TitleVisibility = false;
            _titleSplit.SplitVisibility = false;

        }

        /// <summary>
        /// 截取摄像头的桌面截图
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private RenderTargetBitmap CaptureBitmap(Visual target)
        {
            if (target == null)
            {
                return null;
            }

            Rect bounds = VisualTreeHelper.GetDescendantBounds(target);

            try
            {
                // 96 dpi makes one bitmap pixel equal to one device-independent unit.
                var rtb = new RenderTargetBitmap((int)bounds.Width, (int)bounds.Height, 96, 96, PixelFormats.Pbgra32);

                DrawingVisual dv = new DrawingVisual();
                using (DrawingContext dc = dv.RenderOpen())
                {
                    VisualBrush vb = new VisualBrush(target);
                    dc.DrawRectangle(vb, null, new Rect(0, 0, bounds.Width, bounds.Height));
                }

                rtb.Render(dv);
                return rtb;
            }
            catch
            {

            }

            return null;
        }
        /// <summary>
        /// Writes the capture element's current on-screen picture to filePath, with the encoder
        /// chosen by extension. An unknown extension, or a null bitmap, writes nothing and shows no
        /// message. Write errors are shown in a message box, not thrown.
        /// </summary>
        private void SaveIamge(string filePath)
        {
            try
            {
                RenderTargetBitmap rtb = CaptureBitmap(_videoElement);

                if (rtb == null)
                {
                    return;
                }

                // Lower-cased so that, for example, "shot.PNG" gives ".png" and picks the PNG
                // encoder.
                string ext = Path.GetExtension(filePath).ToLower();

                BitmapEncoder encode = null;
                switch (ext)
                {
                    case ".jpg":
                        encode = new JpegBitmapEncoder();
                        break;
                    case ".png":
                        encode = new PngBitmapEncoder();
                        break;
                    case ".bmp":
                        encode = new BmpBitmapEncoder();
                        break;
                    case ".gif":
                        encode = new GifBitmapEncoder();
                        break;
                    case ".tif":
                        encode = new TiffBitmapEncoder();
                        break;
                }

                if (encode == null)
                {
                    return;
                }

                encode.Frames.Add(BitmapFrame.Create(rtb));
                using (Stream stream = File.Create(filePath))
                {
                    encode.Save(stream);
                }
            }
            catch (Exception exp)
            {
                QMessageBox.Show(string.Format("failure to save {0}.", filePath)
                       + "\n\n" + exp.Message 
                       + "\n\nPlease check the antivirus software protection settings and file permissions",
                       "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// Stretches the visual into a width×height bitmap whatever its on-screen size. This
        /// overload has no try block, so its exceptions reach the caller.
        /// </summary>
        private RenderTargetBitmap CaptureBitmap(Visual target, int width, int height)
        {
            if (target == null)
            {
                return null;
            }

            Rect bounds = VisualTreeHelper.GetDescendantBounds(target);

            //RenderTargetBitmap：位图输出
            RenderTargetBitmap rtb = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);

            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                VisualBrush vb = new VisualBrush(target);
                dc.DrawRectangle(vb, null, new Rect(0, 0, width, height));
            }

            rtb.Render(dv);
            dv = null;
            return rtb;
        }

        /// <summary>
        /// 保存截图
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool SaveCaptureIamge(string filePath)
        {
            bool retVal = true;
            try
            {
                string ext = Path.GetExtension(filePath).ToLower();

                RenderTargetBitmap rtb = CaptureBitmap(_videoElement, _videoElement.DesiredPixelWidth, _videoElement.DesiredPixelHeight);

                BitmapEncoder encode = null;
                switch (ext)
                {
                    case ".jpg":
                        encode = new JpegBitmapEncoder();
                        break;
                    case ".png":
                        encode = new PngBitmapEncoder();
                        break;
                    case ".bmp":
                        encode = new BmpBitmapEncoder();
                        break;
                    case ".gif":
                        encode = new PngBitmapEncoder();
                        break;
                    case ".tif":
                        encode = new TiffBitmapEncoder();
                        break;
                }

                if (encode == null)
                {
                    retVal = false;
                    return retVal;
                }

                encode.Frames.Add(BitmapFrame.Create(rtb));
                using (Stream stream = File.Create(filePath))
                {
                    encode.Save(stream);
                }
                // Clears the large bitmap once it is written; the finally block forces a
                // collection on every path, including the early return.
                rtb.Clear();
                rtb = null;
            }
            catch (Exception exp)
            {
                QMessageBox.Show(string.Format("failure to save {0}.", filePath)
                       + "\n\n" + exp.Message 
                       + "\n\nPlease check the antivirus software protection settings and file permissions", 
                       "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                retVal = false;
            }
            finally
            {
                // Runs after every path through the method, so memory from the rendered bitmap is
                // reclaimed right away.
                System.GC.Collect();
            }

            return retVal;
        }

        #endregion
        /// <summary>
        /// In-place edit area for the InplaceEditable interface: a zero-size rectangle at the mouse
        /// position.
        /// </summary>
        public Rect GetEditRect(Point mouserPosition)
        {
            return new Rect(mouserPosition, new Size(0, 0));
        }
        #region Properties

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name. Every setter below calls it even when the
        /// value is unchanged.
        /// </summary>
        public void UpdateProperty(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// 摄像头对比度
        /// </summary>
        public double CameraContrast
        {
            get { return cameraConstrast; }
            set
            {
                cameraConstrast = value;
                UpdateProperty("CameraContrast");
            }
        }

        /// <summary>
        /// 摄像头亮度
        /// </summary>
        public double CameraBrightness
        {
            get { return cameraBrightness; }
            set
            {
                cameraBrightness = value;
                UpdateProperty("CameraBrightness");
            }
        }

        /// <summary>
        /// 摄像头设备名字
        /// </summary>
        public string CameraDisplayName
        {
            get { return cameraDisplayName; }
            set
            {
                cameraDisplayName = value;
                UpdateProperty("CameraDisplayName");
            }
        }
        public double CameraWidth
        {
            get { return cameraWidth; }
            set
            {
                cameraWidth = value;
                UpdateProperty("CameraWidth");
            }
        }
        public double CameraHeight
        {
            get { return cameraHeight; }
            set
            {
                cameraHeight = value;
                UpdateProperty("CameraHeight");
            }
        }
        /// <summary>
        /// A name used for searialization
        /// </summary>
        public string CameraName
        {
            get { return cameraname; }
            set
            {
                cameraname = value;
                UpdateProperty("CameraName");
            }
        }
        public DsDevice Device { get; set; }
        #endregion Properties

        #region Capture Snap

        #region CaptureTitleImage

        /// <summary>
        /// Sets the title overlay's visibility. When it is shown, it first saves the current
        /// picture as a time-stamped PNG in the temp folder and uses that file as the title image.
        /// The file-exists check covers SaveIamge returning without writing.
        /// </summary>
        private void CaptureTitleImage(bool flag)
        {
            _titleSplit.TitleVisibility = flag;
            if (flag)
            {
                string imageFileName = Path.Combine(tempCaptureImagePath, System.DateTime.Now.ToString("yyyyMMddhhmmssffff") + ".png");
                SaveIamge(imageFileName);

                if (File.Exists(imageFileName))
                {
                    _titleSplit.TitleImageSource = new BitmapImage(new Uri(imageFileName, UriKind.RelativeOrAbsolute));
                }
            }
        }

        #endregion CaptureTitleImage

        #region CaptureSplitImage

        /// <summary>
        /// Same as CaptureTitleImage but for the split overlay. The file name is appended straight
        /// to the temp path, which relies on its trailing separator.
        /// </summary>
        private void CaptureSplitImage(bool flag)
        {
            _titleSplit.SplitVisibility = flag;
            if (flag)
            {
                string imageFileName = tempCaptureImagePath + System.DateTime.Now.ToString("yyyyMMddhhmmssffff") + ".png";
                SaveIamge(imageFileName);

                if (File.Exists(imageFileName))
                {
                    _titleSplit.SplitImageSource = new BitmapImage(new Uri(imageFileName, UriKind.RelativeOrAbsolute));
                }
            }
        }

        #endregion CaptureSplitImage

        /// <summary>
        /// Refuses only when a device is set but its name is blank. The Hide cases just hide an
        /// overlay without capturing. It returns true whenever the switch runs, even if saving the
        /// image failed.
        /// </summary>
        public bool CaptureImage(CaptureImageType captureImageType)
        {
            if (_videoElement.VideoCaptureDevice != null && string.IsNullOrWhiteSpace(_videoElement.VideoCaptureDevice.Name))
            {
                QMessageBox.Show("Document Camera is not exist!", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            switch (captureImageType)
            {
                case CaptureImageType.ShowSplit:
                    CaptureSplitImage(true);
                    break;
                case CaptureImageType.ShowTitle:
                    CaptureTitleImage(true);
                    break;
                case CaptureImageType.HideSplit:
                    CaptureSplitImage(false);
                    break;
                case CaptureImageType.HideTitle:
                    CaptureTitleImage(false);
                    break;
            }

            return true;
        }

        #endregion Capture Snap
        #region Camera Video Source

        #region Add

        /// <summary>
        /// Looks the device up by name when it exists. ConnectedCameraEvent fires only if the
        /// lookup found a device and someone subscribed. Otherwise the device is cleared and
        /// UnConnectedCameraEvent fires.
        /// </summary>
        public void UpdateCamera(string cameraName, bool isExist)
        {
            if (isExist)
            {
                this._videoElement.VideoCaptureDevice = CameraDeviceManager.GetDeviceByName(cameraName);
                CameraDisplayName = cameraName;
                CameraDeviceManager.LogAllCameraDevice();
                
                if (this._videoElement.VideoCaptureDevice != null && ConnectedCameraEvent != null)
                {
                    Zalverex.JalteVio.Common.LogService.Info("-------media opend and ConnectedCameraEvent--------");
                    ConnectedCameraEvent();
                }
            }
            else
            {
                this._videoElement.VideoCaptureDevice = null;
                Zalverex.JalteVio.Common.LogService.Info("---media UnConnectedCameraEvent----");
                if (UnConnectedCameraEvent != null)
                {
                    UnConnectedCameraEvent();
                }
            }
        }

        /// <summary>
        /// Same as the name-based overload, but uses the given DsDevice directly instead of looking
        /// it up.
        /// </summary>
        public void UpdateCamera(string cameraName, DsDevice ds, bool isExist)
        {
            if (isExist)
            {
                this._videoElement.VideoCaptureDevice = ds;
                CameraDisplayName = cameraName;
                CameraDeviceManager.LogAllCameraDevice();

                if (this._videoElement.VideoCaptureDevice != null && ConnectedCameraEvent != null)
                {
                    Zalverex.JalteVio.Common.LogService.Info("-------media opend and ConnectedCameraEvent--------");
                    ConnectedCameraEvent();
                }
            }
            else
            {
                this._videoElement.VideoCaptureDevice = null;
                Zalverex.JalteVio.Common.LogService.Info("---media UnConnectedCameraEvent----");
                if (UnConnectedCameraEvent != null)
                {
                    UnConnectedCameraEvent();
                }
            }
        }

        /// <summary>
        /// Video切换距头
        /// </summary>
        /// <param name="webcamName"></param>
        public void UpdateWebcam(string webcamName)
        {
            // Disposes the current device, if any, before replacing it.
            if (_videoElement.VideoCaptureDevice != null)
            {
                _videoElement.VideoCaptureDevice.Dispose();
            }
            _videoElement.VideoCaptureDevice = CameraDeviceManager.GetDeviceByName(webcamName);
            // Starts the newly chosen device right away.
            _videoElement.Play();
        }

        #endregion Add

        #region Control Buttons

        /// <summary>
        /// Shows a propert dialog tied to the currently selected device.
        /// </summary>
        public void ShowPropertyPage()
        {
            // Delegates to the capture element's own property dialog.
            _videoElement.ShowPropertyPage();
        }
        /// <summary>
        /// 支持相机选择属性时复位（视频位置变化）
        /// </summary>
        public void ShowPropertyPage2()
        {
            Window window = Window.GetWindow(this);
            IntPtr hwnd = IntPtr.Zero;
            if (window != null)
                hwnd = new WindowInteropHelper(window).Handle;

            _videoElement.Dispatcher.BeginInvoke(new Action(() =>
            {
                using (PropertyPageHelper propertyPageHelper = new PropertyPageHelper(CameraDeviceManager.GetInstance().GetBaseFilter(_videoElement.VideoCaptureDevice)))
                {
                    propertyPageHelper.Show(hwnd);
                }
            }));
        }

        /// <summary>
        /// 暂停摄像机预览
        /// </summary>
        /// <param name="isPause">true :暂停 : false 使用</param>
        public void SetCameraPause(bool? isPause)
        {
            if (isPause == true)
            {
                _videoElement.Pause();
            }
            else
            {
                _videoElement.Play();
            }
        }
        public bool IsInOCR
        {
            get
            {
                return _isInOCR;
            }
            set
            {
                _isInOCR = value;
            }
        }
        /// <summary>
        /// 切换到OCR模式
        /// </summary>
        /// <param name="isInOCR"></param>
        public void SetOCRMode(bool isInOCR)
        {
            IsInOCR = isInOCR;
            if (IsInOCR)
            {
                SetCameraPause(true);
                _vlcPlayerContainer.Visibility = Visibility.Collapsed;
                _ocrImageContainer.Visibility = Visibility.Visible;
                // Drops the previous still before collecting, so its bitmap can be reclaimed.
                _ocrImage.Source = null;
                System.GC.Collect();
                // A new GUID name for each still avoids clashing with an earlier file that might
                // still be open.
                string snapPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString() + ".png");
                // When the frame cannot be saved, SaveCaptureIamge has told the user and the
                // still frame stays empty.
                if (SaveCaptureIamge(snapPath))
                {
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(@snapPath);
                    // OnLoad reads the whole file into memory, so the temp PNG is not kept locked
                    // after loading.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.EndInit();
                    _ocrImage.Source = bitmap;
                }
            }
            else
            {
                SetCameraPause(false);
                _vlcPlayerContainer.Visibility = Visibility.Visible;
                _ocrImageContainer.Visibility = Visibility.Collapsed;
            }
        }
        #endregion Control Buttons

        /// <summary>
        /// Sets the underlying video source, desired width/height, and starts it 
        /// (used primarily for restarting a device after a resizing operation)
        /// </summary>
        public void ReLoadVideo(DsDevice device, int width, int height)
        {
            _videoElement.Visibility = Visibility.Visible;
            _videoElement.Stop();

            _videoElement.DesiredPixelWidth = width;
            _videoElement.DesiredPixelHeight = height;

            if (Common.IsVistaOrBetter)
            {
                _videoElement.PropVideoRendererType = VideoRendererType.EnhancedVideoRenderer;
            }
            else
            {
                _videoElement.PropVideoRendererType = VideoRendererType.VideoMixingRenderer9;
            }
            _titleSplit.Width = Zalverex.JalteVio.Common.JalteVioCommon.CameraDisplayWidth;
            _titleSplit.Height = Zalverex.JalteVio.Common.JalteVioCommon.CameraDisplayHeight;
            _titleSplit.InitTitleSplitScreenControl();
            // Null output means preview only; StartVideo instead sets this to the recording path.
            _videoElement.OutputFileName = null;
            _videoElement.SetNull();
            _videoElement.VideoCaptureDevice = device;
            _videoElement.Play();

            if (ConnectedCameraEvent != null)
            {
                ConnectedCameraEvent();
            }
        }

        public void UpdateTitleSplitScreenControl(double width, double height)
        {
            if (_titleSplit != null)
            {
                _titleSplit.UpdateTitleSplitScreenControl(width, height);
            }
        }

        /// <summary>
        /// Reports the requested capture size, not the one the device delivered. For example, 1280
        /// and 720 give DisplayResolution "1280*720".
        /// </summary>
        public DeviceInfo.Resolution GetVideoResolution()
        {
            DeviceInfo.Resolution resolution = new DeviceInfo.Resolution();
            resolution.Height = _videoElement.DesiredPixelHeight;
            resolution.Width = _videoElement.DesiredPixelWidth;
            resolution.DisplayResolution = string.Format("{0}*{1}", resolution.Width, resolution.Height);
            return resolution;
        }

        /// <summary>
        /// Set up local Video Preview and recording and preview.
        /// </summary>
        /// <param name="path">Path and filename for AVI</param>
        /// <param name="microphone">Audio interface name (optional)</param>
        public void StartVideo(DsDevice device, int width, int height, long fps, string path, string microphone = "")
        {
            //Stop, if any
            _videoElement.Stop();

            _videoElement.DesiredPixelWidth = width;
            _videoElement.DesiredPixelHeight = height;
            _videoElement.OutputFileName = path;
            _videoElement.AudioDeviceName = microphone;
            _videoElement.FPS = (int)fps;
            _videoElement.SetNull();
            _videoElement.VideoCaptureDevice = device;
            _videoElement.Play();
        }
        /// <summary>
        /// StartVideoMF does not stop the capture element, so this is the separate first step
        /// before it.
        /// </summary>
        public void BeginStartVideoMF()
        {
            //Stop, if any
            _videoElement.Stop();
        }
        /// <summary>
        /// async void: the caller gets no task and cannot await completion. Errors from
        /// InitializeAsync or the preview and recording start are handled in the catch block.
        /// </summary>
        public async void StartVideoMF(DsDevice device, int width, int height, string path, string microphone = "")
        {
            m_capture = new MediaCapture();

            string videoDevId = "";
            string audioDevId = "";


            var devices = await DeviceInformation.FindAllAsync(DeviceClass.VideoCapture);

            foreach (var devInfo in devices)
            {
                // Turns the DirectShow path into the form used by DeviceInformation ids by
                // removing the DirectShow prefix and swapping the capture-category GUID for the
                // camera-category GUID, then compares the two case-insensitively.
                if (devInfo.Id.ToLower() == device.DevicePath.Replace(@"@device:pnp:", "").Replace(@"{65e8773d-8f56-11d0-a3b9-00a0c9223196}", @"{E5323777-F976-4f5b-9B55-B94699C46E44}").ToLower())
                {
                    videoDevId = devInfo.Id;
                    CurDeviceId = videoDevId;
                    break;
                }
            }

            // The microphone is matched by display name, ignoring case; with no match the capture
            // runs video-only.
            bool hasMicromphone = false;

            var audiodevices = await DeviceInformation.FindAllAsync(DeviceClass.AudioCapture);
            foreach (var micInfo in audiodevices)
            {
                if (micInfo.Name.ToLower() == microphone.ToLower())
                {
                    hasMicromphone = true;
                    audioDevId = micInfo.Id;
                    CurAudioDevId = audioDevId;
                    break;
                }
            }

            if (devices.Count > 0)
            {
                var captureSettings = new MediaCaptureInitializationSettings();
                captureSettings.VideoDeviceId = videoDevId;

                if (hasMicromphone)
                {
                    captureSettings.StreamingCaptureMode = StreamingCaptureMode.AudioAndVideo;
                    captureSettings.AudioDeviceId = CurAudioDevId;
                }
                else
                {
                    captureSettings.StreamingCaptureMode = StreamingCaptureMode.Video;
                }

                try
                {
                    await m_capture.InitializeAsync(captureSettings);

                    // The preview source is created at the requested width×height and bound to the
                    // template's Image.
                    m_preview = new CapturePreview(m_capture, (uint)width, (uint)height);
                    _preview.Source = m_preview;

                    // Shown at 0.1 opacity while the preview and recording start. It goes to full
                    // opacity only after the DirectShow view has been collapsed, so the two views
                    // do not both show at full strength.
                    _previewContainer.Visibility = Visibility.Visible;
                    _previewContainer.Opacity = 0.1d;
                    await m_preview.StartAsync();
                    await m_preview.StartRecordingAsync(path);

                    _videoElement.Visibility = Visibility.Collapsed;
                    _previewContainer.Opacity = 1;
                }
                catch(Exception exp)
                {
                    // Nothing records: the capture is released and the camera picture runs again.
                    Zalverex.JalteVio.Common.LogService.Error(exp);
                    // Releases the half-initialised capture, so that a later StopVideoMF finds
                    // nothing to stop.
                    m_preview = null;
                    m_capture.Dispose();
                    m_capture = null;
                    _previewContainer.Visibility = Visibility.Collapsed;
                    _videoElement.Visibility = Visibility.Visible;
                    _videoElement.Play();
                    return;
                }
            }
            IsRecording = true;
        }

        /// <summary>
        /// Signature of StopVideoFinishedEvent, raised at the end of StopVideoMF.
        /// </summary>
        public delegate void StopVideoFinished_Del();
        public event StopVideoFinished_Del StopVideoFinishedEvent;
        /// <summary>
        /// Stops what StartVideoMF started; after a failed or device-less start there is no
        /// preview to stop, and after a failed one no capture. An exception from stopping the preview is ignored so that
        /// stopping the recording and disposal still run. StopVideoFinishedEvent fires only after
        /// the recording, if any, has been finalized.
        /// </summary>
        public async void StopVideoMF()
        {
            try
            {
                m_preview.Stop();
            }
            catch (Exception exp)
            {

            }
            // The recording is awaited before the capture is disposed, so the file is finalised
            // first.
            if (m_preview != null)
            {
                await m_preview.StopRecordingAsync();
                m_preview = null;
            }

            if (m_capture != null)
            {
                m_capture.Dispose();
                m_capture = null;
            }
            // Restores the DirectShow view but does not call Play on it.
            _previewContainer.Visibility = Visibility.Collapsed;
            _videoElement.Visibility = Visibility.Visible;
            if (StopVideoFinishedEvent != null)
            {
                StopVideoFinishedEvent();
            }
        }

        /// <summary>
        /// Collapses both local views and plays the stream with the same VLC options as the
        /// constructor. IsNetDevicePlaying becomes true as soon as Play is called; a failed open
        /// arrives later through EncounteredError, whose handler calls StopNetDevice.
        /// </summary>
        public void StartNetDevice(Uri uri, bool bIsMute = false)
        {
            _videoElement.Visibility = Visibility.Collapsed;
            _previewContainer.Visibility = Visibility.Collapsed;

            _vlcPlayerContainer.Visibility = Visibility.Visible;
            _vlcPlayer.SourceProvider.MediaPlayer.Play(uri, new string[] { "--network-caching=200", "--drop-late-frames", "--rtsp-frame-buffer-size=900000"});
            
            IsNetDevicePlaying = true;
        }

        /// <summary>
        /// The container is collapsed at once on the caller's thread, but Stop runs on a worker
        /// task, so this returns before the player has stopped. The Stopped event then reaches
        /// MediaPlayer_Stopped.
        /// </summary>
        public void StopNetDevice()
        {
            _vlcPlayerContainer.Visibility = Visibility.Collapsed;

            Task t = new Task(() =>
            {
                _vlcPlayer.SourceProvider.MediaPlayer.Stop();
                IsNetDevicePlaying = false;
            });
            t.Start();
        }
        /// <summary>
        /// Acts only while a stream is marked as playing. Disposing the control releases the player
        /// created in the constructor, and no other method here creates a new one.
        /// </summary>
        public void DisposeNetDevice()
        {
            if (IsNetDevicePlaying)
            {
                _vlcPlayerContainer.Visibility = Visibility.Collapsed;
                
                _vlcPlayer.Dispose();
            }
        }
        public delegate void TakeSnapshotCompleted(string fileName);
        public event TakeSnapshotCompleted OnTakeSnapshotCompleted;

        /// <summary>
        /// 截取RTSP截图
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool SaveNetDeviceCaptureImage(string filePath)
        {
            _vlcPlayer.SourceProvider.MediaPlayer.TakeSnapshot(new FileInfo(filePath));
            return true;
        }

        public delegate void MediaPlayerInterruptEvent();
        /// <summary>
        /// video player interrupt
        /// </summary>
        public event MediaPlayerInterruptEvent OnMediaPlayerInterrupt;


        public delegate void MediaPlayerStoppedEvent();
        /// <summary>
        /// video player is stopped 
        /// </summary>
        public event MediaPlayerStoppedEvent OnMediaPlayerStopped;

        /// <summary>
        /// Any OnMediaPlayerStopped subscriber takes priority. An interruption is reported only
        /// when there is none and a recording is marked as running. Because the switch handler
        /// subscribes during record/play changes, those stops are never reported as interruptions.
        /// </summary>
        void MediaPlayer_Stopped(object sender, VlcMediaPlayerStoppedEventArgs e)
        {
            if (OnMediaPlayerStopped != null)
                OnMediaPlayerStopped();
            else if (this.IsNetDeviceRecording)
            {
                if (OnMediaPlayerInterrupt != null)
                    OnMediaPlayerInterrupt();
            }
        }

        /// <summary>
        /// Tells QDoCameraNode_OnMediaPlayerStopped that the next stop should restart playback with
        /// recording.
        /// </summary>
        public bool AboutToRecord { get; set; }

        /// <summary>
        /// Tells QDoCameraNode_OnMediaPlayerStopped that the next stop ends a recording and should
        /// restart plain playback.
        /// </summary>
        public bool AboutToPlay { get; set; }
        /// <summary>
        /// 可以开始录制
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="filePath"></param>
        public void StartNetDeviceCaptureVideo(Uri uri, string filePath)
        {
            if (!IsNetDeviceRecording)
            {
                if (IsNetDevicePlaying)
                {
                    OnMediaPlayerStopped += QDoCameraNode_OnMediaPlayerStopped;
                    AboutToRecord = true;
                    _rtspUri = uri;
                    _recordFilePath = filePath;
                    Task t = new Task(() =>
                    {
                        _vlcPlayer.SourceProvider.MediaPlayer.Stop();
                    });
                    t.Start();
                }
                else
                {
                    AboutToRecord = true;
                    _rtspUri = uri;
                    _recordFilePath = filePath;
                }
            }
        }

        public delegate void MediaReadyToRecord();

        public event MediaReadyToRecord OnMediaReadyToRecord;
        /// <summary>
        /// Called from the player's Stopped event. It unsubscribes first, so later stops do not run
        /// it again. Dispatcher.Invoke creates each DispatcherTimer on the UI thread, so its Tick
        /// runs there too.
        /// </summary>
        private void QDoCameraNode_OnMediaPlayerStopped()
        {
            if (AboutToRecord)
            {
                AboutToRecord = false;
                OnMediaPlayerStopped -= QDoCameraNode_OnMediaPlayerStopped;
                this.Dispatcher.Invoke(() =>
                {
                    DispatcherTimer dt = new DispatcherTimer();
                    // Waits one second after the stop before playing again.
                    dt.Interval = TimeSpan.FromSeconds(1);
                    dt.Tick += (a, c) =>
                    {
                        dt.Stop();
                        HasEncounteredError = false;
                        // Chain for VLC's stream output: audio is transcoded to AAC at 128 kbit/s,
                        // two channels, 44100 Hz, and subtitles are dropped. duplicate sends the
                        // stream both to an MP4 file and to the display, so the preview keeps
                        // running. Doubled braces are string.Format escapes; a path C:\rec\a.mp4
                        // yields dst='C:\rec\a.mp4'.
                        string option = string.Format(@":sout=#transcode{{acodec=mp4a,ab=128,channels=2,samplerate=44100,scodec=none}}:duplicate{{dst=std{{access=file,mux=mp4,dst='{0}'}},dst=display}}", _recordFilePath);
                        _vlcPlayer.SourceProvider.MediaPlayer.Play(_rtspUri,
                            "--network-caching=200",
                            "--drop-late-frames",
                            "--rtsp-frame-buffer-size=900000",
                            option);
                        if (OnMediaReadyToRecord != null)
                            OnMediaReadyToRecord();
                        // Marked as recording right after Play is called, not when VLC confirms
                        // the file output.
                        IsNetDeviceRecording = true;
                    };
                    dt.Start();
                });

            }
            else
            {
                // Ending a recording: the timer checks every second and keeps ticking while the
                // MP4 is still locked. Once FileIsUsed reports it free (or missing), it plays
                // again without the output option and raises OnMediaSaveCompletedEvent.
                if (AboutToPlay)
                {
                    AboutToPlay = false;
                    OnMediaPlayerStopped -= QDoCameraNode_OnMediaPlayerStopped;
                    this.Dispatcher.Invoke(() =>
                    {
                        DispatcherTimer dt = new DispatcherTimer();

                        dt.Interval = TimeSpan.FromSeconds(1);
                        dt.Tick += (a, c) =>
                        {
                            //Check if file is in use
                            if (!FileIsUsed(_recordFilePath))
                            {
                                dt.Stop();
                                HasEncounteredError = false;
                                // If it was already true, setting false and then true makes
                                // subscribers see a false/true pair around the restart.
                                IsNetDevicePlaying = false;
                                _vlcPlayer.SourceProvider.MediaPlayer.Play(_rtspUri, new string[] { "--network-caching=200", "--drop-late-frames", "--rtsp-frame-buffer-size=900000" });

                                if (OnMediaSaveCompletedEvent != null)
                                    OnMediaSaveCompletedEvent();

                                IsNetDevicePlaying = true;
                            }
                            
                        };
                        dt.Start();
                    });

                }
            }
        }

        public delegate void MediaSaveCompletedEvent();

        public event MediaSaveCompletedEvent OnMediaSaveCompletedEvent;

        /// <summary>
        /// Tries to open the file for read/write with no sharing. Any exception, including denied
        /// access, counts as "in use"; a missing file counts as free. For example, an MP4 VLC still
        /// writes gives true, and the same file after VLC closes it gives false.
        /// </summary>
        public static bool FileIsUsed(string fileFullName) 
        { 
            //Specify whether is used by default sign 
            bool isUsed = false; 
            //Judging is exist 
            if (!File.Exists(fileFullName)) 
            { 
                isUsed = false; 
            } 
            else 
            { 
                FileStream fileStream = null; 
                try 
                { 
                    //Judging whether used open 
                    fileStream = File.Open(fileFullName, FileMode.Open, FileAccess.ReadWrite, FileShare.None); 
                    isUsed = false; 
                } 
                catch (IOException) 
                { 
                    isUsed = true; 
                } 
                catch (Exception) 
                { 
                    isUsed = true; 
                } 
                finally 
                { 
                    //close resource 
                    if (fileStream != null) 
                        fileStream.Close(); 
                } 
            } 
            return isUsed; 
        } 
        /// <summary>
        /// Only acts while recording. It marks the next stop as a return to plain playback,
        /// subscribes the switch handler and stops the player on a worker task.
        /// IsNetDeviceRecording turns false on that task after Stop returns.
        /// </summary>
        public void StopNetDeviceCaptureVideo()
        {
            if (IsNetDeviceRecording)
            {
                AboutToPlay = true;
                OnMediaPlayerStopped += QDoCameraNode_OnMediaPlayerStopped;
                Task t = new Task(() =>
                {
                    _vlcPlayer.SourceProvider.MediaPlayer.Stop();
                    IsNetDeviceRecording = false;
                });
                t.Start();
            }
        }

        public void RotateNetDevice(int degree)
        {
        }

        /// <summary>
        /// Only stores the flag; MediaPlayer_TimeChanged applies it to the player on the next time
        /// update.
        /// </summary>
        public bool IsRtspMute
        {
            get
            {
                return _isRtspMute;
            }
            set
            {
                _isRtspMute = value;
            }
        }

        /// <summary>
        /// Same effect as setting IsRtspMute.
        /// </summary>
        public void SetNetDeviceMute(bool isMute)
        {
            _isRtspMute = isMute;
        }

        #endregion Camera Video Source

        #region Camera ControlButton

        /// <summary>
        /// Closes the capture element's media, unlike SetCameraPause, which only pauses it.
        /// </summary>
        public void Stop()
        {
            _videoElement.Close();
        }

        /// <summary>
        /// Resets the capture element and detaches its device.
        /// </summary>
        public void DisConnectVideo()
        {
            _videoElement.SetNull();
            _videoElement.VideoCaptureDevice = null;
        }

        /// <summary>
        /// Uses the point returned by GetCenter and passes it to ColorUtilities to read a colour.
        /// </summary>
        public System.Drawing.Color GetCenterPointColor()
        {
            var cp = GetCenter();
            return ColorUtilities.GetColorFromPoint(cp);
        }
        #endregion 
        #region Events

        /// <summary>
        /// Raised by UpdateCamera when the camera is absent.
        /// </summary>
        public event System.Action UnConnectedCameraEvent;

        /// <summary>
        /// Raised by UpdateCamera once a device is assigned, and by ReLoadVideo.
        /// </summary>
        public event System.Action ConnectedCameraEvent;

        /// <summary>
        /// Raised from the capture element's MediaOpened handler.
        /// </summary>
        public event System.Action ConnectingCameraEvent;
        void _videoElement_MediaEnded(object sender, RoutedEventArgs e)
        {
        }

        void _videoElement_MediaClosed(object sender, RoutedEventArgs e)
        {
        }

        void _videoElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            if (ConnectingCameraEvent != null)
            {
                ConnectingCameraEvent();
            }
        }

        /// <summary>
        /// Only logs the failure's message and stack trace; the views and device stay as they were.
        /// </summary>
        void _videoElement_MediaFailed(object sender, MediaFailedEventArgs e)
        {
            JalteVio.Common.LogService.Info(e.Exception.Message);
            JalteVio.Common.LogService.Info(e.Exception.StackTrace);
        }

        /// <summary>
        /// Removes this node from its parent's node collection.
        /// </summary>
        private void btnDeleteSelf_Click(object sender, RoutedEventArgs e)
        {
            this.Parent.Nodes.Remove(this);
        }

        public void HideDeleteButton()
        {
            btnDeleteSelf.Visibility = Visibility.Collapsed;
        }
        public void ShowDeleteButton()
        {
            btnDeleteSelf.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Carries no data, so subscribers cannot tell a VLC error from the end of the stream.
        /// </summary>
        public sealed class VlcEncounteredErrorEventArgs : EventArgs
        {
            public VlcEncounteredErrorEventArgs()
            {
            }
        }
        
        #endregion Events
    }
    #endregion
}
