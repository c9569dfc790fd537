using System.Windows;

namespace Zalverex.JalteVio.Common
{
    /// <summary>
    /// The message box under the name that 005 and 007 call it by, in the namespace they import;
    /// it shows Zalverex.JalteVio.UI.MessageBox.
    /// </summary>
    public static class QMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return Zalverex.JalteVio.UI.MessageBox.Show(messageBoxText, caption, button, icon);
        }
    }
}
