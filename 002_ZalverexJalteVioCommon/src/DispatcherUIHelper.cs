using System;
using System.Security.Permissions;
using System.Windows.Threading;

namespace Zalverex.JalteVio.Common
{
    /// <summary>
    /// Helper class that allows you to easily update the UI for Minimal CPU Usage.
    /// </summary>
    public static class DispatcherUIHelper
    {
        /// <summary>
        /// Queues a Background-priority callback that ends a nested frame, then pushes that frame.
        /// Everything queued above Background priority runs before it returns.
        /// InvalidOperationException from PushFrame, such as when dispatcher processing is
        /// suspended or shut down, is swallowed.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(delegate(object f)
            {
                ((DispatcherFrame)f).Continue = false;
                return null;
            }), frame);
            try
            {
                Dispatcher.PushFrame(frame);
            }
            catch (InvalidOperationException)
            { 

            }
        }

        /// <summary>
        /// Gets the dispatcher for the UI thread. Must call Initialize first.
        /// </summary>
        public static Dispatcher UIDispatcher { get; private set; }

        /// <summary>
        /// Initialize the dispatcher helper. Must be called from the actual Dispatcher
        /// thread,which is normally the UI thread.
        /// </summary>
        public static void Initialize(Action action)
        {
            // don't reinit if alreay initialized
            if (UIDispatcher != null && UIDispatcher.Thread.IsAlive)
                return;

            // Reached only on first use or after the previous UI thread has died. The early return
            // above also skips action. Calling this from a non-UI thread makes that thread's
            // dispatcher the UIDispatcher.
            UIDispatcher = Dispatcher.CurrentDispatcher;

            // Runs action at once, since this thread owns UIDispatcher.
            CheckBeginInvokeOnUI(action);
        }

        /// <summary>
        /// Executes the action on the UI thread asynchronously, if not on the main thread.
        /// </summary>        
        public static void CheckBeginInvokeOnUI(Action action)
        {
            // UIDispatcher is null until Initialize runs.
            if (UIDispatcher.CheckAccess())
            {
                // If this is the UI thread then 
                action();
                return;
            }
            // Returns without waiting; action runs later at Normal priority.
            UIDispatcher.BeginInvoke(action);
        }
    }
}
