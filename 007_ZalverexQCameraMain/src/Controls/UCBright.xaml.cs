/*
 * Binds one camera's brightness to a slider, a read-only value box, an auto checkbox, an
 * auto/manual toggle and a reset button. The constructor leaves every control disabled on a 0–100
 * placeholder range. InitData must then run with a device, and it loads that device's range, step,
 * current value and auto state from CameraDeviceManager. After that, each user action writes
 * straight back through the same manager. Slider moves send a manual value, choosing auto makes
 * the call without a value, and leaving auto resends the number shown in the box. ReLoadText
 * refreshes the localized labels and picks the toggle's wording from the last loaded auto state.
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
    /// UCBright.xaml 的交互逻辑
    /// </summary>
    public partial class UCBright : UserControl
    {
        #region Initialize

        public UCBright()
        {
            InitializeComponent();

            //Initial Uncenter
            sliderBright.IsEnabled = false;
            // This range is a placeholder only; InitData replaces min, max, step and value with
            // the device's own.
            sliderBright.Minimum = 0;
            sliderBright.Maximum = 100;
            sliderBright.SmallChange = 1;
            sliderBright.Value = 0;

            txtBright.IsReadOnly = true;
            txtBright.IsEnabled = false;
            txtBright.Text = "0";

            chbBrightAuto.IsEnabled = false;
            chbBrightAuto.IsChecked = false;

            tbtnBrightAuto.IsEnabled = false;
            tbtnBrightAuto.IsChecked = false;

            InitText();
        }

        private void InitText()
        {
            chbBrightAuto.Content = ResService.GetString("AUTO");
            // The toggle starts labelled AUTO here; InitData and ReLoadText relabel it MANUAL when
            // the loaded state is not auto.
            tbtnBrightAuto.Content = ResService.GetString("AUTO");
            tbtnBrightReset.Content = ResService.GetString("RESET");
        }

        public void SetManualOnlyUI(bool bManualOnly)
        {
            // Only the two auto controls are hidden or shown; the slider, box and reset button are
            // left as they are.
            if (bManualOnly)
            {
                chbBrightAuto.Visibility = Visibility.Collapsed;
                tbtnBrightAuto.Visibility = Visibility.Collapsed;
            }
            else
            {
                chbBrightAuto.Visibility = Visibility.Visible;
                tbtnBrightAuto.Visibility = Visibility.Visible;
            }
        }

        public void ReLoadText()
        {
            // Before InitData has run there is no loaded state, so the toggle keeps its current
            // label and only the reset label is refreshed.
            if (bright != null)
            {
                // The wording comes from the auto flag captured by the last InitData; clicks on
                // the toggle do not change that object in this class.
                if (bright.ChkAutoChecked)
                {
                    tbtnBrightAuto.Content = ResService.GetString("AUTO");
                }
                else
                {
                    tbtnBrightAuto.Content = ResService.GetString("MANUAL");
                }
            }
            tbtnBrightReset.Content = ResService.GetString("RESET");
        }
        #endregion

        #region setting

        #region member variable
        private DsDevice device;
        private Brightness bright;
        #endregion

        #region Control Event
        private void sliderBright_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Convert.ToInt32 rounds a fractional slider value to the nearest integer, with ties
            // going to even, so 42.5 shows and sends 42 and 43.5 sends 44. The box and the device
            // always receive the same number.
            txtBright.Text = Convert.ToInt32(e.NewValue).ToString();

            CameraDeviceManager.GetInstance().SetBrightnessInfo(device, Convert.ToInt32(e.NewValue));
        }

        private void chbBrightAuto_Checked(object sender, RoutedEventArgs e)
        {
            // Auto mode locks the slider; the overload without a value is the one used to hand
            // control back to the camera.
            sliderBright.IsEnabled = false;

            CameraDeviceManager.GetInstance().SetBrightnessInfo(device);
        }

        private void chbBrightAuto_Unchecked(object sender, RoutedEventArgs e)
        {
            sliderBright.IsEnabled = true;

            // Leaving auto resends the last shown value; the box is read-only and is only ever
            // filled by this code with integer strings.
            CameraDeviceManager.GetInstance().SetBrightnessInfo(device, Convert.ToInt32(txtBright.Text));
        }
        #endregion

        public void InitData(DsDevice device)
        {
            this.device = device;
            // The handlers are detached while the controls are filled, so setting Minimum,
            // Maximum, Value and IsChecked below does not fire them and write the just-read values
            // back to the device.
            sliderBright.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(sliderBright_ValueChanged);
            chbBrightAuto.Checked -= new RoutedEventHandler(chbBrightAuto_Checked);
            chbBrightAuto.Unchecked -= new RoutedEventHandler(chbBrightAuto_Unchecked);

            bright = CameraDeviceManager.GetInstance().GetBrightnessInfo(device);
            sliderBright.IsEnabled = bright.SlideEnable;
            sliderBright.Minimum = bright.Min;
            sliderBright.Maximum = bright.Max;
            sliderBright.SmallChange = bright.Step;
            sliderBright.Value = bright.Current;

            txtBright.IsEnabled = false;
            txtBright.Text = bright.Current.ToString();

            chbBrightAuto.IsEnabled = bright.ChkAutoEnable;
            chbBrightAuto.IsChecked = bright.ChkAutoChecked;

            sliderBright.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sliderBright_ValueChanged);
            chbBrightAuto.Checked += new RoutedEventHandler(chbBrightAuto_Checked);
            chbBrightAuto.Unchecked += new RoutedEventHandler(chbBrightAuto_Unchecked);

            // The toggle is set after the handlers are reattached. WPF raises its Click handler
            // only for user clicks, not when IsChecked is assigned.
            tbtnBrightAuto.IsEnabled = bright.ChkAutoEnable;
            tbtnBrightAuto.IsChecked = bright.ChkAutoChecked;
            if (bright.ChkAutoChecked)
            {
                tbtnBrightAuto.Content = ResService.GetString("AUTO");
            }
            else
            {
                tbtnBrightAuto.Content = ResService.GetString("MANUAL"); ;
            }
        }

        private void tbtnBrightAuto_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked already holds the new state when Click runs, so true means the toggle has
            // just been switched to auto.
            if (tbtnBrightAuto.IsChecked == true)
            {
                tbtnBrightAuto.Content = ResService.GetString("AUTO");
                sliderBright.IsEnabled = false;
                CameraDeviceManager.GetInstance().SetBrightnessInfo(device);
            }
            else
            {
                tbtnBrightAuto.Content = ResService.GetString("MANUAL");
                sliderBright.IsEnabled = true;
                CameraDeviceManager.GetInstance().SetBrightnessInfo(device, Convert.ToInt32(txtBright.Text));
            }
        }

        private void tbtnBrightReset_Click(object sender, RoutedEventArgs e)
        {
            // Only the manager call is made here; nothing in this method refreshes the slider, the
            // box or the toggle.
            CameraDeviceManager.GetInstance().ResetBrightnessInfo(device);
        }
        #endregion
    }
}
