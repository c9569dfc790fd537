/*
 * Finds the monitor that holds a window and reads that monitor's current display mode through
 * EnumDisplaySettings, returning its desktop position and its size in pixels.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Zalverex.JalteVio.Common.Utilities;

namespace Zalverex.JalteVio.Common
{
    public class ScreenDimensionHelper
    {
        public static Rectangle GetScreenResolutionByHwnd(IntPtr hwnd)
        {
            Rectangle rectangle = new Rectangle();
            NativeMethods.DEVMODE dm = new NativeMethods.DEVMODE();
            Screen targetScreen = Screen.FromHandle(hwnd);
            var screens = Screen.AllScreens;
            // The Screen entry is matched to the target by device name; if none matches, the
            // rectangle stays all zeros.
            foreach (Screen screen in screens.Where(screen => screen.DeviceName.Equals(targetScreen.DeviceName)))
            {
                // dmSize must hold the structure size before the call, since the API reads it to
                // tell which fields the structure has.
                dm.dmSize = (short)Marshal.SizeOf(typeof(NativeMethods.DEVMODE));
                NativeMethods.EnumDisplaySettings(screen.DeviceName, NativeMethods.ENUM_CURRENT_SETTINGS, ref dm);
                rectangle.X = dm.dmPositionX;
                rectangle.Y = dm.dmPositionY;
                rectangle.Width = dm.dmPelsWidth;
                rectangle.Height = dm.dmPelsHeight;
            }
            return rectangle;
        }
    }
}
