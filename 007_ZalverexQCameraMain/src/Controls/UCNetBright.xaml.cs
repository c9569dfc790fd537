/*
 * Brightness panel for a network device: the slider and read-only value box start disabled at 0 on
 * a 0–100 range until InitData copies the range, step, current value and slider enablement from a
 * Brightness object. After that each slider change sends the rounded value as text through
 * NetDeviceDiscovery with the SetBrightness command. The auto check box handlers only enable or
 * disable the slider, and the reset button moves the slider so the usual change path sends the
 * value.
 */
using Zalverex.JalteVio.Common;
using static Zalverex.JalteVio.Controls.DeviceInfo;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Zalverex.QCamera.Main.Controls
{
    public partial class UCNetBright : UserControl
    {
        private Brightness bright;


        public UCNetBright()
        {
            this.InitializeComponent();

            sliderBright.IsEnabled = false;
            sliderBright.Minimum = 0;
            sliderBright.Maximum = 100;
            sliderBright.SmallChange = 1;
            sliderBright.Value = 0;
            txtBright.IsReadOnly = true;
            txtBright.IsEnabled = false;
            txtBright.Text = "0";

            InitText();
        }

        #region 加载语言
        private void InitText()
        {
            tbtnBrightReset.Content = ResService.GetString("RESET");
        }


        public void ReLoadText()
        {
            tbtnBrightReset.Content = ResService.GetString("RESET");
        }
        #endregion

        #region 亮度-事件

        private void sliderBright_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            txtBright.Text = Convert.ToInt32(e.NewValue).ToString();
            // Sends the text box string, so the device receives exactly the rounded integer that
            // is displayed, e.g. "38" for 37.6.
            NetDeviceDiscovery.Instance.SendCmd(NetDeviceDiscovery.QPC_CMD.QPC_NET_CMD_SetBrightness, txtBright.Text);
        }

        private void chbBrightAuto_Checked(object sender, RoutedEventArgs e)
        {
            sliderBright.IsEnabled = false;
        }

        private void chbBrightAuto_Unchecked(object sender, RoutedEventArgs e)
        {
            sliderBright.IsEnabled = true;
        }
        #endregion

        #region 亮度-方法

        public void InitData(Brightness bright)
        {
            // 去除事件
            sliderBright.ValueChanged -= sliderBright_ValueChanged;

            sliderBright.IsEnabled = bright.SlideEnable;
            // The range is set before Value so the current value is not clamped into the
            // placeholder 0–100 range.
            sliderBright.Minimum = bright.Min;
            sliderBright.Maximum = bright.Max;
            sliderBright.SmallChange = bright.Step;
            sliderBright.Value = bright.Current;
            txtBright.IsEnabled = false;
            txtBright.Text = bright.Current.ToString();

            // 添加事件
            sliderBright.ValueChanged += sliderBright_ValueChanged;
        }
        #endregion

        #region 快捷按钮

        private void tbtnBrightReset_Click(object sender, RoutedEventArgs e)
        {
            // Changes the slider instead of calling the device; the attached ValueChanged handler
            // then sends the value. The slider clamps it into Minimum–Maximum first, and if the
            // result equals the current value no event fires and nothing is sent.
            sliderBright.Value = 124;
        }
        #endregion
    }
}
