using System.Windows;

namespace Zalverex.JalteVio.UI
{
    /// <summary>
    /// Message box in the style of this part's dialogs: a QDialog holding a UCMessageBox.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            QDialog dialog = new QDialog();
            UCMessageBox box = new UCMessageBox(dialog, messageBoxText, caption, button, icon);
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dialog.Topmost = true;
            dialog.ShowDialog();
            return box.Result;
        }
    }
}
