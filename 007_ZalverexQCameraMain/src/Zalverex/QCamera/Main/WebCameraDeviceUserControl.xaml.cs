using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DirectShowLib;
using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.Controls;
using Zalverex.JalteVio.UI;

namespace Zalverex.QCamera.Main
{
    /// <summary>
    /// Picks the web camera for the picture-in-picture node. The document camera in use is left
    /// out of the list; OK hands the chosen name and device to SelectedWebCamera and closes the
    /// dialog, Cancel only closes it.
    /// </summary>
    public partial class WebCameraDeviceUserControl : UserControl
    {
        private readonly QDialog dialog;
        private readonly DsDevice[] devices;

        public event Action<string, DsDevice> SelectedWebCamera;

        public WebCameraDeviceUserControl(QDialog dlg, DsDevice docCameraDevice)
        {
            InitializeComponent();
            dialog = dlg;
            dialog.DisplayTitle = ResService.GetString("INSERT_CAMERA_DEVICES");
            dialog.SetContent(this);
            btnOK.Content = ResService.GetString("OK");
            btnCancel.Content = ResService.GetString("CANCLE");
            devices = CameraDeviceManager.GetAllAvailableCameraDevice(docCameraDevice).ToArray();
            cmbDevice.ItemsSource = devices;
            if (devices.Length > 0)
            {
                cmbDevice.SelectedIndex = 0;
            }
        }

        /// <summary>Preselects the camera the node already shows, when it is listed.</summary>
        public string SelWebCameraName
        {
            set
            {
                DsDevice device = devices.FirstOrDefault(d => d.Name == value);
                if (device != null)
                {
                    cmbDevice.SelectedItem = device;
                }
            }
        }

        private void cmbDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnOK.IsEnabled = cmbDevice.SelectedItem != null;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DsDevice device = cmbDevice.SelectedItem as DsDevice;
            if (SelectedWebCamera != null)
            {
                SelectedWebCamera(device.Name, device);
            }
            dialog.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            dialog.Close();
        }
    }
}
