/*
 * Provides the contrast panel for a camera. It has a slider with a read-only value box, an auto
 * check box, an auto/manual toggle button, a reset button and a button that opens the video
 * property page. The constructor shows a disabled 0–100 placeholder until InitData receives a
 * device and fills the controls with the range, step, current value and auto state read from
 * CameraDeviceManager. After that, moving the slider or switching between auto and manual writes
 * back through SetContrastInfo: the one-argument form for auto, and the form with a value for
 * manual. ReLoadText refreshes the captions after a language change.
 */
using DirectShowLib;
using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.Controls;
using static Zalverex.JalteVio.Controls.DeviceInfo;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Zalverex.QCamera.Main.Controls
{
    public partial class UCContrast : UserControl
    {
        /// <summary>
        /// Set by InitData; every SetContrastInfo and ResetContrastInfo call passes it, so it is
        /// still null if a handler fires before InitData.
        /// </summary>
        private DsDevice device;
        /// <summary>
        /// Contrast settings read in InitData; ReLoadText uses its auto flag to pick the toggle
        /// caption.
        /// </summary>
        private Contrast contrast;

        public UCContrast()
        {
            this.InitializeComponent();

            sliderContrast.IsEnabled = false;
            sliderContrast.Minimum = 0;
            sliderContrast.Maximum = 100;
            sliderContrast.SmallChange = 1;
            sliderContrast.Value = 0;
            txtContrast.IsReadOnly = true;
            txtContrast.IsEnabled = false;
            txtContrast.Text = "0";
            chbContrastAuto.IsEnabled = false;
            chbContrastAuto.IsChecked = false;
            tbtnContrastAuto.IsEnabled = false;
            tbtnContrastAuto.IsChecked = false;

            InitText();
        }

        #region 加载语言
        private void InitText()
        {
            chbContrastAuto.Content = ResService.GetString("AUTO");
            tbtnContrastAuto.Content = ResService.GetString("AUTO");
            tbtnContrastReset.Content = ResService.GetString("RESET");
        }

        public void ReLoadText()
        {
            // Before InitData there is no contrast information, so the toggle caption is left as
            // it is.
            if (this.contrast != null)
            {
                if (this.contrast.ChkAutoChecked)
                {
                    tbtnContrastAuto.Content = ResService.GetString("AUTO");
                }
                else
                {
                    tbtnContrastAuto.Content = ResService.GetString("MANUAL");
                }
            }
            tbtnContrastReset.Content = ResService.GetString("RESET");
        }
        #endregion

        #region 对比度-事件

        private void sliderContrast_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Convert.ToInt32 rounds the slider value, so the text box and the device both get the
            // same integer, e.g. 38 for 37.6.
            txtContrast.Text = Convert.ToInt32(e.NewValue).ToString();
            CameraDeviceManager.GetInstance().SetContrastInfo(device, Convert.ToInt32(e.NewValue));
        }

        private void chbContrastAuto_Checked(object sender, RoutedEventArgs e)
        {
            sliderContrast.IsEnabled = false;
            CameraDeviceManager.GetInstance().SetContrastInfo(device);// 自动
        }

        private void chbContrastAuto_Unchecked(object sender, RoutedEventArgs e)
        {
            sliderContrast.IsEnabled = true;
            // Manual mode resends the value shown in the text box, which the slider handler keeps
            // in step with the slider.
            CameraDeviceManager.GetInstance().SetContrastInfo(device, Convert.ToInt32(txtContrast.Text));// 手动
        }
        #endregion

        #region 对比度-方法

        public void InitData(DsDevice device)
        {
            this.device = device;

            // 去除事件
            sliderContrast.ValueChanged -= sliderContrast_ValueChanged;
            chbContrastAuto.Checked -= chbContrastAuto_Checked;
            chbContrastAuto.Unchecked -= chbContrastAuto_Unchecked;

            // 获取数据
            contrast = CameraDeviceManager.GetInstance().GetContrastInfo(device);

            sliderContrast.IsEnabled = contrast.SlideEnable;
            // The range is set before Value because the slider clamps Value into its current
            // range. For example, a current value of 200 with a maximum of 255 would be cut to 100
            // if it were set while the placeholder maximum of 100 still applied.
            sliderContrast.Minimum = contrast.Min;
            sliderContrast.Maximum = contrast.Max;
            sliderContrast.SmallChange = contrast.Step;
            sliderContrast.Value = contrast.Current;
            txtContrast.IsEnabled = false;
            txtContrast.Text = contrast.Current.ToString();
            chbContrastAuto.IsEnabled = contrast.ChkAutoEnable;
            chbContrastAuto.IsChecked = contrast.ChkAutoChecked;

            // 添加事件
            sliderContrast.ValueChanged += sliderContrast_ValueChanged;
            chbContrastAuto.Checked += chbContrastAuto_Checked;
            chbContrastAuto.Unchecked += chbContrastAuto_Unchecked;

            // The toggle is set after the handlers are attached again, but it responds through
            // tbtnContrastAuto_Click, and setting IsChecked from code raises no Click event, so no
            // device call follows.
            tbtnContrastAuto.IsEnabled = contrast.ChkAutoEnable;
            tbtnContrastAuto.IsChecked = contrast.ChkAutoChecked;
            if (contrast.ChkAutoChecked)
            {
                tbtnContrastAuto.Content = ResService.GetString("AUTO");
            }
            else
            {
                tbtnContrastAuto.Content = ResService.GetString("MANUAL");
            }
        }
        #endregion

        #region 高级按钮
        private void btnOptions_Click(object sender, RoutedEventArgs e)
        {
            (Application.Current.MainWindow as MainWindow).sendMessageToCanvasButton(null);

            (Application.Current.MainWindow as MainWindow).ShowVideoPropertyPage();
        }
        #endregion

        #region 快捷按钮
        private void tbtnContrastAuto_Click(object sender, RoutedEventArgs e)
        {
            // A ToggleButton flips IsChecked before raising Click, so true here means the user has
            // just switched to auto; the caption, the slider's enabled state and the device mode
            // change together.
            if (tbtnContrastAuto.IsChecked == true)
            {
                tbtnContrastAuto.Content = ResService.GetString("AUTO");
                sliderContrast.IsEnabled = false;
                CameraDeviceManager.GetInstance().SetContrastInfo(device);// 自动
            }
            else
            {
                tbtnContrastAuto.Content = ResService.GetString("MANUAL");
                sliderContrast.IsEnabled = true;
                CameraDeviceManager.GetInstance().SetContrastInfo(device, Convert.ToInt32(txtContrast.Text));// 手动
            }
        }

        private void tbtnContrastReset_Click(object sender, RoutedEventArgs e)
        {
            // Only the device is reset; the slider and text box keep their current values.
            CameraDeviceManager.GetInstance().ResetContrastInfo(device);
        }

        #endregion
    }
}
