// Stand-in for WPFMediaKit's worker-thread dispatcher: a queue of delegates run in order on one
// background thread, with the members the project calls.
using System;
using System.Collections.Generic;
using System.Threading;

namespace WPFMediaKit.Threading
{
    public class WorkDispatcher
    {
        private readonly Queue<Delegate> _queue = new Queue<Delegate>();
        private Thread _thread;
        private bool _shutdown;

        internal void EnsureThread(ApartmentState apartmentState)
        {
            lock (_queue)
            {
                if (_thread != null || _shutdown)
                {
                    return;
                }
                _thread = new Thread(Run) { IsBackground = true, Name = "WorkDispatcher" };
                _thread.SetApartmentState(apartmentState);
                _thread.Start();
            }
        }

        public void BeginInvoke(Delegate method)
        {
            lock (_queue)
            {
                if (!_shutdown)
                {
                    _queue.Enqueue(method);
                    Monitor.Pulse(_queue);
                }
            }
        }

        /// <summary>Stops the thread; work still queued or queued later does not run.</summary>
        public void BeginInvokeShutdown()
        {
            lock (_queue)
            {
                _shutdown = true;
                _queue.Clear();
                Monitor.Pulse(_queue);
            }
        }

        private void Run()
        {
            while (true)
            {
                Delegate method;
                lock (_queue)
                {
                    while (_queue.Count == 0 && !_shutdown)
                    {
                        Monitor.Wait(_queue);
                    }
                    if (_shutdown)
                    {
                        return;
                    }
                    method = _queue.Dequeue();
                }
                method.DynamicInvoke();
            }
        }
    }

    public class WorkDispatcherObject
    {
        public WorkDispatcher Dispatcher { get; } = new WorkDispatcher();

        public void EnsureThread(ApartmentState apartmentState)
        {
            Dispatcher.EnsureThread(apartmentState);
        }
    }
}
