/*
 * Fills in the body of the message box dialog. The constructor gives this control to the dialog as
 * its content and sets the caption, the text and the system icon. It then shows only the buttons
 * that fit the requested button set and presets the result. A button click takes the result from
 * that button's Tag and closes the dialog, so the caller should read Result after the dialog has
 * closed.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Zalverex.JalteVio.UI
{
    /// <summary>
    /// Interaction logic for UCMessageBox.xaml: the body of the message box dialog.
    /// </summary>
    public partial class UCMessageBox : UserControl
    {
        IDialog Dialog;

        /// <summary>
        /// The button the user clicked. Closing the dialog without a button counts as Cancel, or
        /// as OK / No where the box has no Cancel button.
        /// </summary>
        public MessageBoxResult Result;

        /// <summary>
        /// Reached through this(), so the XAML elements exist before the public constructor uses
        /// them.
        /// </summary>
        private UCMessageBox()
        {
            InitializeComponent();
        }

        public UCMessageBox(IDialog dialog, string text, string caption, MessageBoxButton button, MessageBoxImage image)
            : this()
        {
            Dialog = dialog;
            Dialog.DisplayTitle = caption;
            Dialog.SetContent(this);
            tblText.Text = text;
            imgIcon.Source = GetIcon(image);

            // YesNoCancel, for example, shows Yes, No and Cancel and hides OK, while OKCancel
            // shows OK and Cancel.
            bool yesNo = button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel;
            btnYes.Visibility = yesNo ? Visibility.Visible : Visibility.Collapsed;
            btnNo.Visibility = btnYes.Visibility;
            btnOK.Visibility = yesNo ? Visibility.Collapsed : Visibility.Visible;
            btnCancel.Visibility = button == MessageBoxButton.OKCancel || button == MessageBoxButton.YesNoCancel ? Visibility.Visible : Visibility.Collapsed;
            Result = button == MessageBoxButton.OK ? MessageBoxResult.OK : button == MessageBoxButton.YesNo ? MessageBoxResult.No : MessageBoxResult.Cancel;
        }

        static ImageSource GetIcon(MessageBoxImage image)
        {
            Icon icon;
            switch (image)
            {
                case MessageBoxImage.Information:
                    icon = SystemIcons.Information;
                    break;
                case MessageBoxImage.Warning:
                    icon = SystemIcons.Warning;
                    break;
                case MessageBoxImage.Error:
                    icon = SystemIcons.Error;
                    break;
                case MessageBoxImage.Question:
                    icon = SystemIcons.Question;
                    break;
                // MessageBoxImage's Hand, Stop, Exclamation and Asterisk share values with the
                // cases above and get their icons; None gives no image.
                default:
                    return null;
            }
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Each button's Tag must hold a MessageBoxResult, or this cast throws.
            Result = (MessageBoxResult)((Button)sender).Tag;
            Dialog.Close();
        }
    }
}
