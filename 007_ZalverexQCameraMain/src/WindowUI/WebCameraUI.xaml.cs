/*
 * Window for choosing a webcam. On load it preselects the name that the caller put in
 * SelectedCameraName, and on close it raises SelectedEvent with the result. OK stores the
 * control's current choice, while the close button stores null, so subscribers can treat null as a
 * cancel.
 */
using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Zalverex.QCamera.Main.WindowUI
{
    /// <summary>
    /// WebCameraUI.xaml 的交互逻辑
    /// </summary>
    public partial class WebCameraUI : Window
    {
        public event Action<string> SelectedEvent;
        private string selectedCameraName;
        public string SelectedCameraName
        {
            get { return selectedCameraName; }
            set { selectedCameraName = value; }
        }
        public WebCameraUI()
        {
            InitializeComponent();
            // Raised from Closed so that every way of closing reports; closing by any other path
            // reports the name that was set before loading.
            this.Closed += new EventHandler((object send, EventArgs e) =>
            {
                if (SelectedEvent != null) SelectedEvent(selectedCameraName);
            });
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ctrlWebcam.SelectdWebcam = selectedCameraName;
        }

        private void outborder_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void btnClosed_Click(object sender, RoutedEventArgs e)
        {
            selectedCameraName = null;
            this.Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            selectedCameraName = ctrlWebcam.SelectdWebcam;
            this.Close();
        }
    }
}
