// Stand-in for the Windows API Code Pack file dialogs (Microsoft.WindowsAPICodePack.Dialogs).
// It hands on to the framework's own dialogs: FolderBrowserDialog when IsFolderPicker is set,
// else OpenFileDialog.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog : IDisposable
    {
        private sealed class OwnerWindow : IWin32Window
        {
            public OwnerWindow(IntPtr handle) { Handle = handle; }
            public IntPtr Handle { get; private set; }
        }

        public string InitialDirectory { get; set; }
        public bool EnsurePathExists { get; set; }
        public bool IsFolderPicker { get; set; }
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            return ShowDialog(IntPtr.Zero);
        }

        public CommonFileDialogResult ShowDialog(IntPtr ownerWindowHandle)
        {
            IWin32Window owner = ownerWindowHandle == IntPtr.Zero ? null : new OwnerWindow(ownerWindowHandle);
            return Show(owner) ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
        }

        public void Dispose()
        {
        }

        private bool Show(IWin32Window owner)
        {
            // Folder picking ignores EnsurePathExists here; the Code Pack dialog applies it to
            // folders too.
            if (IsFolderPicker)
            {
                using (var dlg = new FolderBrowserDialog())
                {
                    if (!string.IsNullOrEmpty(InitialDirectory))
                        dlg.SelectedPath = InitialDirectory;
                    if (dlg.ShowDialog(owner) != DialogResult.OK)
                        return false;
                    FileName = dlg.SelectedPath;
                    return true;
                }
            }
            using (var dlg = new OpenFileDialog())
            {
                dlg.InitialDirectory = InitialDirectory;
                dlg.CheckPathExists = EnsurePathExists;
                if (dlg.ShowDialog(owner) != DialogResult.OK)
                    return false;
                FileName = dlg.FileName;
                return true;
            }
        }
    }
}
