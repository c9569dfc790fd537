/*
 * Hosts a password prompt inside a QDialog and checks the typed password against a stored hash.
 * ShowDialog builds the dialog, attaches this control with the expected hash and shows it modally.
 * On OK, the typed text is hashed with MD5 and Base64-encoded, then compared with Password; a
 * match closes the dialog with a true result. A mismatch shows an error label, which is hidden
 * again on the next edit.
 */
using System.Windows;
using System.Windows.Controls;
using Zalverex.JalteVio.UI;
using Zalverex.JalteVio.Common;
using System.Text;
using System.Security.Cryptography;

namespace Zalverex.QCamera.Main.UserControls
{
    /// <summary>
    /// UCNetDeviceLogin.xaml 的交互逻辑
    /// </summary>
    public partial class UCNetDeviceLogin : UserControl
    {
        /// <summary>
        /// Set only by the QDialog constructor; with the parameterless constructor a matching OK
        /// click would dereference null.
        /// </summary>
        IDialog dialog;
        /// <summary>
        /// Expected hash in the same form CryptInputPassword produces, compared as an exact string.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 用Md5加密明文密码,返回密文
        /// </summary> 
        /// <param name="password">明文</param>
        /// <returns>密文</returns>
        private static string encryptMd5(string password)
        {
            // A null input gives null instead of a hash.
            if (password == null)
            {
                return null;
            }
            else
            {
                MD5CryptoServiceProvider get_md5 = new MD5CryptoServiceProvider();

                // Text is encoded as ASCII, so non-ASCII characters become '?' before hashing; the
                // 16-byte digest becomes a 24-character Base64 string.
                return System.Convert.ToBase64String(get_md5.ComputeHash(Encoding.ASCII.GetBytes(password)));
            }
        }

        public string CryptInputPassword
        {
            get
            {
                return encryptMd5(passwordBox.Password);
            }
        }

        public string DeviceName
        {
            set
            {
                txtDeviceName.Content = value;
            }
        }

        public UCNetDeviceLogin()
        {
            InitializeComponent();
            InitText();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (this.CryptInputPassword == this.Password)
            {
                // The true result marks a successful login before the dialog closes.
                dialog.DialogResult = true;
                dialog.Close();
            }
            else
            {
                lblMessage.Content = "Invalid Password";
                lblMessage.Visibility = Visibility.Visible;
            }
        }

        void InitText()
        {
        }

        public UCNetDeviceLogin(QDialog dialog)
            : this()
        {
            this.dialog = dialog;
            this.dialog.DisplayTitle = ResService.GetString("LOGIN");
            this.dialog.SetContent(this);
            this.dialog.BeforeClosed += new System.Action(dialog_BeforeClosed);

            lblMessage.Visibility = System.Windows.Visibility.Collapsed;
        }

        void dialog_BeforeClosed()
        {
        }

        public static void ShowDialog(System.Windows.Window owner, string cryptedPassword)
        {
            QDialog dlg = new QDialog();
            dlg.Name = "";
            // The instance need not be kept because SetContent already attached it to the dialog;
            // Password is assigned after the constructor has run.
            new UCNetDeviceLogin(dlg) { Password = cryptedPassword };
            dlg.ShowInTaskbar = false;
            dlg.Owner = owner;
            dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // Blocks until closed, and the result is not passed back to the caller.
            dlg.ShowDialog();
        }

        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (lblMessage.Visibility == Visibility.Visible)
                lblMessage.Visibility = Visibility.Collapsed;
        }
    }
}
