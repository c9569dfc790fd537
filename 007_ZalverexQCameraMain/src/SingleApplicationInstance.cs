using System;
using System.Threading;
using System.Windows;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Zalverex.QCamera.Main
{
    /// <summary>
    /// 验证程序是否已经运行
    /// </summary>
    public class SingleApplicationInstance
    {
        public static SingleApplicationInstance Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SingleApplicationInstance();
                }
                return _instance;
            }
        }

        private bool ClaimInstance()
        {
            // Every copy must use this same name for the single-instance check to find the running
            // one.
            string mutexName = "0D4D6F46-88D6-4736-B749-703268C36FD5";
            // OpenExisting throws when no other process holds the mutex; the catch then creates
            // and owns it.
            try
            {
                //判断是否已经打开互斥体
                Mutex.OpenExisting(mutexName);
            }
            catch
            {
                //已确保程序单一实例
                mutex = new Mutex(true, mutexName);
                return true;
            }

            //只运行一个实列
            Process instance = Process.GetCurrentProcess();
            // Another copy is running, so its main window is maximized and brought to the front.
            Process[] processes = Process.GetProcessesByName(instance.ProcessName);
            foreach (Process process in processes)
            {
                if (process.Id != instance.Id)
                {
                    //显示，缩放，激活
                    NativeMethods.ShowWindow(process.MainWindowHandle, WindowShowStyle.ShowMaximized);
                    NativeMethods.SetForegroundWindow(process.MainWindowHandle);
                }
            }

            // Marks this process as a second copy, so IsFirstInstance returns false.
            otherInstanceDetections++;
            return true;
        }

        private bool IsFirstInstance()
        {
            return otherInstanceDetections == 0;
        }

        public bool Check()
        {
            if (!ClaimInstance()) return false;

            return IsFirstInstance();
        }


        private static Mutex mutex;

        private short otherInstanceDetections;

        private static SingleApplicationInstance _instance;

        /// <summary>
        /// Values are the Win32 SW_* codes passed directly to ShowWindow.
        /// </summary>
        internal enum WindowShowStyle : uint
        {
            /// <summary>Hides the window and activates another window.</summary>
            /// <remarks>See SW_HIDE</remarks>
            Hide = 0,
            /// <summary>Activates and displays a window. If the window is minimized 
            /// or maximized, the system restores it to its original size and 
            /// position. An application should specify this flag when displaying 
            /// the window for the first time.</summary>
            /// <remarks>See SW_SHOWNORMAL</remarks>
            ShowNormal = 1,
            /// <summary>Activates the window and displays it as a minimized window.</summary>
            /// <remarks>See SW_SHOWMINIMIZED</remarks>
            ShowMinimized = 2,
            /// <summary>Activates the window and displays it as a maximized window.</summary>
            /// <remarks>See SW_SHOWMAXIMIZED</remarks>
            ShowMaximized = 3,
            /// <summary>Maximizes the specified window.</summary>
            /// <remarks>See SW_MAXIMIZE</remarks>
            Maximize = 3,
            /// <summary>Displays a window in its most recent size and position. 
            /// This value is similar to the ShowNormal value, except the window 
            /// is not activated.</summary>
            /// <remarks>See SW_SHOWNOACTIVATE</remarks>
            ShowNormalNoActivate = 4,
            /// <summary>Activates the window and displays it in its current size 
            /// and position.</summary>
            /// <remarks>See SW_SHOW</remarks>
            Show = 5,
            /// <summary>Minimizes the specified window and activates the next 
            /// top-level window in the Z order.</summary>
            /// <remarks>See SW_MINIMIZE</remarks>
            Minimize = 6,
            /// <summary>Displays the window as a minimized window. This value is 
            /// similar to the ShowMinimized value, except the window is not 
            /// activated.</summary>
            /// <remarks>See SW_SHOWMINNOACTIVE</remarks>
            ShowMinNoActivate = 7,
            /// <summary>Displays the window in its current size and position. This 
            /// value is similar to the Show value, except the window is not 
            /// activated.</summary>
            /// <remarks>See SW_SHOWNA</remarks>
            ShowNoActivate = 8,
            /// <summary>Activates and displays the window. If the window is 
            /// minimized or maximized, the system restores it to its original size 
            /// and position. An application should specify this flag when 
            /// restoring a minimized window.</summary>
            /// <remarks>See SW_RESTORE</remarks>
            Restore = 9,
            /// <summary>Sets the show state based on the SW_* value specified in the 
            /// STARTUPINFO structure passed to the CreateProcess function by the 
            /// program that started the application.</summary>
            /// <remarks>See SW_SHOWDEFAULT</remarks>
            ShowDefault = 10,
            /// <summary>Windows 2000/XP: Minimizes a window, even if the thread 
            /// that owns the window is hung. This flag should only be used when 
            /// minimizing windows from a different thread.</summary>
            /// <remarks>See SW_FORCEMINIMIZE</remarks>
            ForceMinimized = 11
        }

        private static class NativeMethods
        {
            [DllImport("user32.dll")]
            internal static extern bool SetForegroundWindow(IntPtr hWnd);

            [DllImport("user32.dll")]
            internal static extern bool ShowWindow(IntPtr hWnd, WindowShowStyle nCmdShow);
        }
    }
}
