using System;
using Zalverex.JalteVio.Common;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Media;

namespace Zalverex.QCamera.Main.WindowUI
{
    /// <summary>
    /// ClockWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ClockWindow : Window
    {
        private DispatcherTimer DTimer;
        private Boolean isShow;

        public ClockWindow()
        {
            InitializeComponent();
            lblClock.Content = String.Format("{0}", DateTime.Now);
            DTimer = new DispatcherTimer();
            // The label is refreshed once per second.
            DTimer.Interval = new TimeSpan(0, 0, 1);
            DTimer.Tick += delegate
            {
                lblClock.Content = String.Format("{0}", DateTime.Now);
            };
            DTimer.Start();
            SetClockForeground();
        }

        /// <summary>
        /// isShow true means the window is currently hidden. The colour is re-read on each show so
        /// setting changes apply.
        /// </summary>
        public void SwitchShow()
        {
            if (isShow)
            {
                isShow = false;
                SetClockForeground();
                this.Show();
            }
            else
            {
                isShow = true;
                this.Hide();
            }
        }

        private void SetClockForeground()
        {
            // The colour defaults to opaque red when the setting is missing.
            String colorStr = SettingService.Get("Config-" + Environment.UserName, "Clock Stamp Color", "#FFFF0000");
            lblClock.Foreground = new SolidColorBrush(JalteVioCommon.ToColor(colorStr));
        }
    }
}
