using MindFusion.Diagramming.Wpf;
using Zalverex.JalteVio.Controls;
using Zalverex.QCamera.Main.WindowUI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Zalverex.QCamera.Main
{
    /// <summary>
    /// WebCamUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class WebCamUserControl : UserControl
    {
        /// <summary>
        /// Drop is enabled here so other panels can be dropped onto this camera panel, which hands
        /// them to MulWindowHelper.
        /// </summary>
        public WebCamUserControl()
        {
            InitializeComponent();

            this.AllowDrop = true;

            this.Drop += new DragEventHandler(WebCamUserControl_Drop);
            this.SizeChanged += new SizeChangedEventHandler(WebCamUserControl_SizeChanged);
            this.Loaded += new RoutedEventHandler(WebCamUserControl_Loaded);
        }

        void WebCamUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // ActualWidth is only known after layout, so the image grid is sized on Loaded rather
            // than in the constructor.
            imgGrid.Width = ActualWidth;
        }

        void WebCamUserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (webcamnode != null)
            {
                // Keeps the camera node's bounds equal to the control's new size. Resizes before
                // webcamnode exists are skipped.
                webcamnode.Bounds = new Rect(new Point(0, 0), e.NewSize);
            }
        }

        void WebCamUserControl_Drop(object sender, DragEventArgs e)
        {
            DataObject dataObject = e.Data as DataObject;
            UserControl uc = null;

            // Only media, document or diagram panels are accepted. The first type found wins, and
            // any other payload is ignored.
            if (dataObject.GetDataPresent(typeof(MediaUserControl)))
            {
                uc = dataObject.GetData(typeof(MediaUserControl)) as MediaUserControl;
            }
            else if (dataObject.GetDataPresent(typeof(DocumentUserControl)))
            {
                uc = dataObject.GetData(typeof(DocumentUserControl)) as DocumentUserControl;
            }
            else if (dataObject.GetDataPresent(typeof(DiagramPanel)))
            {
                uc = dataObject.GetData(typeof(DiagramPanel)) as DiagramPanel;
            }

            if (uc != null)
            {
                MulWindowHelper.DragDrop(this, uc);
            }
        }

        private void imgDrag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The control passes itself as the drag data, so the target's drop handler receives
            // this panel.
            DragDrop.DoDragDrop(this, this, DragDropEffects.Move);
        }

        private void imgCapture_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            WebCameraUI webcamelistUi = new WebCameraUI();
            // Preselects the camera now shown, if one has a name.
            if (webcamnode.CameraDisplayName != null)
            {
                webcamelistUi.SelectedCameraName = webcamnode.CameraDisplayName;
            }
            webcamelistUi.SelectedEvent += new Action<string>(webcamelistUi_SelectedEvent);
            webcamelistUi.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            webcamelistUi.Owner = Application.Current.MainWindow as MainWindow;
            webcamelistUi.ShowDialog();
        }

        private void imgRemove_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (Application.Current.MainWindow as MainWindow).RemoveUserControl(this, false);
        }

        private void webcamelistUi_SelectedEvent(string selecteWebCam)
        {
            // A null selection means no camera was chosen, so the current camera is kept.
            if (selecteWebCam != null)
            {
                webcamnode.UpdateCamera(selecteWebCam, true);
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragDrop.DoDragDrop(this, this, DragDropEffects.Move);
        }
    }
}
