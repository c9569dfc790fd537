/*
 * Field order and sizes follow the native struct, so a message's lParam can be marshalled into it
 * and back.
 */
using System;
using System.Runtime.InteropServices;

namespace Zalverex.QCamera.Main
{
    /// <summary>The user32 WINDOWPOS structure, sent with WM_WINDOWPOSCHANGING.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPOS
    {
        public IntPtr hWnd;
        public IntPtr hwndInsertAfter;
        public int x;
        public int y;
        public int cx;
        public int cy;
        public int flags;
    }
}
