/*
 * Returns the cursor position relative to a WPF visual, using Win32 to read it in screen pixels.
 * The code converts that point to window client pixels, then to device-independent units, and
 * subtracts the visual's offset from the window root.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
namespace Zalverex.JalteVio.Controls
{
    public class MouseUtilities
    {
        /// <summary>
        /// Sequential layout makes the two Int32 fields match the Win32 POINT structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            public Int32 X;
            public Int32 Y;
        };
        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(ref Win32Point pt);

        [DllImport("user32.dll")]
        private static extern bool ScreenToClient(IntPtr hwnd, ref Win32Point pt);
        public static Point GetMousePosition(System.Windows.Media.Visual relativeTo)
        {
            Win32Point mouse = new Win32Point();
            GetCursorPos(ref mouse);
            // using ScreenToClient we convert the cursor position from screen to WPF-window coordinates
             HwndSource presentationSource = (HwndSource)PresentationSource.FromVisual(relativeTo);
             ScreenToClient(presentationSource.Handle, ref mouse);
            Point relativePoint = relativeTo.TransformToAncestor(presentationSource.RootVisual).Transform(new Point(0, 0));
            // Device pixels to WPF units; at 1.5 scaling, pixel (300,150) becomes (200,100).
            Point mousePoint = presentationSource.CompositionTarget.TransformFromDevice.Transform(new Point(mouse.X, mouse.Y));
            // With the visual at (50,20) in the window, (200,100) becomes (150,80).
            return new Point(mousePoint.X - relativePoint.X, mousePoint.Y - relativePoint.Y);
        }
    }
}
