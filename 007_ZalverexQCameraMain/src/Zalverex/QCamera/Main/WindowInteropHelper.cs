/*
 * Gives a window's native handle by passing each read to WPF's own interop helper. Also declares
 * user32 entry points for reading and setting window styles, reparenting, moving, positioning and
 * messaging windows, passing hook calls on, and finding the foreground window. The externs hold no
 * state and work on raw handles and Win32 integer codes.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Zalverex.QCamera.Main
{
    /// <summary>
    /// The user32 calls that embed another program's window (W32Host). Within Zalverex.QCamera.Main
    /// this name hides System.Windows.Interop.WindowInteropHelper, so it also gives a window's
    /// handle the same way.
    /// </summary>
    public class WindowInteropHelper
    {
        private readonly System.Windows.Interop.WindowInteropHelper helper;

        public WindowInteropHelper(Window window)
        {
            helper = new System.Windows.Interop.WindowInteropHelper(window);
        }

        public IntPtr Handle
        {
            // WPF gives IntPtr.Zero here until the window's native source exists, for example
            // before it is first shown.
            get { return helper.Handle; }
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Returns the previous parent handle, or IntPtr.Zero when the call fails.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr hWnd, int x, int y, int nWidth, int nHeight, bool bRepaint);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern int CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, int uFlags);
    }
}
