/*
 * A countdown control that places itself in a QDialog and drives the `dctimer` element, forwarding
 * its completion through `OnCountDownComplete`. When `IsLoop` is set, each completion reloads the
 * original span and keeps the timer running. The stop button halts the timer and raises
 * `OnStopEvent`. The pause button toggles between pausing and resuming, stopping or restarting
 * both `dctimer` and `FfmpegHelper` together. Closing the dialog stops the timer if it is still
 * running.
 */
using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Zalverex.QCamera.Main
{
	/// <summary>
	/// Interaction logic for UCTimer.xaml
	/// </summary>
	public partial class UCTimer : UserControl
	{
		public delegate void OnStopEventHandler(object sender, RoutedEventArgs e);
		public event OnStopEventHandler OnStopEvent;
		public event Action OnCountDownComplete;

		QDialog Dialog;
		public System.TimeSpan CountDownTimeSpan
		{
			get { return _timespan; }
			set { _timespan = value; }
		}

		/// <summary>
		/// The span given to the constructor, kept so each loop can reload the timer from the same
		/// starting value.
		/// </summary>
		System.TimeSpan _timespan = System.TimeSpan.Zero;

		/// <summary>
		/// Pause state for the pause button; false means running, and it flips on every click.
		/// </summary>
		bool bPause = false;

		public bool IsLoop { get; set; }

		#region Constructors
		/// <summary>
		/// This is private, so an instance can only be created through the dialog constructor,
		/// which guarantees `Dialog` is set.
		/// </summary>
		private UCTimer()
		{
			InitializeComponent();
		}

		void InitText()
		{
			btnStop.Content = ResService.GetString("STOP");
			btnPause.Content = ResService.GetString("PAUSE");

		}
		public UCTimer(QDialog dialog, string tile, System.TimeSpan ts)
			: this()
		{
			Dialog = dialog;
			Dialog.DisplayTitle = tile;
			Dialog.SetContent(this);
			// Hooking this lets a dialog close stop a running timer.
			Dialog.BeforeClosed += new Action(Dialog_BeforeClosed);
			_timespan = ts;
			dctimer.TimeSpan = _timespan;
			dctimer.IsCountDown = true;
			dctimer.OnCountDownComplete += new System.EventHandler(dctimer_OnCountDownComplete);

			InitText();
		}

		void Dialog_BeforeClosed()
		{
			if (this.dctimer.IsStarted)
			{
				this.dctimer.IsStarted = false;
				this.dctimer.Stop(true);
			}
		}
		#endregion

		/// <summary>
		/// Listeners are notified before the reload, so with `IsLoop` they see the completion
		/// first.
		/// </summary>
		void dctimer_OnCountDownComplete(object sender, System.EventArgs e)
		{
			this.RaiseCountDownComplete();
			if (IsLoop)
			{
				this.dctimer.TimeSpan = _timespan;
				this.dctimer.IsStarted = true;
			}
		}

		void RaiseCountDownComplete()
		{
			if (OnCountDownComplete != null)
			{
				OnCountDownComplete();
			}
		}

		/// <summary>
		/// 设置时长
		/// </summary>
		/// <param name="ts"></param>
		/// <param name="isCountDown"></param>
		public void ResetTimeSpan(System.TimeSpan ts, bool isCountDown)
		{
			// Clearing `IsStarted` before changing span and direction, then calling `Start(true)`,
			// restarts the timer from the new value.
			this.dctimer.IsStarted = false;
			this.dctimer.TimeSpan = ts;
			this.dctimer.IsCountDown = isCountDown;
			this.dctimer.IsStarted = true;
			this.dctimer.Start(true);
		}

		public void Start(bool bFirst)
		{
			this.dctimer.IsStarted = true;
			this.dctimer.Start(bFirst);
		}

		public void Stop(bool bExit)
		{
			this.dctimer.IsStarted = false;
			dctimer.Stop(bExit);
		}


		#region Event Handlers
		private void btnStop_Click(object sender, RoutedEventArgs e)
		{
			this.dctimer.IsStarted = false;
			this.dctimer.Stop(true);
			if (OnStopEvent != null)
			{
				OnStopEvent(sender, e);
			}
		}

		private void btnStop_Pause(object sender, RoutedEventArgs e)
		{
			if (bPause)
			{
				btnPause.Content = ResService.GetString("PAUSE");


				WindowInteropHelper helper = new WindowInteropHelper(Application.Current.MainWindow);
				// The screen rectangle of the monitor under the main window is passed to
				// `FfmpegHelper.Start` when resuming.
				System.Drawing.Rectangle rect = ScreenDimensionHelper.GetScreenResolutionByHwnd(helper.Handle);

				FfmpegHelper.Start(FfmpegHelper.audioName, rect, FfmpegHelper.xScale, FfmpegHelper.yScale, true);

				this.dctimer.IsStarted = true;
				dctimer.Start(false);
			}
			else
			{
				btnPause.Content = ResService.GetString("START");
				this.dctimer.IsStarted = false;
				dctimer.Stop(false);

				FfmpegHelper.Stop(true);
			}
			// Flipped after either branch, so the next click takes the other one.
			bPause = !bPause;
		}
		#endregion
	}
}
