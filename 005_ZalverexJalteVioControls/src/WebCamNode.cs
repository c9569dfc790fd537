/*
 * Defines a diagram node that shows a live camera view through a DoCamara child in its template
 * and exposes camera settings as properties that raise change notifications. The static
 * constructor keys the default style to this type so its own template style is applied. The
 * instance constructor then looks up the child named CtrlDoCamera, and the camera methods Stop,
 * UpdateWebcam, UpdateCamera, ReLoadVideo and IsExist all forward to that child. Zoom, focus,
 * contrast, brightness, size, the property-page flag and the image paths raise PropertyChanged
 * under their own names whenever they are set, so bindings in the template can follow them.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MindFusion.Diagramming.Wpf;
using DirectShowLib;
using Zalverex.JalteVio.Common;

// Spec:Diagram编辑控件:webcam绕机节点;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// 摄像机图形控件
    /// </summary>
    public class WebCamNode : TemplatedNode, InplaceEditable, INotifyPropertyChanged
    {
        /// <summary>
        /// Looked up once in the constructor and never reassigned. Every forwarding method below
        /// calls it directly.
        /// </summary>
        private DoCamara doCamera;
        public DirectShowLib.DsDevice Device { get; set; }
        private string _cameraDisplayName;

        /// <summary>
        /// Unlike the other settings, its setter raises no PropertyChanged, so bindings will not
        /// see later changes.
        /// </summary>
        public string CameraDisplayName
        {
            get { return _cameraDisplayName; }
            set { _cameraDisplayName = value; }
        }

        private string _titleImagePath;

        public string TitleImagePath
        {
            get { return _titleImagePath; }
            set 
            {
                _titleImagePath = value;
                OnPropertyChanged("TitleImagePath");
            }
        }

        private string _splitImagePath;

        public string SplitImagePath
        {
            get { return _splitImagePath; }
            set 
            
            {
                _splitImagePath = value;
                OnPropertyChanged("SplitImagePath");
            }
        }

        static WebCamNode()
        {
            // Without this override the node would use the base type's default style instead of
            // one keyed to WebCamNode.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(WebCamNode),
              new FrameworkPropertyMetadata(typeof(WebCamNode)));
        }

        public WebCamNode()
        {
            doCamera = VisualTreeHelperExtension.FindFirstVisualChild<DoCamara>(this,"CtrlDoCamera");
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the camera lookup has already run
        /// before the size is set. Each of the two setters raises PropertyChanged.
        /// </summary>
        public WebCamNode(double width, double height)
            : this()
        {
            CameraWidth = width;
            CameraHeight = height;
        }

        public void Stop()
        {
            doCamera.Stop();
        }
        public void UpdateWebcam(string webcamName)
        {
            doCamera.UpdateCamera(webcamName);
        }

        /// <summary>
        /// Passes the device and the requested frame size straight to the camera child.
        /// </summary>
        public void ReLoadVideo(DsDevice device, int width,int height)
        {
            doCamera.ReLoadVideo(device, width, height);
        }


        /// <summary>
        /// Returns a zero-size rectangle at the mouse position, so in-place editing is anchored at
        /// the click point.
        /// </summary>
        public Rect GetEditRect(Point mousePosition)
        {
            return new Rect(mousePosition, new Size(0, 0));
        }

        private double _cameraZoom;

        public double CameraZoom
        {
            get { return _cameraZoom; }
            set 
            {
                _cameraZoom = value;
                OnPropertyChanged("CameraZoom");
            }
        }
        private double _cameraFocus;

        public double CameraFocus
        {
            get { return _cameraFocus; }
            set 
            {
                _cameraFocus = value;
                OnPropertyChanged("CameraFocus");
            }
        }

        /// <summary>
        /// Contrast starts at 1, while zoom, focus, brightness and size start at 0.
        /// </summary>
        private double _cameraContrast = 1;

        public double CameraContrast
        {
            get { return _cameraContrast; }
            set 
            {
                _cameraContrast = value;
                OnPropertyChanged("CameraContrast");
            }
        }
        private double _cameraBrightness;

        public double CameraBrightness
        {
            get { return _cameraBrightness; }
            set 
            {
                _cameraBrightness = value;
                OnPropertyChanged("CameraBrightness");
            }
        }
        private double _cameraWidth;

        public double CameraWidth
        {
            get { return _cameraWidth; }
            set 
            {
                _cameraWidth = value;
                OnPropertyChanged("CameraWidth");
            }
        }
        private double _cameraHeight;

        public double CameraHeight
        {
            get { return _cameraHeight; }
            set 
            {
                _cameraHeight = value;
                OnPropertyChanged("CameraHeight");
            }
        }

        private bool _cameraShowPropertyPage;

        public bool CameraShowPropertyPage
        {
            get { return _cameraShowPropertyPage; }
            set
            {
                _cameraShowPropertyPage = value;
                OnPropertyChanged("CameraShowPropertyPage");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        public void UpdateCamera(string cameraName)
        {
            doCamera.UpdateCamera(cameraName);
        }

        /// <summary>
        /// Reports whether the camera child currently has a camera open.
        /// </summary>
        public bool IsExist()
        {
            return doCamera.IsOpenedCamera();
        }
    }
}
