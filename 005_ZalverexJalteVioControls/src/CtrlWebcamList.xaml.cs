/*
 * Lists the capture devices reported by CameraDeviceManager in a combo box and drives the
 * videoElement preview from the selection. The constructor binds the list and selects the first
 * entry before hooking SelectionChanged, so that first selection does not reach videoElement.
 * Later picks assign the device directly, and UpdateVideo clears the element, reassigns the
 * current device and starts playback. SelectdWebcam reads the name from the combo box's selected
 * item.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Zalverex.JalteVio.Controls
{
	/// <summary>
	///采集设备选择界面
	/// </summary>
    public partial class CtrlWebcamList : UserControl
    {
        string selectedWebcam;
		/// <summary>
        ///当前选择的采集设备 
        /// </summary>
        public string SelectdWebcam
        {
            get
            {
                // Returns the selected DsDevice's Name, or an empty string when nothing is
                // selected.
                if (cbxWebcamDevices.SelectedItem != null)
                {
                    return (cbxWebcamDevices.SelectedItem as DirectShowLib.DsDevice).Name;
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
        /// <summary>
        /// 采集设备选择界面
        /// </summary>
        public CtrlWebcamList()
        {
            InitializeComponent();
            List<DirectShowLib.DsDevice> sourceCameraDeviceList = CameraDeviceManager.GetAllAvailableCameraDevice().ToList<DirectShowLib.DsDevice>();
            this.cbxWebcamDevices.ItemsSource = sourceCameraDeviceList;
            this.cbxWebcamDevices.DisplayMemberPath = "Name";
            this.cbxWebcamDevices.SelectedIndex = 0;
            // Subscribed only after SelectedIndex is set, so the initial selection does not assign
            // a device; UpdateVideo is what starts the first preview.
            cbxWebcamDevices.SelectionChanged += new SelectionChangedEventHandler(cbxWebcamDevices_SelectionChanged);

        }

        void cbxWebcamDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.videoElement.VideoCaptureDevice = (DirectShowLib.DsDevice)cbxWebcamDevices.Items[cbxWebcamDevices.SelectedIndex];
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            
        }
        /// <summary>
        /// 更新video标签
        /// </summary>
        public void UpdateVideo()
        {
            // Detaches the current device first, then, if one is selected, assigns it again and
            // starts playback.
            this.videoElement.SetNull();
            if (cbxWebcamDevices.SelectedIndex < 0)
            {
                return;
            }
            this.videoElement.VideoCaptureDevice = (DirectShowLib.DsDevice)cbxWebcamDevices.Items[cbxWebcamDevices.SelectedIndex];
            this.videoElement.Play();
           
        }

    }
}
