/*
 * Hosts camera settings in a dialog, with the camera node as the DataContext for the XAML. The
 * button opens the node's own property page. The click handlers reset the camera's contrast to 1,
 * its brightness to 0 and the rotation angle to 0.
 */
using Zalverex.JalteVio.UI;
using System.Windows;
using System.Windows.Controls;

namespace Zalverex.QCamera.Main
{
    /// <summary>
    /// Interaction logic for BoothsSettingsUserControl.xaml
    /// </summary>
    public partial class BoothsSettingsUserControl : UserControl
    {
        IDialog dialog_;

        /// <summary>
        /// Camera node passed in by the caller. Button and reset handlers read and write it
        /// directly.
        /// </summary>
        Zalverex.JalteVio.Controls.QDoCameraNode _webCamNode;

        private BoothsSettingsUserControl()
        {
            InitializeComponent();
        }

        public BoothsSettingsUserControl(IDialog dlg, Zalverex.JalteVio.Controls.QDoCameraNode webCamNode) : this()
        {
            dialog_ = dlg;
            dialog_.DisplayTitle = "BoothsSettings";
            dialog_.SetContent(this);

            _webCamNode = webCamNode;
            // XAML bindings that name no explicit source resolve against this camera node.
            this.DataContext = _webCamNode;
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            _webCamNode.ShowPropertyPage();
        }

        private void zoon_SliderClick()
        {
        }

        private void ContrastSlider_ClickEvent()
        {
            _webCamNode.CameraContrast = 1;
        }

        private void BrightnessSlider_ClickEvent()
        {
            _webCamNode.CameraBrightness = 0;
        }

        private void angel_ClickEvent()
        {
            // Resets only the rotate transform in the view; the camera node is left unchanged.
            RotateAngel.Angle = 0;
        }
    }
}
