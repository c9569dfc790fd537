/*
 * Captures screen pixels as images, either with raw GDI calls on a window's device context or with
 * GDI+ CopyFromScreen for WPF. CaptureWindow reads the window rectangle, copies the window DC into
 * a compatible memory bitmap with BitBlt, and wraps the result in a Bitmap. CatureScreen passes
 * the desktop window through it, and SaveFile then writes that capture as PNG. The instance side
 * is reached only through GetInstance. It turns a primary-screen capture into a WPF BitmapImage by
 * re-encoding it as BMP in memory.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Zalverex.JalteVio.Common
{
    public class ScreenCaptureUtility
    {
        /// <summary>
        /// Lazily created single instance returned by GetInstance; the constructor is private, so
        /// this is the only way to obtain one.
        /// </summary>
        private static ScreenCaptureUtility _ImageLoad;

        #region Win32类

        private class User32
        {
            [DllImport("user32.dll")]
            public static extern IntPtr GetDesktopWindow();

            [DllImport("user32.dll")]
            public static extern IntPtr GetWindowDC(IntPtr hWnd);

            [DllImport("user32.dll")]
            public static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDC);

            [DllImport("user32.dll")]
            public static extern IntPtr GetWindowRect(IntPtr hWnd, ref RECT rect);

            /// <summary>
            /// GetWindowRect fills this in screen coordinates, with right and bottom just past the
            /// last pixel, so subtracting gives width and height directly.
            /// </summary>
            public struct RECT
            {
                public int left;  //最左坐标
                public int top;   //最上坐标
                public int right; //最右坐标
                public int bottom; //最下坐标
            }
        }

        private class GDI32
        {
            /// <summary>
            /// Raster operation that copies source pixels straight to the destination without
            /// combining them.
            /// </summary>
            public const int SRCCOPY = 0x00CC0020;

            [DllImport("gdi32.dll")]
            public static extern bool BitBlt(IntPtr hObject, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr
                hObjectSource, int nXSrc, int nYSrc, int dwRop);

            [DllImport("gdi32.dll")]
            public static extern IntPtr CreateCompatibleBitmap(IntPtr hDC, int nWidth, int nHeight);

            [DllImport("gdi32.dll")]
            public static extern IntPtr CreateCompatibleDC(IntPtr hDC);

            [DllImport("gdi32.dll")]
            public static extern bool DeleteDC(IntPtr hDC);

            [DllImport("gdi32.dll")]
            public static extern bool DeleteObject(IntPtr hObject);

            [DllImport("gdi32.dll")]
            public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);
        }

        #endregion

        #region Public static   方法
        //返回一个包含目标窗体图象的Image对象
        //使用方法：Image img = CaptureWindow(this.Handle);
        //         img.Save(@"c:\test.jpg");
        public static Image CaptureWindow(IntPtr handler)
        {
            // The window DC covers the whole window, matching the bounds GetWindowRect reports,
            // and it is released below once the copy is finished.
            IntPtr hdcSrc = User32.GetWindowDC(handler);

            User32.RECT windowRect;
            windowRect = new User32.RECT();
            User32.GetWindowRect(handler, ref windowRect);

            //设置屏幕的尺寸
            int width = windowRect.right - windowRect.left;
            // Example: left 100, right 900, top 50, bottom 650 gives an 800 by 600 capture.
            int height = windowRect.bottom - windowRect.top;

            //创建一个兼容卡绘图的标题
            IntPtr hdcDest = GDI32.CreateCompatibleDC(hdcSrc);

            //创建一个与指定设备兼容的位图
            IntPtr hBitmap = GDI32.CreateCompatibleBitmap(hdcSrc, width, height);
            //把新位图选到内存设备中
            IntPtr hBitmapOld = GDI32.SelectObject(hdcDest, hBitmap);

            ////把屏幕设备的内容复制到内存设备中
            GDI32.BitBlt(hdcDest, 0, 0, width, height, hdcSrc, 0, 0, GDI32.SRCCOPY);
            ////恢复hdcDest设备状态
            GDI32.SelectObject(hdcDest, hBitmapOld);
            // The memory DC is deleted only after its original object has been put back, which
            // leaves hBitmap selected into no DC before it is wrapped and deleted.
            GDI32.DeleteDC(hdcDest);

            //释放屏幕设备
            User32.ReleaseDC(handler, hdcSrc);

            //用hBitmap创建一个位图对象
            Bitmap bmp = System.Drawing.Image.FromHbitmap(hBitmap);

            //删除用过的对象
            GDI32.DeleteObject(hBitmap);

            //返回一个Image类型的对象
            return bmp;
        }
        //全屏抓图
        public static Image CatureScreen()
        {
            // Passes the desktop window handle, so the captured area is whatever GetWindowRect
            // reports for the desktop.
            return CaptureWindow(User32.GetDesktopWindow());
        }
        //全屏抓图并保存图片
        public static void SaveFile(string file)
        {
            // The image is always written as PNG, whatever extension the file name carries.
            CatureScreen().Save(file, ImageFormat.Png);
        }

        public static ScreenCaptureUtility GetInstance()
        {
            if (_ImageLoad == null)
            {
                _ImageLoad = new ScreenCaptureUtility();
            }
            return _ImageLoad;
        }

        private ScreenCaptureUtility()
        { }

        /// <summary>
        /// As a side effect, mainWin is resized to the primary screen size. That many pixels are
        /// then copied from the screen's top-left corner, with sizes rounded to whole pixels, so
        /// 1365.6 becomes 1366.
        /// </summary>
        public BitmapImage CreateBackGroundImage(Window mainWin)
        {
            #region 全屏抓图
            mainWin.Width = System.Windows.SystemParameters.PrimaryScreenWidth;
            mainWin.Height = System.Windows.SystemParameters.PrimaryScreenHeight; ;
            Image DesktopImg = new Bitmap((int)Math.Round(mainWin.Width), (int)Math.Round(mainWin.Height));
            Graphics g = Graphics.FromImage(DesktopImg);
            g.CopyFromScreen(0, 0, 0, 0, new System.Drawing.Size((int)Math.Round(mainWin.Width), (int)Math.Round(mainWin.Height)));
            IntPtr dc1 = g.GetHdc();
            g.ReleaseHdc(dc1);
            #endregion
            return CreateImageMemory((Bitmap)DesktopImg);
        }

        /// <summary>
        /// Encodes bmp as BMP into one stream, then gives the BitmapImage a new stream over a copy
        /// of those bytes, positioned at 0 so decoding starts at the header.
        /// </summary>
        private BitmapImage CreateImageMemory(Bitmap bmp)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            System.IO.MemoryStream str = new System.IO.MemoryStream(ms.ToArray());
            image.StreamSource = str;
            image.EndInit();
            return image;
        }

        #endregion
    }
}
