/*
 * Pairs two toggle buttons that turn the title and the split on or off for captured images by
 * passing the matching CaptureImageType to the main window's ControlTitleAndSplit. The tool tips
 * are read from ResService.
 */
using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// Interaction logic for UCTitleSplit.xaml
    /// </summary>
    public partial class UCTitleSplit : UserControl
    {
        public UCTitleSplit()
        {
            InitializeComponent();
            InitText();
        }

        private void InitText()
        {
            btnTile.ToolTip = ResService.GetString("TITLE");
            btnSplit.ToolTip = ResService.GetString("SPLIT");
        }

        /// <summary>
        /// Re-reads both tool tips so they match the current resource strings.
        /// </summary>
        public void ReLoadText()
        {
            InitText();
        }

        private void btnTile_Checked(object sender, RoutedEventArgs e)
        {
            (Application.Current.MainWindow as MainWindow).ControlTitleAndSplit(CaptureImageType.ShowTitle);
        }

        private void btnTile_Unchecked(object sender, RoutedEventArgs e)
        {
            (Application.Current.MainWindow as MainWindow).ControlTitleAndSplit(CaptureImageType.HideTitle);
        }

        private void btnSplit_Checked(object sender, RoutedEventArgs e)
        {
            (Application.Current.MainWindow as MainWindow).ControlTitleAndSplit(CaptureImageType.ShowSplit);
        }

        private void btnSplit_Unchecked(object sender, RoutedEventArgs e)
        {
            (Application.Current.MainWindow as MainWindow).ControlTitleAndSplit(CaptureImageType.HideSplit);
        }

        /// <summary>
        /// Changing IsChecked raises Checked or Unchecked, so each button whose state changes also
        /// calls ControlTitleAndSplit.
        /// </summary>
        public void IsCheckedTitleSplit(bool flag)
        {
            btnTile.IsChecked = flag;
            btnSplit.IsChecked = flag;
        }

        public void IsEnabledTitleSplit(bool flag)
        {
            btnTile.IsEnabled = flag;
            btnSplit.IsEnabled = flag;
        }

        public bool GroupChecked
        {
            get
            {
                // IsChecked.Value throws if either button is in the indeterminate null state.
                if (btnTile.IsChecked.Value || btnSplit.IsChecked.Value)
                {
                    return true;
                }

                return false;
            }
        }

        public void IsCheckedSplit(bool isChecked)
        {
            btnSplit.IsChecked = isChecked;
        }
    }
}
