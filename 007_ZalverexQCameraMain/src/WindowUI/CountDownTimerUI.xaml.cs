/*
 * Small window that stays on top, can be dragged, and wraps a countdown control that repeats while
 * IsLoop is true, which is the default. Each completion raises OnCountDownComplete and then
 * restarts from the stored span, unless a subscriber called Stop or closed the window during that
 * event. Only the TimeSpan constructor wires the control's completion event.
 */
using Zalverex.JalteVio.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zalverex.QCamera.Main.Controls;

namespace Zalverex.QCamera.Main.WindowUI
{
    /// <summary>
    /// CountDownTimerUI.xaml 的交互逻辑
    /// </summary>
    public partial class CountDownTimerUI : Window
    {
      /// <summary>
      /// Span that each loop restarts from.
      /// </summary>
      TimeSpan _timespan = TimeSpan.Zero;
      /// <summary>
      /// Set by Stop and by Closed. Cleared just before the event is raised, so only a stop made by
      /// a subscriber cancels the restart.
      /// </summary>
      bool _stopRequested;
        public CountDownTimerUI()
        {
            InitializeComponent();
          
            this.Topmost = true;
            IsLoop = true;
            this.Closed += CountDownTimerUI_Closed;
            this.outborder.MouseMove += new MouseEventHandler(outborder_MouseMove);
        }
        public CountDownTimerUI(TimeSpan ts)
            : this()
        {      
            _timespan = ts;
            dctimer.TimeSpan = _timespan;
            dctimer.IsCountDown = true;
            dctimer.OnCountDownComplete += new EventHandler(dctimer_OnCountDownComplete);
        }
        void CountDownTimerUI_Closed(object sender, EventArgs e)
        {
          _stopRequested = true;
          if (this.dctimer.IsStarted)
          {
            this.dctimer.IsStarted = false;
          }
        }
        private void outborder_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        void dctimer_OnCountDownComplete(object sender, EventArgs e)
        {
            _stopRequested = false;
            this.RaiseCountDownComplete();
            if (IsLoop && !_stopRequested)
            {
                dctimer.TimeSpan = _timespan;
                dctimer.IsStarted = true;
            }            
        }
        /// <summary>
        /// Changing this does not touch the running control; the new value takes effect at the next
        /// loop restart.
        /// </summary>
        public TimeSpan CountDownTimeSpan
        {
            get
            {
                return _timespan;
            }
            set
            {
                _timespan = value;
            }
        }
        public event Action OnCountDownComplete;
        void RaiseCountDownComplete()
        {
            if (OnCountDownComplete != null)
            {
                OnCountDownComplete();
            }
        }

        /// <summary>
        /// Stops the control before changing span and direction, then starts it again. The stored
        /// _timespan is left as it was, so the next loop goes back to the old span.
        /// </summary>
        public void ResetTimeSpan(TimeSpan ts, bool isCountDown)
        {
            dctimer.IsStarted = false;
            dctimer.TimeSpan = ts;
            dctimer.IsCountDown = isCountDown;
            dctimer.IsStarted = true;
        }

        public bool IsLoop { get; set; }

        public void Start()
        {
            dctimer.IsStarted = true;
        }
        public void Stop()
        {
            _stopRequested = true;
            dctimer.IsStarted = false;
        }
    }
}
