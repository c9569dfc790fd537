/*
 * Toggle buttons that drive recording in the application's main window: checking or unchecking the
 * screen-record button starts or stops screen recording, and the camera-record button starts or
 * stops video. The camera handlers use the main window's isVideo flag as a guard. They flip it and
 * refresh the capture selection after each start or stop, so a repeated Checked or Unchecked event
 * does nothing. Recording reports whether either button is checked.
 */
namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// RecordUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class RecordUserControl : System.Windows.Controls.UserControl
    {
        public RecordUserControl()
        {
            InitializeComponent();
        }

        private void rbtnScreenRecord_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            (System.Windows.Application.Current.MainWindow as MainWindow).StartScreenRecorder();
        }

        private void rbtnScreenRecord_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            (System.Windows.Application.Current.MainWindow as MainWindow).StopScreenRecord();
        }

        private void rbtnCameraRecord_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // StartVideo runs only while isVideo is true; setting it false afterward keeps a
            // second Checked event from starting video again until Unchecked sets it back.
            if ((System.Windows.Application.Current.MainWindow as MainWindow).isVideo)
            {
                (System.Windows.Application.Current.MainWindow as MainWindow).StartVideo();
                (System.Windows.Application.Current.MainWindow as MainWindow).isVideo = false;
                (System.Windows.Application.Current.MainWindow as MainWindow).SetCaptureSelected();
            }
        }

        private void rbtnCameraRecord_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!(System.Windows.Application.Current.MainWindow as MainWindow).isVideo)
            {
                (System.Windows.Application.Current.MainWindow as MainWindow).StopVideo();
                (System.Windows.Application.Current.MainWindow as MainWindow).isVideo = true;
                (System.Windows.Application.Current.MainWindow as MainWindow).SetCaptureSelected();
            }
        }

        public void SetCameraRecordState(bool flag)
        {
            // Setting IsChecked from code raises the button's Checked or Unchecked event when the
            // value actually changes.
            this.rbtnCameraRecord.IsChecked = flag;
        }

        public void SetCameraRecordEnabled(bool enabled)
        {
            this.rbtnCameraRecord.IsEnabled = enabled;
        }

        public bool Recording
        {
            get
            {
                // Both buttons must hold true or false here, since .Value is read directly; the
                // result is false only when neither is checked.
                if (!rbtnScreenRecord.IsChecked.Value && !rbtnCameraRecord.IsChecked.Value)
                {
                    return false;
                }

                return true;
            }
        }
    }
}
