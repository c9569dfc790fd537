/*
 * Runs a stored action every interval, in milliseconds, using either a DispatcherTimer or a
 * System.Timers.Timer, chosen once by the constructor's TimerType. The constructor only configures
 * the timer and nothing fires until Start. Close stops it so a later Start can resume it. Dispose
 * stops the timer and drops all references, after which Start returns without doing anything.
 */
using System;
using System.Timers;
using System.Windows.Threading;
using System.Threading;

namespace Zalverex.JalteVio.Common
{
    /// <summary>
    /// Callback timer. DispatchTimer raises on the dispatcher of the thread that constructed this
    /// object; every other TimerType raises on thread-pool threads, repeating except for Once.
    /// </summary>
    public class CommonTimer : IDisposable
    {
        private DispatcherTimer _dispatcherTimer;
        private System.Timers.Timer _serverTimer;
        private Action _executedAction;
        /// <summary>
        /// Milliseconds; the constructor replaces it before any timer reads it.
        /// </summary>
        private double _interval = Double.MaxValue;
        private TimerType _timeType = TimerType.ServerTimer;

        public CommonTimer(Action execute, int interal, TimerType type = TimerType.ServerTimer)
        {
            _interval = interal;
            _executedAction = execute;
            _timeType = type;

            init_timer();
        }

        private void init_server_timer()
        {
            if (_serverTimer == null)
            {
                _serverTimer = new System.Timers.Timer();
            }
            // System.Timers.Timer rejects an interval of zero or less, so the non-dispatcher types
            // need a positive interval.
            _serverTimer.Interval = this._interval;
            // With Once the timer disables itself after one Elapsed, so each Start yields a single
            // call.
            _serverTimer.AutoReset = _timeType != TimerType.Once;
            _serverTimer.Elapsed += (object sender, ElapsedEventArgs e) =>
            {
                // The action is read again at each tick, so after Dispose clears it a tick already
                // under way calls nothing.
                if (_executedAction != null)
                {
                    _executedAction();
                }
            };
        }

        private void init_dispatcher_timer()
        {
            if (_dispatcherTimer == null)
            {
                // Created on the constructing thread, which fixes the dispatcher that runs Tick.
                _dispatcherTimer = new DispatcherTimer();
            }
            _dispatcherTimer.Interval = TimeSpan.FromMilliseconds(_interval);
            _dispatcherTimer.Tick += (object sender, EventArgs e) =>
                {
                    if (_executedAction != null)
                    {
                        _executedAction();
                    }
                };
        }

        private void init_timer()
        {
            if (_timeType == TimerType.DispatchTimer)
            {
                init_dispatcher_timer();
            }
            else
            {
                init_server_timer();
            }
        }

        private void close_dispatcher_timer()
        {
            if (_dispatcherTimer != null && _dispatcherTimer.IsEnabled == true)
            {
                _dispatcherTimer.Stop();
            }
        }

        private void close_server_timer()
        {
            if (_serverTimer != null && _serverTimer.Enabled == true)
            {
                _serverTimer.Stop();
            }
        }

        /// <summary>
        /// Stops only the timer that matches the constructor's type.
        /// </summary>
        public void Close()
        {
            if (_timeType == TimerType.DispatchTimer)
            {
                close_dispatcher_timer();
            }
            else
            {
                close_server_timer();
            }
        }

        private void start_dispatcher_timer()
        {
            if (_dispatcherTimer == null)
            {
                return;
            }

            // Stopping first restarts the countdown, so the next tick comes a full interval after
            // this call.
            close_dispatcher_timer();
            _dispatcherTimer.Start();
        }

        private void start_server_timer()
        {
            if (_serverTimer == null)
            {
                return;
            }

            close_server_timer();
            _serverTimer.Start();
        }

        public void Start()
        {
            if (_timeType == TimerType.DispatchTimer)
            {
                start_dispatcher_timer();
            }
            else
            {
                start_server_timer();
            }
        }

        #region IDisposable 成员

        /// <summary>
        /// Clearing the fields lets the null checks in the start helpers turn a later Start into a
        /// no-op.
        /// </summary>
        public void Dispose()
        {
            Close();

            _serverTimer = null;
            _dispatcherTimer = null;
            _executedAction = null;
        }

        ~CommonTimer()
        {
            Dispose();
        }
        #endregion
    }


}
