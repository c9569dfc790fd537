using System;
using System.ComponentModel;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Zalverex.JalteVio.UI;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// A TextBlock with MM:SS format property whose text property is mclock time
    /// when IsStarted buoolean value is true, the time is updating every second
    /// </summary>
    public class TimerTextBlock : TextBlock
    {
        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);

        /// <summary>
        /// These fields are static, so every TimerTextBlock shares the same count-up seconds and
        /// start and pause ticks.
        /// </summary>
        static long clockFrequency;
        static int seconds = 0;
        static long firstTime = 0,pauseTime = 0;

        private Invoker _UpdateTimeInvoker;
        /// <summary>
        /// There is one timer for the whole type. It first fires 1 s after the type is first used
        /// and then every 1 s on a thread-pool thread, for the life of the process.
        /// </summary>
        private static Timer _UpdateTimer = new Timer(UpdateTimer, null, 1000, 1000);

        #region Properties
        /// <summary>
        /// IsStarted Dependency Property
        /// </summary>
        public static readonly DependencyProperty IsStartedProperty =
            DependencyProperty.Register("IsStarted", typeof(bool), typeof(TimerTextBlock),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Gets or sets if the timer has started
        /// </summary>
        public bool IsStarted
        {
            get { return (bool)GetValue(IsStartedProperty); }
            set { SetValue(IsStartedProperty, value); }
        }

        /// <summary>
        /// TimeFormat Dependency Property
        /// </summary>
        public static readonly DependencyProperty TimeFormatProperty =
            DependencyProperty.Register("TimeFormat", typeof(string), typeof(TimerTextBlock),
            new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets the time format
        /// </summary>
        public string TimeFormat
        {
            get { return (string)GetValue(TimeFormatProperty); }
            set { SetValue(TimeFormatProperty, value); }
        }

        /// <summary>
        /// IsCountDown Dependency Property
        /// </summary>
        public static readonly DependencyProperty IsCountDownProperty =
            DependencyProperty.Register("IsCountDown", typeof(bool), typeof(TimerTextBlock),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Gets or sets if the timer should count down.
        /// True counts down. False counts up
        /// </summary>
        public bool IsCountDown
        {
            get { return (bool)GetValue(IsCountDownProperty); }
            set { SetValue(IsCountDownProperty, value); }
        }

        /// <summary>
        /// TimeSpan Dependency Property
        /// </summary>
        public static readonly DependencyProperty TimeSpanProperty =
            DependencyProperty.Register("TimeSpan", typeof(TimeSpan), typeof(TimerTextBlock),
            new UIPropertyMetadata(TimeSpan.Zero));

        /// <summary>
        /// Gets the elapsed time.
        /// </summary>
        public TimeSpan TimeSpan
        {
            get { return (TimeSpan)GetValue(TimeSpanProperty); }
            set { SetValue(TimeSpanProperty, value); }
        }

        /// <summary>
        /// Gets TimerTextBlock Update global singleton Timer.
        /// </summary>
        /// <param name="data">The state object.</param>
        private static void UpdateTimer(object data)
        {
			// Elapsed seconds are the tick difference divided by the frequency, truncated. E.g.
			// 25,000,000 ticks at 10,000,000 per second give 2.
			if (clockFrequency == 0)
				return;
			long currentTickCount;
			GetTick(out currentTickCount);
			seconds = (int)((currentTickCount - firstTime) / clockFrequency);
			// The delegate is copied first, so an unsubscribe on the UI thread between the null
			// check and the call cannot null it.
			EventHandler handler = OnTick;
			if (handler != null)
				handler(null, EventArgs.Empty);
        }

        public event EventHandler OnCountDownComplete;

        /// <summary>
        /// This event is static. Each loaded instance adds a handler, and the event holds that
        /// instance until Unloaded removes it.
        /// </summary>
        private static event EventHandler OnTick;
        /// <summary>
        /// ShowTimeSpan Dependency Property
        /// </summary>
        public static readonly DependencyProperty ShowTimeSpanProperty =
            DependencyProperty.Register("ShowTimeSpan", typeof(bool), typeof(TimerTextBlock),
            new UIPropertyMetadata(true));

        /// <summary>
        /// Gets or sets if show timespan or time number
        /// </summary>
        public bool ShowTimeSpan
        {
            get { return (bool)GetValue(ShowTimeSpanProperty); }
            set { SetValue(ShowTimeSpanProperty, value); }
        }

        /// <summary>
        /// TimeNumber Dependency Property
        /// </summary>
        public static readonly DependencyProperty TimeNumberProperty =
            DependencyProperty.Register("TimeNumber", typeof(int), typeof(TimerTextBlock),
            new UIPropertyMetadata(0));

        /// <summary>
        /// Gets time number if TimeNumber
        /// </summary>
        public int TimeNumber
        {
            get { return (int)GetValue(TimeNumberProperty); }
            set { SetValue(TimeNumberProperty, value); }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="TimerTextBlock"/> class.
        /// </summary>
        public TimerTextBlock()
        {
            // Creating any instance resets the shared seconds for all instances.
            seconds = 0;
            // Subscribing to the shared tick happens on Loaded and is undone on Unloaded, so
            // repeated load and unload stays balanced.
            this.Loaded += new RoutedEventHandler(TimerTextBlock_Loaded);
            this.Unloaded += new RoutedEventHandler(TimerTextBlock_Unloaded);
            //get clock frequency from microsecond
			if (!QueryPerformanceFrequency(out clockFrequency))
			{
				// high-performance counter not supported 
				throw new Win32Exception("QueryPerformanceFrequency() function is not supported");
			}
        }

		/// <summary>
		///	query current high resolution performance counter tick count
		/// </summary>
		/// <param name="currentTickCount">current time（clock）</param>
        /// <returns>if query success,return <c>true</c>;fail,<c>false</c>
        /// </returns>
		public static bool GetTick(out long currentTickCount)
		{
			// Failure throws rather than returning false, so the return value is always true.
			if (!QueryPerformanceCounter(out currentTickCount))
			{
				// high-performance counter not supported 
				throw new Win32Exception("QueryPerformanceCounter() failed!");
			}
			return true;
		}

        /// <summary>
        /// Start timing
        /// </summary>
		public void Start(bool bFirst)
		{
            // Start(true) restarts from zero. Start(false) resumes by moving firstTime forward by
            // the paused span, so pause time is not counted. E.g. paused at tick 1000 and resumed
            // at 1500, firstTime grows by 500.
            if (bFirst)
            {
                seconds = 0;
                GetTick(out firstTime);
            }
            else
            {
                long nTickCur;
                GetTick(out nTickCur);
                long nTimeSlip = nTickCur - pauseTime;
                firstTime = firstTime + nTimeSlip;
            }
        }

        /// <summary>
        /// Stop timing
        /// </summary>
        public void Stop(bool bExit)
        {
            // Only the pause moment is recorded. IsStarted is unchanged, and Start(false) relies
            // on this pauseTime.
            if (!bExit)
            {
                GetTick(out pauseTime);
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="TimerTextBlock"/> class.
        /// </summary>
        ~TimerTextBlock()
        {
            Dispose();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        public void Dispose()
        {
           OnTick -= TimerTextBlock_OnTick;
        }

        /// <summary>
        /// Handles the Unloaded event of the TimerTextBlock control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void TimerTextBlock_Unloaded(object sender, RoutedEventArgs e)
        {
            OnTick -= TimerTextBlock_OnTick;
        }

        void TimerTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            if (ShowTimeSpan)
            {
                // TimeFormat is read into StringFormat only at Load, so changing it later needs
                // another Load to show.
                Binding binding = new Binding("TimeSpan");
                binding.Source = this;
                binding.Mode = BindingMode.OneWay;
                binding.StringFormat = TimeFormat;
                SetBinding(TextProperty, binding);
            }
            else
            {
                Binding binding = new Binding("TimeNumber");
                binding.Source = this;
                binding.Mode = BindingMode.OneWay;
                SetBinding(TextProperty, binding);
            }

            // The invoker is created before subscribing, so a tick never finds it null.
            _UpdateTimeInvoker = new Invoker(UpdateTime);
            OnTick += TimerTextBlock_OnTick;
        }

        void TimerTextBlock_OnTick(object sender, System.EventArgs e)
        {
            // Invoke is synchronous: the timer thread waits until the UI thread has updated the
            // values.
            Dispatcher.Invoke(_UpdateTimeInvoker);
        } 
        #endregion

        #region Methods
        /// <summary>
        /// Updates the time.
        /// </summary>
        private void UpdateTime()
        {
            if (ShowTimeSpan)
            {
                UpdateTimeByTimeSpan();
            }
            else
            {
                UpdateTimeByTimeNumber();
            }
        }

        /// <summary>
        /// Updates the time by time span.
        /// </summary>
        private void UpdateTimeByTimeSpan()
        {
            if (IsStarted)
            {
                TimeSpan spanOneSecond = TimeSpan.FromSeconds(1);
                if (IsCountDown)
                {
                    //count down
                    TimeSpan = TimeSpan - spanOneSecond;
                    // A countdown drops one second per tick regardless of real elapsed time. At
                    // zero or below it clamps to zero, clears IsStarted and raises
                    // OnCountDownComplete. Counting up uses the shared performance-counter seconds
                    // instead.
                    if (TimeSpan.TotalSeconds <= 0)
                    {
                        //count down complete
                        TimeSpan = TimeSpan.Zero;
                        IsStarted = false;
                        NotifyCountDownComplete();
                    }
                }
                else
                {
                    //count up
                    TimeSpan = TimeSpan.FromSeconds(seconds);
                }
            }
        }

        /// <summary>
        /// Updates the time by time number.
        /// </summary>
        private void UpdateTimeByTimeNumber()
        {
            if (IsStarted)
            {
                const int oneSecond = 1;
                if (IsCountDown)
                {
                    //count down
                    TimeNumber = TimeNumber - oneSecond;
                    // Completion comes only below zero, so from 2 the display shows 1, 0, then 0
                    // again as it finishes. That is one tick later than the TimeSpan countdown.
                    if (TimeNumber < 0)
                    {
                        //count down complete
                        TimeNumber = 0;
                        IsStarted = false;
                        NotifyCountDownComplete();
                    }
                }
                else
                {
                    //count up
                    TimeNumber = TimeNumber + oneSecond;
                }
            }
        }

        /// <summary>
        /// Notifies the count down complete.
        /// </summary>
        private void NotifyCountDownComplete()
        {
            // OnCountDownComplete is raised on the UI thread, because ticks reach here through
            // Dispatcher.Invoke.
            EventHandler handler = OnCountDownComplete;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reset All
        /// </summary>
        public void Reset()
        {
            // Only IsStarted and TimeSpan are reset; TimeNumber and the shared seconds keep their
            // values.
            IsStarted = false;
            TimeSpan = TimeSpan.Zero;
        }

        #endregion
    }
}
