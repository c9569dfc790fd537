/*
 * Static holder for one splash window: the caller assigns SplashWindow, then Show and Close act on
 * it, and both do nothing while none is assigned.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Zalverex.JalteVio.Common;

namespace Zalverex.QCamera.Main.WindowUI
{
    public class Splasher
    {
        static Window _splashWindow;
        public static Window SplashWindow
        {
            set
            {
                if (_splashWindow == value)
                {
                    return;
                }
                _splashWindow = value;
            }
            get
            {
                return _splashWindow;
            }
        }
        public static void Show()
        {
            if (_splashWindow != null)
                _splashWindow.Show();
        }
        /// <summary>
        /// Closes the window and disposes it when it implements IDisposable. Any exception is
        /// logged as info rather than rethrown, and the reference is kept after closing.
        /// </summary>
        public static void Close()
        {
            try
            {
                if (_splashWindow != null)
                {
                    _splashWindow.Close();

                    if (_splashWindow is IDisposable)
                    {
                        (_splashWindow as IDisposable).Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.Info(ex.Message);
            }
        }
    }
}
