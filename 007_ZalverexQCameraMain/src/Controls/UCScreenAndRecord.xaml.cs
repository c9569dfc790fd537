/*
 * A toolbar user control that starts and stops five kinds of capture: region screenshot, webcam
 * snapshot, timed auto-screenshot, device video recording and screen recording. It does the actual
 * work by calling into the application's MainWindow, and it coordinates state through MainWindow's
 * isVideo and isScreenRecord flags. Each recording shows a topmost QDialog hosting a UCTimer near
 * the window's bottom-right corner, and closing that dialog runs a BeforeClosed handler that stops
 * the recording and clears the toggles. Auto capture first asks for a target folder, then runs a
 * looping UCTimer in a second dialog at the top centre, and every countdown completion saves the
 * diagram as an image. Whenever code clears a toggle, it first detaches that toggle's Unchecked
 * handler and re-attaches it afterwards, so the stop logic does not run a second time.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.Controls;
using Zalverex.JalteVio.UI;
using St=System.Threading;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// <c>UCScreenAndRecord</c> 的交互逻辑
    /// </summary>
    public partial class UCScreenAndRecord : UserControl
    {
        /// <summary>
        /// 截屏保存格式
        /// </summary>
        private string imageType = SettingService.Get("Config-" + Environment.UserName, "ImageType", ".Png");
        /// <summary>
        /// 截屏文件前缀
        /// </summary>
        private string imagePrefix = SettingService.Get("Config-" + Environment.UserName, "ImagePrefix", string.Empty);

        /// <summary>
        /// Folder for timed screenshots; InitAutoCapture sets it and
        /// timeWindowUI_OnCountDownComplete reads it on every tick.
        /// </summary>
        private string autoScreenSavePath = string.Empty;

        private System.Diagnostics.Process p = new System.Diagnostics.Process();

        /// <summary>
        /// UCScreenAndRecord构造函数
        /// </summary>
        public UCScreenAndRecord()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because the buttons it assigns tooltips to only
            // exist after the XAML is loaded.
            InitText();
        }

        /// <summary>
        /// Sets each button's tooltip from ResService by resource key; ReLoadText calls it again
        /// later.
        /// </summary>
        private void InitText()
        {
            btnRegionCapture.ToolTip = ResService.GetString("REGION_CAPTURE");
            btnDeviceCapture.ToolTip = ResService.GetString("WEBCAM_CAPTURE");
            tbtnAutoCapture.ToolTip = ResService.GetString("TIMESHOT");
            tbtnDeviceRecord.ToolTip = ResService.GetString("VIDEO_RECORDER");
            tbtnScreenRecord.ToolTip=ResService.GetString("SCREEN_RECORDER");
        }

        /// <summary>
        /// Re-applies the tooltips so they pick up whatever strings ResService returns at the time
        /// of the call.
        /// </summary>
        public void ReLoadText()
        {
            InitText();
        }

        /// <summary>
        /// True when any of the three toggle buttons (auto capture, device record, screen record)
        /// is checked; the two plain capture buttons are not counted.
        /// </summary>
        public bool GroupChecked
        {
            get
            {

                // Reads IsChecked.Value, so it assumes none of the toggles is in the null
                // (indeterminate) state.
                if (this.tbtnAutoCapture.IsChecked.Value
                 || this.tbtnDeviceRecord.IsChecked.Value
                 || this.tbtnScreenRecord.IsChecked.Value)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Each handler calls sendMessageToCanvasButton(null) on MainWindow before starting its own
        /// action.
        /// </summary>
        private void btnRegionCapture_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Application.Current.MainWindow).sendMessageToCanvasButton(null);
            ((MainWindow)Application.Current.MainWindow).StartManualScreen();
        }

        private void btnDeviceCapture_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Application.Current.MainWindow).sendMessageToCanvasButton(null);
            ((MainWindow)Application.Current.MainWindow).StartVideoCapture();
        }

        /// <summary>
        /// Checking the toggle only opens the folder prompt; the timer starts later, in
        /// u_NewFolder, if a folder is chosen.
        /// </summary>
        private void tbtnAutoCapture_Checked(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Application.Current.MainWindow).sendMessageToCanvasButton(null);
            StartAutoScreen();
        }

        /// <summary>
        /// dialog2 stays null until InitAutoCapture has run, for example when the folder prompt was
        /// cancelled, so StopAutoScreen is skipped in that case.
        /// </summary>
        private void tbtnAutoCapture_Unchecked(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Application.Current.MainWindow).sendMessageToCanvasButton(null);
            if(dialog2!=null)
                StopAutoScreen();
        }
        /// <summary>
        /// A single dialog/timer pair is shared by the network-device, local-device and screen
        /// recording paths; each new recording overwrites it.
        /// </summary>
        QDialog dialog;
        UCTimer timer;
        /// <summary>
        /// Takes one of two paths: a network device if one is playing, otherwise the local device,
        /// but only when isVideo is true and no screen recording is running. isVideo goes false
        /// while a local recording is active.
        /// </summary>
        private void tbtnDeviceRecord_Checked(object sender, RoutedEventArgs e)
        {
            // The network-device path ignores isVideo and isScreenRecord and ends with a return,
            // so the local path below does not run.
            if (((MainWindow)Application.Current.MainWindow).doCameraNode.IsNetDevicePlaying)
            {
                ((MainWindow)Application.Current.MainWindow).sendMessageToCanvasButton(null);
                ((MainWindow)Application.Current.MainWindow).StartNetDeviceVideo();

                #region 倒计时
                dialog = new QDialog();
                // The timer is built with a zero span, and its pause button is hidden.
                timer = new UCTimer(dialog, ResService.GetString("STR_VIDEO_RECORD"), TimeSpan.Zero);
                timer.btnPause.Visibility = Visibility.Collapsed;
                // Timer4_OnStopEvent is the stop handler specific to network-device recording.
                timer.OnStopEvent += new UCTimer.OnStopEventHandler(Timer4_OnStopEvent);
                timer.IsLoop = false;
                timer.ResetTimeSpan(TimeSpan.Zero, false);

                dialog.Topmost = true;
                dialog.WindowStartupLocation = WindowStartupLocation.Manual;
                dialog.Owner = Application.Current.MainWindow as MainWindow;
                // Places the dialog 50 px above the main window's bottom edge and 5 px in from its
                // right edge. Example: changedTop 100, window height 600 and dialog height 80 give
                // Top = 100 + 600 - 80 - 50 = 570.
                dialog.Top = (Application.Current.MainWindow as MainWindow).changedTop + (Application.Current.MainWindow as MainWindow).ActualHeight - dialog.ActualHeight - 50;
                dialog.Left = (Application.Current.MainWindow as MainWindow).changedLeft + (Application.Current.MainWindow as MainWindow).ActualWidth - dialog.ActualWidth - 5;
                // Before Show the dialog has not been laid out, so its ActualHeight and
                // ActualWidth are still 0; the position is therefore computed again after Show.
                dialog.Show();

                // Closing the dialog by any route runs dialog_BeforeClosed_NetDev, which stops the
                // network recording and clears both toggles.
                dialog.BeforeClosed += dialog_BeforeClosed_NetDev;
                dialog.Top = (Application.Current.MainWindow as MainWindow).changedTop + (Application.Current.MainWindow as MainWindow).ActualHeight - dialog.ActualHeight - 50;
                dialog.Left = (Application.Current.MainWindow as MainWindow).changedLeft + (Application.Current.MainWindow as MainWindow).ActualWidth - dialog.ActualWidth - 5;
                #endregion

                return;
            }

            // The screen-record button is hidden while a device recording may start; every
            // device-stop path makes it visible again.
            tbtnScreenRecord.Visibility = Visibility.Collapsed;

            ((MainWindow)Application.Current.MainWindow).sendMessageToCanvasButton(null);
            // Starts only when the camera is idle (isVideo true) and no screen recording is
            // running; otherwise the toggle stays checked but nothing happens.
            if (((MainWindow)Application.Current.MainWindow).isVideo
                &&
                !((MainWindow)Application.Current.MainWindow).isScreenRecord)
            {
                ((MainWindow)Application.Current.MainWindow).StartVideo();
                ((MainWindow)Application.Current.MainWindow).isVideo = false;


                #region 倒计时
                dialog = new QDialog();
                // Same dialog setup as the network path, but it uses Timer2_OnStopEvent and
                // dialog_BeforeClosed.
                timer = new UCTimer(dialog, ResService.GetString("STR_VIDEO_RECORD"), TimeSpan.Zero);
                timer.btnPause.Visibility = Visibility.Collapsed;
                timer.OnStopEvent += new UCTimer.OnStopEventHandler(Timer2_OnStopEvent);
                timer.IsLoop = false;
                timer.ResetTimeSpan(TimeSpan.Zero, false);

                dialog.Topmost = true;
                dialog.WindowStartupLocation = WindowStartupLocation.Manual;
                dialog.Owner = Application.Current.MainWindow as MainWindow;
                dialog.Top = (Application.Current.MainWindow as MainWindow).changedTop + (Application.Current.MainWindow as MainWindow).ActualHeight - dialog.ActualHeight - 50;
                dialog.Left = (Application.Current.MainWindow as MainWindow).changedLeft + (Application.Current.MainWindow as MainWindow).ActualWidth - dialog.ActualWidth - 5;
                dialog.Show();

                dialog.BeforeClosed += dialog_BeforeClosed;
                dialog.Top = (Application.Current.MainWindow as MainWindow).changedTop + (Application.Current.MainWindow as MainWindow).ActualHeight - dialog.ActualHeight - 50;
                dialog.Left = (Application.Current.MainWindow as MainWindow).changedLeft + (Application.Current.MainWindow as MainWindow).ActualWidth - dialog.ActualWidth - 5;
                #endregion

            }
        }


        /// <summary>
        /// Stop handler for the screen-recording timer. Closing the dialog runs
        /// dialog_BeforeClosed, which stops the recorder, and then MainWindow's own screen-record
        /// toggle is cleared without firing its Unchecked handler.
        /// </summary>
        private void Timer_OnStopEvent(object sender, RoutedEventArgs e)
        {
            if (dialog != null)
                dialog.Close();
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            mainWindow.tbtnScreenRecord.Unchecked -= new RoutedEventHandler(mainWindow.tbtnScreenRecord_Unchecked);
            mainWindow.tbtnScreenRecord.IsChecked = false;
            mainWindow.tbtnScreenRecord.Unchecked += new RoutedEventHandler(mainWindow.tbtnScreenRecord_Unchecked);
        }

        /// <summary>
        /// Stop handler for local-device recording; closing the dialog runs dialog_BeforeClosed to
        /// stop the video.
        /// </summary>
        private void Timer2_OnStopEvent(object sender, RoutedEventArgs e)
        {
            if (dialog != null)
                dialog.Close();
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            // tbtnDeviceRecord_Unchecked is detached while the toggle is cleared, so it does not
            // fire on the next line. The add that follows subscribes it again.
            mainWindow.tbtnDeviceRecord.Unchecked-= new RoutedEventHandler(mainWindow.tbtnDeviceRecord_Unchecked);
            mainWindow.tbtnDeviceRecord.IsChecked = false;
            mainWindow.tbtnDeviceRecord.Unchecked += new RoutedEventHandler(mainWindow.tbtnDeviceRecord_Unchecked);
        }

        /// <summary>
        /// Stop handler for the auto-capture timer; closing dialog2 runs dialog2_BeforeClosed
        /// unless StopAutoScreen has already detached it.
        /// </summary>
        private void Timer3_OnStopEvent(object sender, RoutedEventArgs e)
        {
            if (dialog2 != null)
                dialog2.Close();
        }

        /// <summary>
        /// Stop handler for network-device recording; the close runs dialog_BeforeClosed_NetDev.
        /// </summary>
        private void Timer4_OnStopEvent(object sender, RoutedEventArgs e)
        {
            if (dialog != null)
                dialog.Close();
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            mainWindow.tbtnDeviceRecord.Unchecked -= new RoutedEventHandler(mainWindow.tbtnDeviceRecord_Unchecked);
            mainWindow.tbtnDeviceRecord.IsChecked = false;
            mainWindow.tbtnDeviceRecord.Unchecked += new RoutedEventHandler(mainWindow.tbtnDeviceRecord_Unchecked);
        }

        /// <summary>
        /// Shared teardown for local-device and screen recording, chosen by isVideo: false means a
        /// device recording is active; otherwise it checks isScreenRecord.
        /// </summary>
        void dialog_BeforeClosed()
        {
            if (!((MainWindow)Application.Current.MainWindow).isVideo)
            {
                // Detached because tbtnDeviceRecord_Unchecked would close this same dialog again
                // and stop the video a second time.
                tbtnDeviceRecord.Unchecked -= new RoutedEventHandler(tbtnDeviceRecord_Unchecked);
                tbtnDeviceRecord.IsChecked = false;
                ((MainWindow)Application.Current.MainWindow).isVideo = true;
                ((MainWindow)Application.Current.MainWindow).StopVideo();
                ((MainWindow)Application.Current.MainWindow).sendMessageToCanvasButton(null);

                // Clears MainWindow's separate device-record toggle the same way, with its handler
                // detached.
                MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
                mainWindow.tbtnDeviceRecord.Unchecked -= new RoutedEventHandler(mainWindow.tbtnDeviceRecord_Unchecked);
                mainWindow.tbtnDeviceRecord.IsChecked = false;
                mainWindow.tbtnDeviceRecord.Unchecked += new RoutedEventHandler(mainWindow.tbtnDeviceRecord_Unchecked);

                tbtnDeviceRecord.Unchecked += new RoutedEventHandler(tbtnDeviceRecord_Unchecked);
                // Device recording has ended, so the screen-record button is shown again.
                tbtnScreenRecord.Visibility = Visibility.Visible;

            }
            else
            {
                // Screen-recording branch: clears both screen-record toggles without their
                // Unchecked handlers, then resets isScreenRecord and stops the FFmpeg recorder.
                if (((MainWindow)Application.Current.MainWindow).isScreenRecord)
                {
                    MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
                    mainWindow.tbtnScreenRecord.Unchecked -= new RoutedEventHandler(mainWindow.tbtnScreenRecord_Unchecked);
                    mainWindow.tbtnScreenRecord.IsChecked = false;
                    mainWindow.tbtnScreenRecord.Unchecked += new RoutedEventHandler(mainWindow.tbtnScreenRecord_Unchecked);


                    tbtnScreenRecord.Unchecked -= new RoutedEventHandler(tbtnScreenRecord_Unchecked);
                    tbtnScreenRecord.IsChecked = false;
                    ((MainWindow)Application.Current.MainWindow).isScreenRecord = false;
                    ((MainWindow)Application.Current.MainWindow).StopScreenRecoderByFFMpeg();
                    ((MainWindow)Application.Current.MainWindow).sendMessageToCanvasButton(null);
                    tbtnScreenRecord.Unchecked += new RoutedEventHandler(tbtnScreenRecord_Unchecked);
                }

                
            }
        }


        /// <summary>
        /// Teardown for a network-device recording when its dialog closes: clears both device
        /// toggles with handlers detached, stops the network video and shows the screen-record
        /// button again.
        /// </summary>
        void dialog_BeforeClosed_NetDev()
        {
            tbtnDeviceRecord.Unchecked -= new RoutedEventHandler(tbtnDeviceRecord_Unchecked);
            tbtnDeviceRecord.IsChecked = false;

            ((MainWindow)Application.Current.MainWindow).StopNetDeviceVideo();
            ((MainWindow)Application.Current.MainWindow).sendMessageToCanvasButton(null);

            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            mainWindow.tbtnDeviceRecord.Unchecked -= new RoutedEventHandler(mainWindow.tbtnDeviceRecord_Unchecked);
            mainWindow.tbtnDeviceRecord.IsChecked = false;
            mainWindow.tbtnDeviceRecord.Unchecked += new RoutedEventHandler(mainWindow.tbtnDeviceRecord_Unchecked);

            tbtnDeviceRecord.Unchecked += new RoutedEventHandler(tbtnDeviceRecord_Unchecked);
            tbtnScreenRecord.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Runs when the user unticks the toggle. In each path, BeforeClosed is detached before
        /// dialog.Close so the dialog's teardown does not repeat the stop done here.
        /// </summary>
        private void tbtnDeviceRecord_Unchecked(object sender, RoutedEventArgs e)
        {
            if (((MainWindow)Application.Current.MainWindow).doCameraNode.IsNetDevicePlaying)
            {
                // The network-device check is repeated here, so the result depends on whether the
                // device is still playing when the toggle is cleared.
                dialog.BeforeClosed -= new Action(dialog_BeforeClosed_NetDev);
                dialog.Close();

                ((MainWindow)Application.Current.MainWindow).sendMessageToCanvasButton(null);
                ((MainWindow)Application.Current.MainWindow).StopNetDeviceVideo();

                return;
            }

            // The dialog is closed and video is stopped only while a device recording is active,
            // which is isVideo == false. isVideo is restored to true first.
            if (!((MainWindow)Application.Current.MainWindow).isVideo)
            {
                dialog.BeforeClosed-=new Action(dialog_BeforeClosed);
                dialog.Close();
                ((MainWindow)Application.Current.MainWindow).isVideo = true;
                ((MainWindow)Application.Current.MainWindow).StopVideo();
            }

            ((MainWindow)Application.Current.MainWindow).sendMessageToCanvasButton(null);
            // Runs on both the stopping and the idle path, so the screen-record button always
            // reappears.
            tbtnScreenRecord.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Starts an FFmpeg screen recording only when none is running and the camera is idle
        /// (isVideo true). Unlike the device paths, the timer's pause button is left visible here.
        /// </summary>
        public void tbtnScreenRecord_Checked(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Application.Current.MainWindow).sendMessageToCanvasButton(null);
            if (!((MainWindow)Application.Current.MainWindow).isScreenRecord
                &&
                ((MainWindow)Application.Current.MainWindow).isVideo)
            {

                ((MainWindow)Application.Current.MainWindow).StartScreenRecoderByFFMpeg();
                ((MainWindow)Application.Current.MainWindow).isScreenRecord = true;
                #region 倒计时
                dialog = new QDialog();
                timer = new UCTimer(dialog, ResService.GetString("STR_VIDEO_RECORD"), TimeSpan.Zero);
                // Timer_OnStopEvent closes the dialog and clears MainWindow's screen-record
                // toggle.
                timer.OnStopEvent += new UCTimer.OnStopEventHandler(Timer_OnStopEvent);
                timer.IsLoop = false;
                timer.ResetTimeSpan(TimeSpan.Zero, false);

                dialog.Topmost = true;
                dialog.WindowStartupLocation = WindowStartupLocation.Manual;
                dialog.Owner = Application.Current.MainWindow as MainWindow;
                dialog.Top = (Application.Current.MainWindow as MainWindow).changedTop + (Application.Current.MainWindow as MainWindow).ActualHeight - dialog.ActualHeight - 50;
                dialog.Left = (Application.Current.MainWindow as MainWindow).changedLeft + (Application.Current.MainWindow as MainWindow).ActualWidth - dialog.ActualWidth - 5;
                dialog.Show();

                // dialog_BeforeClosed takes its isScreenRecord branch here, because isScreenRecord
                // was set to true above.
                dialog.BeforeClosed += new Action(dialog_BeforeClosed);
                dialog.Top = (Application.Current.MainWindow as MainWindow).changedTop + (Application.Current.MainWindow as MainWindow).ActualHeight - dialog.ActualHeight - 50;
                dialog.Left = (Application.Current.MainWindow as MainWindow).changedLeft + (Application.Current.MainWindow as MainWindow).ActualWidth - dialog.ActualWidth - 5;
                #endregion
            }
        }
        /// <summary>
        /// Detaches BeforeClosed before closing so dialog_BeforeClosed does not also clear toggles
        /// and stop the recorder. StopScreenRecoderByFFMpeg is skipped when
        /// MainWindow.EndRecordCMDFromRecordProcess is true.
        /// </summary>
        public void tbtnScreenRecord_Unchecked(object sender, RoutedEventArgs e)
        {
            dialog.BeforeClosed -= new Action(dialog_BeforeClosed);
            dialog.Close();
            if (((MainWindow)Application.Current.MainWindow).isScreenRecord)
            {
                ((MainWindow)Application.Current.MainWindow).isScreenRecord = false;
                if (!((MainWindow)Application.Current.MainWindow).EndRecordCMDFromRecordProcess)
                {
                    ((MainWindow)Application.Current.MainWindow).StopScreenRecoderByFFMpeg();
                }
            }
            ((MainWindow)Application.Current.MainWindow).sendMessageToCanvasButton(null);
        }

        /// <summary>
        /// 自动截屏
        /// </summary>
        private void StartAutoScreen()
        {
            // If the monitor directory does not exist, no prompt is shown and the toggle stays
            // checked with no timer running.
            string savePath = ResourcePanel.InitMonitorDirectory;
            if (Directory.Exists(savePath))
            {
                QDialog dialogInput = new QDialog();
                // ShowDialog blocks until the prompt closes; the chosen folder comes back through
                // u_NewFolder.
                NewFlolderUserControl ud = new NewFlolderUserControl(dialogInput, savePath);
                ud.NewFolder += new NewFlolderUserControl.NewFolderDelegate(u_NewFolder);
                dialogInput.Owner = Application.Current.MainWindow;
                dialogInput.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                dialogInput.ShowDialog();
            }
        }

        /// <summary>
        /// Handles the four outcomes of the folder prompt. Failure only warns; Successful adds the
        /// folder to the resource tree and starts capturing; SameToFolder asks before reusing it;
        /// any other result turns auto capture off.
        /// </summary>
        void u_NewFolder(object sender, NewFolderEventArgs e)
        {
            if (e.OPResult == NewFolderResult.Failure)
            {
                Zalverex.JalteVio.UI.MessageBox.Show(ResService.GetString("STR_CREATE_FOLDER_FAILURE"), ResService.GetString("WARNING"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            }
            else if (e.OPResult == NewFolderResult.Successful)
            {
                ((MainWindow)Application.Current.MainWindow).resUserControl.AddFolderNodeToItemSource(e.NewFolderName);
                // GetTimeSpan turns the configured "hh,mm,ss" setting into seconds, and looping is
                // on so shots repeat at that interval.
                InitAutoCapture(TimeSpan.FromSeconds(GetTimeSpan()), e.NewFolderName, true);
                (sender as NewFlolderUserControl).Close();
            }
            else if (e.OPResult == NewFolderResult.SameToFolder)
            {
                if (Zalverex.JalteVio.UI.MessageBox.Show(ResService.GetString("STR_FOLDER_IS_EXIST"), ResService.GetString("INFORMATION"), System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Information) == MessageBoxResult.OK)
                {
                    ((MainWindow)Application.Current.MainWindow).resUserControl.SwitchDirectory(e.NewFolderName);
                    // An existing folder is switched to in the resource panel and stored as
                    // ResourcePanel.AutoCaptureDirectory before capturing starts.
                    ResourcePanel.AutoCaptureDirectory = e.NewFolderName;
                    InitAutoCapture(TimeSpan.FromSeconds(GetTimeSpan()), e.NewFolderName, true);
                    (sender as NewFlolderUserControl).Close();
                }
            }
            else
            {
                ((MainWindow)Application.Current.MainWindow).SwitchAutoCapture(false);
                // Unticking fires tbtnAutoCapture_Unchecked, which does nothing beyond notifying
                // the canvas because dialog2 is still null.
                this.tbtnAutoCapture.IsChecked = false;
            }
        }


        
        /// <summary>
        /// Dialog and timer used only by auto capture, separate from the recording pair so both can
        /// exist at once.
        /// </summary>
        QDialog dialog2;
        UCTimer timer2;
        /// <summary>
        /// Prepares and starts the auto-capture loop: expands the resource view, stores the target
        /// folder, refreshes file settings, then shows the countdown dialog.
        /// </summary>
        private void InitAutoCapture(TimeSpan ts, string savePath, bool isLoop)
        {
            SwitchToResourceView();
            autoScreenSavePath = savePath;
            // Image type and prefix are read again from the settings here, so changes made after
            // the control was constructed apply to this run.
            imageType = SettingService.Get("Config-" + Environment.UserName, "ImageType", ".Png");
            imagePrefix = SettingService.Get("Config-" + Environment.UserName, "ImagePrefix", string.Empty);

            dialog2 = new QDialog();
            timer2 = new UCTimer(dialog2, ResService.GetString("AUTO_CAPTURE"), ts);
            timer2.btnPause.Visibility = Visibility.Collapsed;
            timer2.OnStopEvent += new UCTimer.OnStopEventHandler(Timer3_OnStopEvent);
            timer2.IsLoop = isLoop;



            dialog2.Topmost = true;
            dialog2.WindowStartupLocation = WindowStartupLocation.Manual;
            dialog2.Owner = Application.Current.MainWindow as MainWindow;
            // Centres the dialog horizontally 15 px below the window top. Example: changedLeft
            // 200, window width 1000 and dialog width 300 give Left = 200 + 500 - 150 = 550. Left
            // is set again after Show, once the real width is known.
            dialog2.Left = (Application.Current.MainWindow as MainWindow).changedLeft + (Application.Current.MainWindow as MainWindow).ActualWidth / 2 - dialog2.ActualWidth / 2;
            dialog2.Top = (Application.Current.MainWindow as MainWindow).changedTop + 15;
            dialog2.Show();
            dialog2.Left = (Application.Current.MainWindow as MainWindow).changedLeft + (Application.Current.MainWindow as MainWindow).ActualWidth / 2 - dialog2.ActualWidth / 2;

            // The completion handler is attached before Start, so the first countdown is not
            // missed.
            timer2.OnCountDownComplete += new Action(timeWindowUI_OnCountDownComplete);
            timer2.Start(true);

            // Closing dialog2 directly, or through Timer3_OnStopEvent, runs dialog2_BeforeClosed.
            dialog2.BeforeClosed += new Action(dialog2_BeforeClosed);
            (Application.Current.MainWindow as MainWindow).AutoCapturing = true;
        }

        /// <summary>
        /// Unticks the toggle with its handler detached, because tbtnAutoCapture_Unchecked would
        /// call StopAutoScreen and close dialog2 again. It then clears AutoCapturing and restores
        /// the main window's topmost state.
        /// </summary>
        private void dialog2_BeforeClosed()
        {
            tbtnAutoCapture.Unchecked -= new RoutedEventHandler(tbtnAutoCapture_Unchecked);
            tbtnAutoCapture.IsChecked = false;
            ((MainWindow)Application.Current.MainWindow).sendMessageToCanvasButton(null);
            (Application.Current.MainWindow as MainWindow).AutoCapturing = false;
            tbtnAutoCapture.Unchecked += new RoutedEventHandler(tbtnAutoCapture_Unchecked);
            (Application.Current.MainWindow as MainWindow).SetTopMost();
        }

        /// <summary>
        /// Runs on each countdown completion: checks the folder, builds a file name, saves the
        /// diagram and plays an animation. A missing folder or a failed save stops auto capture.
        /// </summary>
        private void timeWindowUI_OnCountDownComplete()
        {
            if (!Directory.Exists(autoScreenSavePath))
            {
                Zalverex.JalteVio.UI.MessageBox.Show(ResService.GetString("STR_DIRECTORY_DOES_NOT_EXIST") + autoScreenSavePath, ResService.GetString("WARNING"), MessageBoxButton.OK, MessageBoxImage.Warning);
                StopAutoScreen();
                return;
            }

            // The name is folder + "\" + prefix + timestamp + imageType. "hh" is the 12-hour
            // clock, so 02 AM and 02 PM give the same digits, and "ffff" adds four
            // fractional-second digits.
            string fileName = string.Format(autoScreenSavePath + "\\{0}{1}" + imageType, imagePrefix, DateTime.Now.ToString("yyyyMMddhhmmssffff"));
            try
            {
                // Exceptions from saving are shown as a warning, and the loop is stopped.
                Zalverex.JalteVio.Controls.Common.SaveAs((Application.Current.MainWindow as MainWindow).diagram,
                          fileName
                          );
            }
            catch (Exception ex)
            {
                Zalverex.JalteVio.UI.MessageBox.Show(ex.Message, ResService.GetString("WARNING"), MessageBoxButton.OK, MessageBoxImage.Warning);
                StopAutoScreen();
                return;
            }
            // The animation runs only after a successful save, using the saved file name.
            AnimationAdorner adorner = new AnimationAdorner((Application.Current.MainWindow as MainWindow).diagram,
                fileName
                );
            adorner.BeginAni();
        }
        /// <summary>
        /// Detaches BeforeClosed before closing, so dialog2_BeforeClosed (toggle reset, SetTopMost)
        /// does not run; AutoCapturing is cleared here instead. Requires InitAutoCapture to have
        /// run, because dialog2 is dereferenced without a null check.
        /// </summary>
        public void StopAutoScreen()
        {
            dialog2.BeforeClosed -= new Action(dialog2_BeforeClosed);
            dialog2.Close();
            (Application.Current.MainWindow as MainWindow).AutoCapturing = false;
        }
        /// <summary>
        /// Reads the "Time" setting as "hh,mm,ss" and returns total seconds. Example: "1,2,3" gives
        /// 3600 + 120 + 3 = 3723. ",5," skips the empty parts and gives 300.
        /// </summary>
        private double GetTimeSpan()
        {
            double ts = 0;
            string time = SettingService.Get("Config-" + Environment.UserName, "Time", string.Empty);
            // An empty setting, or one with fewer than three comma parts, returns 0; parts after
            // the third are ignored.
            if (!(time == ""))
            {
                string[] s = time.Trim().Split(',');//hh , mm , ss
                if (s.Length > 2)
                {
                    // double.Parse uses the current culture and throws on text that is not a
                    // number.
                    if (s[0] != "")
                        ts += double.Parse(s[0].ToString()) * 3600;
                    if (s[1] != "")
                        ts += double.Parse(s[1].ToString()) * 60;
                    if (s[2] != "")
                        ts += double.Parse(s[2].ToString());
                }
            }
            return ts;
        }

        

        /// <summary>
        /// Expands MainWindow's Expander2 if it is collapsed, before an auto-capture run starts.
        /// </summary>
        private void SwitchToResourceView()
        {
            if (!(Application.Current.MainWindow as MainWindow).Expander2.IsExpanded)
            {
                (Application.Current.MainWindow as MainWindow).Expander2.IsExpanded = true;
            }


        }
    }
}
