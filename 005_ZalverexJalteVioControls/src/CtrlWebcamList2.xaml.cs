/*
 * Shows the camera devices from CameraDeviceManager in a list box and reports the user's choice.
 * LoadDevice fills the list, selects the first entry and shows a localized no-camera message when
 * the list is empty. The Loaded handler then reselects the device whose name was assigned through
 * SelectdWebcam, falling back to the first. LoadDevice has to run before the control loads for
 * that reselection to see any items. Reading SelectdWebcam or SelectedWebcamPath also copies the
 * selected item into SelectDevice.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Zalverex.JalteVio.Common;

namespace Zalverex.JalteVio.Controls
{
	/// <summary>
	/// 摄像头设备选择界面。
	/// </summary>
    public partial class CtrlWebcamList2 : UserControl
    {
        string selectedWebcam;
		/// <summary>
		/// 选择的摄像头设备
		/// </summary>
        public DirectShowLib.DsDevice SelectDevice
        {
            get;
            set;
        }
		/// <summary>
		/// 选择的摄像头设备的名称
		/// </summary>
        public string SelectdWebcam
        {
            get
            {
                // Returns the empty string and leaves SelectDevice untouched when nothing is
                // selected.
                if (lbxCameraDevices.SelectedItem != null)
                {
                    SelectDevice = lbxCameraDevices.SelectedItem as DirectShowLib.DsDevice;
                    return (lbxCameraDevices.SelectedItem as DirectShowLib.DsDevice).Name;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                selectedWebcam = value;
            }
        }
        public string SelectedWebcamPath
        {
            get
            {
                if (lbxCameraDevices.SelectedItem != null)
                {
                    SelectDevice = lbxCameraDevices.SelectedItem as DirectShowLib.DsDevice;
                    return (lbxCameraDevices.SelectedItem as DirectShowLib.DsDevice).DevicePath;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        /// <summary>
        /// Bound as the list box's ItemsSource; LoadDevice replaces it with a new list on each
        /// call.
        /// </summary>
        List<DirectShowLib.DsDevice> DList = new List<DirectShowLib.DsDevice>();
		/// <summary>
		/// 摄像头设备选择界面。
		/// </summary>
        public CtrlWebcamList2()
        {
            InitializeComponent();

           
        }
        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (lbxCameraDevices.Items.Count == 0)
            {
                tbkMessage.Visibility = System.Windows.Visibility.Visible;
                return;
            }
            // Matches by display name against the value stored through the SelectdWebcam setter;
            // for example, with items named A and B and a stored B, index 1 is selected.
            for (int i = 0; i < lbxCameraDevices.Items.Count; i++)
            {
                if ((lbxCameraDevices.Items[i] as DirectShowLib.DsDevice).Name == selectedWebcam)
                {
                    lbxCameraDevices.SelectedIndex = i;
                    return;
                }
            }
            lbxCameraDevices.SelectedIndex = 0;
           
        }
		/// <summary>
		/// 加载
		/// </summary>
        public bool LoadDevice(DirectShowLib.DsDevice currentDevice)
        {

            CameraDeviceManager.GetAllAvailableWebcamName(currentDevice);
            DList.Clear();
            DList = CameraDeviceManager.GetAllAvailableCameraDevice(currentDevice);
            this.lbxCameraDevices.ItemsSource = DList;
            this.lbxCameraDevices.DisplayMemberPath = "Name";
            this.lbxCameraDevices.SelectedValuePath = "DevicePath";
            this.lbxCameraDevices.SelectedIndex = 0;
            this.tbkMessage.Text = ResService.GetString("STR_THERE_ISNOT_ANYONE_WEBCAMERA");
            this.tbkMessage.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            
            // Returns true when at least one device was found; otherwise the message stays visible
            // and the caller gets false.
            if (DList.Count > 0)
            {
                tbkMessage.Visibility = System.Windows.Visibility.Collapsed;
                return true;
            }
            tbkMessage.Visibility = System.Windows.Visibility.Visible;
            return false;
           

        }


    }
}
