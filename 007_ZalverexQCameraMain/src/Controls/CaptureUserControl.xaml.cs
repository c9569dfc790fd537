/*
 * Offers two capture buttons. Each one takes the application's main window as MainWindow and
 * starts either region (manual screen) capture or video device capture. It then calls
 * sendMessageToCanvasButton with null and SetSelectorChecked, in that order.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// CaptureUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class CaptureUserControl : UserControl
    {
        public CaptureUserControl()
        {
            InitializeComponent();
        }
        private void rbtnRegionCapture_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mw = Application.Current.MainWindow as MainWindow;
            mw.StartManualScreen();
            
            mw.sendMessageToCanvasButton(null);
            mw.SetSelectorChecked();
        }

        private void rbtnDeviceCapture_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mw = Application.Current.MainWindow as MainWindow;
            mw.StartVideoCapture();

            mw.sendMessageToCanvasButton(null);
            mw.SetSelectorChecked();
        }

        /// <summary>
        /// Only the device capture button can be switched on or off from outside this control.
        /// </summary>
        public void SetDeviceCaptureEnabled(bool enabled)
        {
            rbtnDeviceCapture.IsEnabled = enabled;
        }
    }
}
