using System;
using System.Windows.Media.Imaging;

namespace Zalverex.JalteVio.UI
{
    /// <summary>
    /// Event Args about ScreenCapture
    /// </summary>
    public class ScreenCaptureEventArgs : EventArgs
    {
        /// <summary>
        /// Reading a property BitmapSource
        /// </summary>
        public BitmapSource BmpSource { get; private set; }
        /// <summary>
        /// Reading a property Btmap
        /// </summary>
        public System.Drawing.Bitmap Btmap { get; private set; }
        /// <summary>
        /// Reading a property SavedPath
        /// </summary>
        public string SavedPath { get; private set; }

        /// <summary>
        /// BmpSource is never set by these constructors and stays null. SavedPath stays null here,
        /// which tells a plain completion apart from a save.
        /// </summary>
        public ScreenCaptureEventArgs(System.Drawing.Bitmap bmp)
        {
            this.Btmap = bmp;
        }

        /// <summary>
        /// 构造一个带有保存路径的事件参数
        /// </summary>
        public ScreenCaptureEventArgs(System.Drawing.Bitmap bmp, string savedPath)
        {
            // savedPath is the file chosen in the Save As dialog. It comes with the same Completed
            // event as a plain capture.
            this.Btmap = bmp;
            this.SavedPath = savedPath;
        }
    }
}
