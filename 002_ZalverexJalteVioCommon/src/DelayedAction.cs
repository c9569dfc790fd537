/*
 * Runs an action once or repeatedly on a System.Threading.Timer, so it runs on a thread-pool
 * thread. One timer is kept per instance, and a later call to Execute reschedules it instead of
 * adding a second one.
 */
using System;
using System.Threading;

namespace Zalverex.JalteVio.Common
{
    public class DelayedAction
    {
        public Action Action { get; private set; }
        public Timer Timer { get; private set; }
        public bool Done { get; private set; }

        public DelayedAction() { }

        public DelayedAction(Action action, int delay, int interval = -1)
        {
            Execute(action, delay, interval);
        }

        public DelayedAction(Action action, TimeSpan delay, int interval = -1)
        {
            Execute(action, delay, interval);
        }

        public void Execute(Action action, TimeSpan delay, int interval = -1)
        {
            // Milliseconds are rounded to the nearest whole number, and a span above the Int32
            // range makes Convert.ToInt32 throw.
            Execute(action, Convert.ToInt32(delay.TotalMilliseconds), interval);
        }

        public void Execute(Action action, int delay, int interval = -1)
        {
            // -1 keeps the timer one-shot; any other negative interval becomes 0, which also means
            // no repeat.
            interval = interval == -1
                ? interval
                : interval < 0 ? 0 : interval;

            // A negative delay other than -1 is shifted by the interval and, if still negative,
            // becomes -1 so the timer never fires: delay -500 with interval 1000 gives 500, but
            // with interval -1 it gives -501 and then -1.
            delay = delay == -1
                ? delay
                : delay < 0 ? delay + interval : delay;

            delay = delay == -1
                ? delay
                : delay < 0 ? -1 : delay;

            // Action is set before the timer starts, as a short delay can run it at once.
            Action = action;
            Done = false;
            if (Timer == null)
            {
                Timer = new Timer(DoExecute, this, delay, interval);
                return;
            }

            Timer.Change(delay, interval);
        }

        /// <summary>
        /// Done is set only after the action returns without throwing.
        /// </summary>
        private static void DoExecute(object state)
        {
            ((DelayedAction)state).Action();
            ((DelayedAction)state).Done = true;
        }
    }
}
