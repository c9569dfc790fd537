using System;
using System.Windows;
using System.Windows.Controls;
using DirectShowLib;
using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.UI;

namespace Zalverex.QCamera.Main
{
    /// <summary>
    /// Picks the web camera for the picture-in-picture node from the camera list (CtrlWebcamList2,
    /// which leaves out the document camera in use). OK hands the chosen name and device to
    /// SelectedWebCamera and closes the dialog, Cancel only closes it.
    /// </summary>
    public partial class WebCameraDeviceUserControl : UserControl
    {
        private readonly QDialog dialog;

        public event Action<string, DsDevice> SelectedWebCamera;

        public WebCameraDeviceUserControl(QDialog dlg, DsDevice docCameraDevice)
        {
            InitializeComponent();
            dialog = dlg;
            dialog.DisplayTitle = ResService.GetString("INSERT_CAMERA_DEVICES");
            dialog.SetContent(this);
            btnOK.Content = ResService.GetString("OK");
            btnCancel.Content = ResService.GetString("CANCLE");
            btnOK.IsEnabled = ctrlWebcam.LoadDevice(docCameraDevice);
        }

        /// <summary>Preselects the camera the node already shows, when it is listed.</summary>
        public string SelWebCameraName
        {
            set { ctrlWebcam.SelectdWebcam = value; }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Reading SelectdWebcam also sets SelectDevice.
            string name = ctrlWebcam.SelectdWebcam;
            if (SelectedWebCamera != null)
            {
                SelectedWebCamera(name, ctrlWebcam.SelectDevice);
            }
            dialog.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            dialog.Close();
        }
    }
}
