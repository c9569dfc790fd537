/*
 * Binds one camera's focus to a slider, a read-only value box and an auto/manual toggle. The
 * constructor leaves these disabled on a 0–100 placeholder range. InitData then loads the device's
 * range, step, current value and auto state through CameraDeviceManager. Slider moves send manual
 * values. Both the toggle and CallFocusAction switch between the auto call without a value and
 * resending the number shown in the box.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DirectShowLib;
using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.Controls;
using static Zalverex.JalteVio.Controls.DeviceInfo;


namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// UCFocus.xaml 的交互逻辑
    /// </summary>
    public partial class UCFocus : UserControl
    {
        #region Initialize

        public UCFocus()
        {
            InitializeComponent();

            //Initial Uncenter
            sliderFocus.IsEnabled = false;
            // This range is a placeholder only; InitData replaces it with the device's own values.
            sliderFocus.Minimum = 0;
            sliderFocus.Maximum = 100;
            sliderFocus.SmallChange = 1;
            sliderFocus.Value = 0;

            txtFocus.IsReadOnly = true;
            txtFocus.IsEnabled = false;
            txtFocus.Text = "0";

            tbtnFocusAuto.IsEnabled = false;
            tbtnFocusAuto.IsChecked = false;

            InitText();
        }

        private void InitText()
        {
            tbtnFocusAuto.Content = ResService.GetString("AUTO");
        }

        public void ReLoadText()
        {
            // Without a loaded focus object, the toggle keeps the AUTO label set by InitText.
            if (focus != null)
            {
                if (focus.ChkAutoChecked)
                {
                    tbtnFocusAuto.Content = ResService.GetString("AUTO");
                }
                else
                {
                    tbtnFocusAuto.Content = ResService.GetString("MANUAL");
                }
            }
        }
        #endregion

        #region setting

        #region member variable
        private DsDevice device;
        private Focus focus;
        #endregion

        #region Control Event
        private void sliderFocus_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Convert.ToInt32 rounds to the nearest integer with ties going to even, so 10.5 shows
            // and sends 10 and 11.5 sends 12.
            txtFocus.Text = Convert.ToInt32(e.NewValue).ToString();

            CameraDeviceManager.GetInstance().SetFocusInfo(device, Convert.ToInt32(e.NewValue));
        }

        #endregion

        public void InitData(DsDevice device)
        {
            this.device = device;
            // Only the slider handler is detached, so filling its range and value does not write
            // them back to the device. The toggle reacts only to Click, which assigning IsChecked
            // does not raise.
            sliderFocus.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(sliderFocus_ValueChanged);

            focus = CameraDeviceManager.GetInstance().GetFocusInfo(device);
            sliderFocus.IsEnabled = focus.SlideEnable;
            sliderFocus.Minimum = focus.Min;
            sliderFocus.Maximum = focus.Max;
            sliderFocus.SmallChange = focus.Step;
            sliderFocus.Value = focus.Current;

            txtFocus.IsEnabled = false;
            txtFocus.Text = focus.Current.ToString();

            sliderFocus.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sliderFocus_ValueChanged);

            tbtnFocusAuto.IsEnabled = focus.ChkAutoEnable;
            tbtnFocusAuto.IsChecked = focus.ChkAutoChecked;
            if (focus.ChkAutoChecked)
            {
                tbtnFocusAuto.Content = ResService.GetString("AUTO");
            }
            else
            {
                tbtnFocusAuto.Content = ResService.GetString("MANUAL"); ;
            }
        }

        private void tbtnFocusAuto_Click(object sender, RoutedEventArgs e)
        {
            // Click runs after the toggle has changed, so true means the user has just chosen
            // auto.
            if (tbtnFocusAuto.IsChecked == true)
            {
                tbtnFocusAuto.Content = ResService.GetString("AUTO");
                sliderFocus.IsEnabled = false;
                CameraDeviceManager.GetInstance().SetFocusInfo(device);
            }
            else
            {
                tbtnFocusAuto.Content = ResService.GetString("MANUAL");
                sliderFocus.IsEnabled = true;
                // Manual mode resumes from the number last written into the box by the slider
                // handler or by InitData.
                CameraDeviceManager.GetInstance().SetFocusInfo(device, Convert.ToInt32(txtFocus.Text));
            }
        }

        /// <summary>
        /// Flips the mode based on the toggle's current state. Expects InitData to have run
        /// first, so that a device is set.
        /// </summary>
        public void CallFocusAction()
        {
            // Setting IsChecked in code raises no Click, so this method performs the label, slider
            // and device steps itself for the opposite state.
            if (tbtnFocusAuto.IsChecked == true)
            {
                tbtnFocusAuto.IsChecked = false;
                tbtnFocusAuto.Content = ResService.GetString("MANUAL");
                sliderFocus.IsEnabled = true;
                CameraDeviceManager.GetInstance().SetFocusInfo(device, Convert.ToInt32(txtFocus.Text));
            }
            else
            {
                tbtnFocusAuto.IsChecked = true;
                tbtnFocusAuto.Content = ResService.GetString("AUTO");
                sliderFocus.IsEnabled = false;
                CameraDeviceManager.GetInstance().SetFocusInfo(device);
            }
        }
        #endregion
    }
}
