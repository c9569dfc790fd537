/*
 * Dialog content with OK and cancel handlers. The constructor places the control in the given
 * dialog and stores a title string in strTitle. A key handler sends Return to the OK handler and
 * Escape to the cancel handler, which closes the dialog.
 */
using System.Windows;
using System.Windows.Controls;

using Zalverex.JalteVio.UI;

namespace Zalverex.QCamera.Main.UserControls
{
    /// <summary>
    /// Interaction logic for UserSettingUserControl.xaml
    /// </summary>
    public partial class UserSettingUserControl : UserControl
    {
        IDialog _dialog = null;
        /// <summary>
        /// There is no parameterless constructor, so the control can only be created together with
        /// a dialog.
        /// </summary>
        public UserSettingUserControl(IDialog dlg, string str)
        {
                InitializeComponent();
                strTitle = str;

                _dialog = dlg;
                _dialog.SetContent(this);

        }
        public string strTitle
        {
            get;
            set;
        }

        private void canelbtn_Click(object sender, RoutedEventArgs e)
        {
            // Closes through IDialog without saving anything.
            _dialog.Close();
        }

        private void okbtn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void txtName_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Both handlers are called with a null sender and null args, which neither of them
            // reads.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                this.okbtn_Click(null, null);
            }
            else if (e.Key == System.Windows.Input.Key.Escape)
            {
                this.canelbtn_Click(null, null);
            }
        }
    }
}
