/*
 * Loads a cursor file into a WPF Cursor, then uses reflection to set the cursor's instance field
 * named handle, public or not, to the handle returned by the Win32 LoadCursorFromFile. Any
 * exception, whether from reading the file or from the reflection call, makes LoadCursor return
 * the fallback arrow cursor instead.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace Zalverex.JalteVio.Common.Utility
{
    /// <summary>
    /// 加载静态和动态图片
    /// </summary>
    public sealed class AniCursorUtility
    {
        [DllImport("USER32.Dll")]
        private static extern IntPtr LoadCursorFromFile(string filename);
        static Cursor defaultCursor = Cursors.Arrow;

        /// <summary>
        /// 加载鼠标光标
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static Cursor LoadCursor(string filename)
        {
            try
            {
                Cursor cur = new Cursor(filename);
                IntPtr hCursor = LoadCursorFromFile(filename);
                cur.GetType().InvokeMember("handle", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public
                                | BindingFlags.SetField, null, cur, new object[] { hCursor });
                return cur;
            }
            catch
            {
                return defaultCursor;
            }
        }
    }
}
