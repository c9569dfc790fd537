using System;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// Wraps a WPF window handle as the owner of a WinForms dialog.
    /// </summary>
    public class FolderOpenDialog : System.Windows.Forms.IWin32Window
    {
        private readonly IntPtr handle;

        public FolderOpenDialog(IntPtr handle)
        {
            this.handle = handle;
        }

        public IntPtr Handle
        {
            get { return handle; }
        }
    }
}
