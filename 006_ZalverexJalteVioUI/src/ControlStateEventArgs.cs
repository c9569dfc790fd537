/*
 * Event data carrying one requested window state (shut down, minimize, maximize or save), fixed
 * when constructed and exposed read-only through WinState.
 */
using System;

namespace Zalverex.JalteVio.UI
{
    public class ControlStateEventArgs : EventArgs
    {
        private WindowState _winState;
        public ControlStateEventArgs(WindowState winstate)
        {
            this._winState = winstate;
        }

        public enum WindowState
        {
            ShutDown,
            Minimized,
            Maximized,
            Save
        }

        public WindowState WinState
        {
            get { return _winState; }
        }
    }
}
