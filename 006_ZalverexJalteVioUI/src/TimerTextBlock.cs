/*
 * A text block that counts once per second from one static timer shared by every instance. The
 * timer thread raises a static OnTick event. Each loaded control subscribes to it and marshals the
 * tick to its UI thread, where UpdateTime steps either ShowTimeSpan or ShowNumber by one second or
 * one unit while IsStarted is true. In countdown mode, reaching zero or below clamps the value to
 * zero, clears IsStarted and raises OnCountDownComplete. Loaded binds Text to whichever counter is
 * in use, and Unloaded removes the subscription.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Zalverex.JalteVio.UI
{
    public class TimerTextBlock : TextBlock
    {
        /// <summary>
        /// Fires first 1000 ms after the type is initialised and then every 1000 ms on a
        /// thread-pool thread. The static field keeps the timer referenced for the life of the
        /// process.
        /// </summary>
        private static Timer _UpdateTimer = new Timer(UpdateTimer, null, 1000, 1000);
        /// <summary>
        /// Created in Loaded, so a tick can reach it only after that handler has run.
        /// </summary>
        private Invoker _UpdateTimeInvoker;

        //定义依赖属性 IsStarted-是否开始
        public static readonly DependencyProperty IsStartedProperty = DependencyProperty.Register("IsStarted", typeof(bool), typeof(TimerTextBlock), new PropertyMetadata(false));

        /// <summary>
        /// 获取或设置是否开始
        /// </summary>
        public bool IsStarted
        {
            get
            {
                return (bool)GetValue(IsStartedProperty);
            }
            set
            {
                SetValue(IsStartedProperty, value);
            }
        }

        //定义依赖属性 TimeFormat-时间格式
        public static readonly DependencyProperty TimeFormatProperty = DependencyProperty.Register("TimeFormat", typeof(string), typeof(TimerTextBlock), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Read only in Loaded, as the binding's StringFormat, so a change after load does not
        /// alter the shown text until the control loads again. The default is an empty string.
        /// </summary>
        public string TimeFormat
        {
            get
            {
                return (string)GetValue(TimeFormatProperty);
            }
            set
            {
                SetValue(TimeFormatProperty, value);
            }
        }

        //定义依赖属性 IsCountDown-是否倒计时
        public static readonly DependencyProperty IsCountDownProperty = DependencyProperty.Register("IsCountDown", typeof(bool), typeof(TimerTextBlock), new PropertyMetadata(false));

        /// <summary>
        /// 获取或设置是否倒计时
        /// </summary>
        public bool IsCountDown
        {
            get
            {
                return (bool)GetValue(IsCountDownProperty);
            }
            set
            {
                SetValue(IsCountDownProperty, value);
            }
        }

        //定义依赖属性 IsShowTimeSpanFormat-是否显示TimeSpan类型，false是显示int类型
        public static readonly DependencyProperty IsShowTimeSpanFormatProperty = DependencyProperty.Register("IsShowTimeSpanFormat", typeof(bool), typeof(TimerTextBlock), new PropertyMetadata(true));
        /// <summary>
        /// Loaded uses this once to choose which counter Text binds to, while UpdateTime reads it
        /// again on every tick.
        /// </summary>
        public bool IsShowTimeSpanFormat
        {
            get
            {
                return (bool)GetValue(IsShowTimeSpanFormatProperty);
            }
            set
            {
                SetValue(IsShowTimeSpanFormatProperty, value);
            }
        }

        /// <summary>
        /// Whole-unit counter, used when IsShowTimeSpanFormat is false.
        /// </summary>
        public static readonly DependencyProperty ShowNumberProperty = DependencyProperty.Register("ShowNumber", typeof(int), typeof(TimerTextBlock), new PropertyMetadata(0));
        public int ShowNumber
        {
            get
            {
                return (int)GetValue(ShowNumberProperty);
            }
            set
            {
                SetValue(ShowNumberProperty, value);
            }
        }

        public static readonly DependencyProperty ShowTimeSpanProperty = DependencyProperty.Register("ShowTimeSpan", typeof(TimeSpan), typeof(TimerTextBlock), new PropertyMetadata(TimeSpan.Zero));
        public TimeSpan ShowTimeSpan
        {
            get
            {
                return (TimeSpan)GetValue(ShowTimeSpanProperty);
            }
            set
            {
                SetValue(ShowTimeSpanProperty, value);
            }
        }

        private void UpdateTimeByTimeSpan()
        {
            if (this.IsStarted)
            {
                TimeSpan unit = TimeSpan.FromSeconds(1);//此方法创建一个用指定的秒数表示的 System.TimeSpan

                if (this.IsCountDown)
                {
                    // Example: counting down from 00:00:02, the first tick gives 1 s and the
                    // second gives 0 s. The second tick meets TotalSeconds <= 0, so completion is
                    // raised on the tick that reaches zero.
                    this.ShowTimeSpan -= unit;

                    if (this.ShowTimeSpan.TotalSeconds <= 0)
                    {
                        // Clamps start values that are not whole seconds, e.g. 0.5 s ticks to -0.5
                        // s and is reset to zero.
                        this.ShowTimeSpan = TimeSpan.Zero;

                        //触发消息：倒计时完成
                        this.IsStarted = false;
                        // IsStarted is already false, so later ticks leave the value alone. A
                        // handler may set it true again to restart.
                        RaiseCountDownComplete();
                    }
                }
                else
                {
                    this.ShowTimeSpan += unit;
                }
            }
        }

        private void UpdateTimeByNumber()
        {
            if (this.IsStarted)
            {
                int unit = 1;

                if (this.IsCountDown)
                {
                    // Starting a countdown at 0 gives -1 on the first tick, which is reset to 0,
                    // and completion is raised at once.
                    this.ShowNumber -= unit;

                    if (this.ShowNumber <= 0)
                    {
                        this.ShowNumber = 0;

                        //触发消息：倒计时完成
                        this.IsStarted = false;
                        RaiseCountDownComplete();
                    }
                }
                else
                {
                    this.ShowNumber += unit;
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread when reached through the tick. It can also be called directly to
        /// advance one step.
        /// </summary>
        public void UpdateTime()
        {
            if (IsShowTimeSpanFormat)
            {
                UpdateTimeByTimeSpan();
            }
            else
            {
                UpdateTimeByNumber();
            }
        }

        // 注册共享的定时器事件
        private static event EventHandler OnTick;

        // 注册倒计时结束事件
        public event EventHandler OnCountDownComplete;
        protected void RaiseCountDownComplete()
        {
            // Copying the delegate first means a handler removed between the check and the call
            // cannot cause a null invocation.
            var handler = OnCountDownComplete;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// 定时器的事件回调
        /// </summary>
        /// <param name="data"></param>
        private static void UpdateTimer(Object data)
        {
            // Sender is null because the event is static; instance handlers do not use it.
            var handler = OnTick;
            if (handler != null)
                handler(null, EventArgs.Empty);
        }

        public TimerTextBlock()
            : base()
        {
            this.Loaded += new RoutedEventHandler(TimerTextBlock_Loaded);
            // Loaded adds one subscription and Unloaded removes one, so a control that is unloaded
            // and loaded again still holds a single subscription.
            this.Unloaded += (sender, e) =>
            {
                OnTick -= TimerTextBlock_OnTick;
            };
        }

        private void TimerTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            //创建一个绑定对象，需要绑定要展现的时间变量，以及格式字符串
            Binding bind = null;
            // The binding target is fixed at load time according to the format flag.
            if (IsShowTimeSpanFormat)
            {
                bind = new Binding("ShowTimeSpan");
                bind.Source = this;
                bind.Mode = BindingMode.OneWay;

                //初始化格式字符串
                bind.StringFormat = TimeFormat;
            }
            else
            {
                bind = new Binding("ShowNumber");
                bind.Source = this;
                bind.Mode = BindingMode.OneWay;
            }

            //把绑定设置到控件内部
            this.SetBinding(TextBlock.TextProperty, bind);

            // 创建更新用的委托对象
            _UpdateTimeInvoker = new Invoker(UpdateTime);

            // 订阅定时器事件
            OnTick += TimerTextBlock_OnTick;
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so the timer thread waits until UpdateTime has run on
        /// this control's UI thread.
        /// </summary>
        private void TimerTextBlock_OnTick(object sender, EventArgs e)
        {
            // 回调来自定时器的线程，不在UI线程中
            this.Dispatcher.Invoke(_UpdateTimeInvoker);
        }

        /// <summary>
        /// 取消订阅定时器事件
        /// </summary>
        public void Dispose()
        {
            // Removing a handler that is not subscribed leaves the event unchanged, so calling
            // this after Unloaded has no further effect.
            OnTick -= TimerTextBlock_OnTick;
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        ~TimerTextBlock()
        {
            Dispose();
        }
    }
}
