/*
 * Dialog content for adjusting a DirectShow camera's gamma, saturation, sharpness and white
 * balance with sliders. The property descriptors are either read from the CameraDeviceManager
 * singleton or passed in by the caller. On Loaded, each slider gets its range and current value,
 * the starting values are recorded, and then change handlers are attached, so each later slider
 * move is written to the device at once. Cancel writes the recorded values back, OK raises
 * UpdatedDeviceInfoEvent, and Default moves the sliders to the descriptors' defaults and raises
 * UpdatedDeviceInfoEvent_2.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

using Zalverex.JalteVio.UI;
using Zalverex.JalteVio.Controls;

using DirectShowLib;
using static Zalverex.JalteVio.Controls.DeviceInfo;

namespace Zalverex.QCamera.Main.UserControls
{
    /// <summary>
    /// PropertiesUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class PropertiesUserControl : UserControl
    {
        IDialog _dlg = null;
        /// <summary>
        /// Holds one entry per slider in the fixed order gamma, saturation, sharpness, white
        /// balance, filled by UserControl_Loaded. Each entry is the starting Current value, or
        /// string.Empty when that property's Max equals its Min.
        /// </summary>
        List<object> _origParameterValues = new List<object>();

        /// <summary>
        /// The device that every Set call to CameraDeviceManager targets.
        /// </summary>
        DsDevice currentDevice = null;
        Gamma currentGamma = null;
        Saturation currentSaturation = null;
        Sharpness currentSharpness = null;
        WhiteBalance currentWhiteBalance = null;
        Brightness currentBrightness = null;
        Contrast currentContrast = null;

        public PropertiesUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised by OK before the dialog closes.
        /// </summary>
        public event Action UpdatedDeviceInfoEvent;
        /// <summary>
        /// Raised by Default after the sliders have been moved to their defaults.
        /// </summary>
        public event Action UpdatedDeviceInfoEvent_2;

        public PropertiesUserControl(IDialog dlg, DsDevice dev)
            : this()
        {
            _dlg = dlg;

            _dlg.DisplayTitle = "Properties";
            _dlg.SetContent(this);
            _dlg.BeforeClosed += new Action(_dlg_BeforeClosed);

            currentDevice = dev;
            // Queries each descriptor from the device once here; the sliders later read range and
            // value only from these objects.
            currentGamma = CameraDeviceManager.GetInstance().GetGammaInfo(currentDevice);
            currentSaturation = CameraDeviceManager.GetInstance().GetSaturationInfo(currentDevice);
            currentSharpness = CameraDeviceManager.GetInstance().GetSharpnessInfo(currentDevice);
            currentWhiteBalance = CameraDeviceManager.GetInstance().GetWhiteBalanceInfo(currentDevice);
            currentBrightness = CameraDeviceManager.GetInstance().GetBrightnessInfo(currentDevice);
            currentContrast = CameraDeviceManager.GetInstance().GetContrastInfo(currentDevice);
        }

        /// <summary>
        /// Uses the caller's descriptors as given; the device is not queried in this constructor.
        /// </summary>
        public PropertiesUserControl(IDialog dlg, DsDevice dev, Gamma g, Saturation s, Sharpness sh, WhiteBalance wb, Brightness bt, Contrast c)
            : this()
        {
            _dlg = dlg;

            _dlg.DisplayTitle = "Properties";
            _dlg.SetContent(this);
            _dlg.BeforeClosed += new Action(_dlg_BeforeClosed);

            currentDevice = dev;
            currentGamma = g;
            currentSaturation = s;
            currentSharpness = sh;
            currentWhiteBalance = wb;
            currentBrightness = bt;
            currentContrast = c;
        }

        void _dlg_BeforeClosed()
        {
        }

        public void InitDevicePropertyObjectInstance()
        {
        }

        /// <summary>
        /// Truncates the slider's double to int (3.7 becomes 3), writes it to the device, then
        /// copies it into the descriptor so Current matches what was sent. The other three handlers
        /// follow the same pattern.
        /// </summary>
        void _slSaturation_SliderValueChanged(double obj)
        {
            int value = (int)obj;
            CameraDeviceManager.GetInstance().SetSaturationInfo(currentDevice, value);
            currentSaturation.Current = value;
        }

        void _slSharpness_SliderValueChanged(double obj)
        {
            int value = (int)obj;
            CameraDeviceManager.GetInstance().SetSharpnessInfo(currentDevice, value);
            currentSharpness.Current = value;
        }

        void _slGamma_SliderValueChanged(double obj)
        {
            int value = (int)obj;
            CameraDeviceManager.GetInstance().SetGammaInfo(currentDevice, value);
            currentGamma.Current = value;
        }

        void _slWhiteBalance_SliderValueChanged(double obj)
        {
            int value = (int)obj;
            CameraDeviceManager.GetInstance().SetWhiteBalanceInfo(currentDevice, value);
            currentWhiteBalance.Current = value;
        }

        private void btnDefault_Click(object sender, RoutedEventArgs e)
        {
            DefaultCameraParemater();
            if (UpdatedDeviceInfoEvent_2 != null)
                UpdatedDeviceInfoEvent_2();
        }

        private void _btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Writes the values recorded at load back before closing, so slider moves made in this
            // dialog are undone on the device.
            ResetCameraParemater();
            (_dlg as Window).Close();
        }

        private void _btnOK_Click(object sender, RoutedEventArgs e)
        {
            // OK writes nothing itself; the device already holds whatever the sliders sent.
            if (UpdatedDeviceInfoEvent != null)
                UpdatedDeviceInfoEvent();

            (_dlg as Window).Close();
        }

        private void ResetCameraParemater()
        {
            // Index 0 is gamma, matching the order in which UserControl_Loaded adds entries. An
            // empty-string marker means the slider was disabled and nothing is restored. Calling
            // this before Loaded has filled the list throws ArgumentOutOfRangeException.
            if (_origParameterValues[0].ToString() != string.Empty)
            {
                // The descriptor is restored first, and its Current is then sent to the device.
                currentGamma.Current = (int)_origParameterValues[0];
                CameraDeviceManager.GetInstance().SetGammaInfo(currentDevice, currentGamma.Current);
            }
            if (_origParameterValues[1].ToString() != string.Empty)
            {
                currentSaturation.Current = (int)_origParameterValues[1];
                CameraDeviceManager.GetInstance().SetSaturationInfo(currentDevice, currentSaturation.Current);
            }
            if (_origParameterValues[2].ToString() != string.Empty)
            {
                currentSharpness.Current = (int)_origParameterValues[2];
                CameraDeviceManager.GetInstance().SetSharpnessInfo(currentDevice, currentSharpness.Current);
            }
            if (_origParameterValues[3].ToString() != string.Empty)
            {
                currentWhiteBalance.Current = (int)_origParameterValues[3];
                CameraDeviceManager.GetInstance().SetWhiteBalanceInfo(currentDevice, currentWhiteBalance.Current);
            }
        }

        private void DefaultCameraParemater()
        {
            // Sets only slider values from each descriptor's Default; neither the descriptors nor
            // the device are written directly here.
            _slGamma.SliderValue = currentGamma.Default;
            _slSaturation.SliderValue = currentSaturation.Default;
            _slSharpness.SliderValue = currentSharpness.Default;
            _slWhiteBalance.SliderValue = currentWhiteBalance.Default;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Max equal to Min (for example 0 to 0) leaves no range, so the slider is disabled and
            // an empty marker keeps the list positions aligned with ResetCameraParemater.
            if (currentGamma.Max == currentGamma.Min)
            {
                _slGamma.IsEnabled = false;
                _origParameterValues.Add(string.Empty);
            }
            else
            {
                _slGamma.SliderMaxValue = currentGamma.Max;
                _slGamma.SliderMinValue = currentGamma.Min;
                _slGamma.SliderValue = currentGamma.Current;
                _origParameterValues.Add(currentGamma.Current);
            }
            if (currentSaturation.Max == currentSaturation.Min)
            {
                _slSaturation.IsEnabled = false;
                _origParameterValues.Add(string.Empty);
            }
            else
            {
                _slSaturation.SliderMaxValue = currentSaturation.Max;
                _slSaturation.SliderMinValue = currentSaturation.Min;
                _slSaturation.SliderValue = currentSaturation.Current;
                _origParameterValues.Add(currentSaturation.Current);
            }
            if (currentSharpness.Max == currentSharpness.Min)
            {
                _slSharpness.IsEnabled = false;
                _origParameterValues.Add(string.Empty);
            }
            else
            {
                _slSharpness.SliderMaxValue = currentSharpness.Max;
                _slSharpness.SliderMinValue = currentSharpness.Min;
                _slSharpness.SliderValue = currentSharpness.Current;
                _origParameterValues.Add(currentSharpness.Current);
            }
            if (currentWhiteBalance.Max == currentWhiteBalance.Min)
            {
                _slWhiteBalance.IsEnabled = false;
                _origParameterValues.Add(string.Empty);
            }
            else
            {
                _slWhiteBalance.SliderMaxValue = currentWhiteBalance.Max;
                _slWhiteBalance.SliderMinValue = currentWhiteBalance.Min;
                _slWhiteBalance.SliderValue = currentWhiteBalance.Current;
                _origParameterValues.Add(currentWhiteBalance.Current);
            }

            // Handlers are attached only after the initial slider values are assigned, so those
            // assignments never reach the handlers.
            _slSaturation.SliderValueChanged += new Action<double>(_slSaturation_SliderValueChanged);
            _slSharpness.SliderValueChanged += new Action<double>(_slSharpness_SliderValueChanged);
            _slWhiteBalance.SliderValueChanged += new Action<double>(_slWhiteBalance_SliderValueChanged);
            _slGamma.SliderValueChanged += new Action<double>(_slGamma_SliderValueChanged);
        }
    }
}
