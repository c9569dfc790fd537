/*
 * Hosts a dialog for choosing capture sources: a local DirectShow camera with a resolution, a
 * microphone with volume, mute, boost and loudness controls, a second webcam node for picture in
 * picture, and network devices found by discovery. The constructor attaches the control to its
 * dialog and wires events. Loaded then binds the camera and microphone lists from main-window
 * state and saved settings, and each selection event refreshes the resolution list or the connect
 * button labels. The CONNECT/DISCONNECT text on the buttons serves as the connection state.
 * Buttons are clicked programmatically through automation peers so that a USB connection and a
 * network connection never stay open together.
 */
using DirectShowLib;
using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.Controls;
using Zalverex.JalteVio.UI;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Zalverex.QCamera.Main.UserControls;
using static Zalverex.JalteVio.Controls.DeviceInfo;
using MindFusion.Diagramming.Wpf;
using System.Linq;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace Zalverex.QCamera.Main
{
    public partial class UCAddCamera : UserControl
    {
        /// <summary>
        /// Dialog that hosts this control; the Cancel, Cancel2 and Close buttons close it, and its
        /// BeforeClosed event stops polling.
        /// </summary>
        private IDialog dialog_ = null;
        /// <summary>
        /// Device and resolution last connected through btnOK. ChangeConnectState compares them
        /// with the combo selections to decide whether btnOK offers Disconnect.
        /// </summary>
        private DsDevice selectedDevice = null;
        private Resolution selectedResolution = null;
        /// <summary>
        /// Set by BindCamera to the pid/vid of the first device whose saved DevicePath setting is
        /// non-empty.
        /// </summary>
        private string pid_vid_selected = string.Empty;//当前选中的webcam pid vid
        /// <summary>
        /// Raised by btnOK_Click with the selected DsDevice and Resolution, passed as objects.
        /// </summary>
        public event Action<object, object> DeviceSelected;

        /// <summary>
        /// Static, so every instance shares one reference; each constructor replaces it with a new
        /// one-second timer. It is started only after a microphone resolves successfully.
        /// </summary>
        private static DispatcherTimer dispatcherTimer;

        /// <summary>
        /// Chooses how BindResolution picks a default. It is false only when BindCamera finds
        /// neither a main-window camera name nor a saved device, and the largest resolution is then
        /// chosen. Otherwise the saved resolution is used.
        /// </summary>
        bool flagConfig = true;
        /// <summary>
        /// Reachable only through the public constructor's this() chaining, so the captions are
        /// always set before any wiring.
        /// </summary>
        private UCAddCamera()
        {
            InitializeComponent();
            InitText();
        }

        /// <summary>
        /// Fills every caption and tooltip from localized resource strings, one resource key per
        /// control.
        /// </summary>
        private void InitText()
        {
            lblList.Content = ResService.GetString("DOCUMENT_CAMERA_LIST");
            lblDevice.Content = ResService.GetString("DEVICE");
            cmbDevice.ToolTip = ResService.GetString("SELECT_DEVICE");
            lblResolution.Content = ResService.GetString("RESOLUTION");
            cmbResolution.ToolTip = ResService.GetString("SELECT_RESOLUTION");
            btnOK.Content = ResService.GetString("CONNECT");
            btnCancel.Content = ResService.GetString("CANCLE");

            lblMicrophone.Content = ResService.GetString("MICROPHONE_LIST");
            lblMicrophoneDevice.Content = ResService.GetString("DEVICE");
            cmbMicrophoneDevice.ToolTip = ResService.GetString("SELECT_DEVICE");
            volume.Content = ResService.GetString("MICROPHONE");
            chkMute.Content = ResService.GetString("MUTE");
            micBoost.Content = ResService.GetString("MICROPHONE_BOOST");
            chkLoudness.Content = ResService.GetString("LOUDNESS");

            lblPicture.Content = ResService.GetString("PICTURE_IN_PICTURE");
            btnOK2.Content = ResService.GetString("INSERT");
            btnDelete2.Content = ResService.GetString("REMOVE");
            btnCancel2.Content = ResService.GetString("CANCLE");
            btnClose.Content = ResService.GetString("CLOSE");

            chkRtspMute.Content = ResService.GetString("MUTE");
            btnRefresh.Content = ResService.GetString("REFRESH");
            lblNetMode.Content = ResService.GetString("NET_MODE");
            colDeviceName.Header = ResService.GetString("DEVICE_NAME");
            colIP.Header = ResService.GetString("IP");
            colStatus.Header = ResService.GetString("STATUS");
        }

        /// <summary>
        /// Wires the control into the dialog and hooks its handlers. It triggers an initial network
        /// search, registers this control on the main window and restores the RTSP mute checkbox.
        /// </summary>
        public UCAddCamera(IDialog dlg, DsDevice currentDevice) : this()
        {
            dialog_ = dlg;
            dialog_.DisplayTitle = ResService.GetString("INSERT_CAMERA_DEVICES");
            dialog_.SetContent(this);

            // Cleanup on close stops the shared timer and clears the main window's reference to
            // this control.
            dialog_.BeforeClosed += new Action(diglog_BeforeClosed);

            // The selection handlers are attached in code rather than markup, so BindCamera and
            // BindMicrophone can detach them while they reset ItemsSource.
            cmbDevice.SelectionChanged += cmbDevice_SelectionChanged;
            cmbResolution.SelectionChanged += cmbResolution_SelectionChanged;
            cmbMicrophoneDevice.SelectionChanged += cmbMicrophoneDevice_SelectionChanged;
            chkMute.Checked += ChkMute_Checked;
            chkMute.Unchecked += ChkMute_Unchecked;
            Loaded += UCAddCamera_Loaded;

            // LoadDevice's result decides whether the webcam insert button starts enabled.
            btnOK2.IsEnabled = ctrlWebcam.LoadDevice(currentDevice);

            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            dispatcherTimer.Tick += Timer_Tick;


            NetDeviceDiscovery.Instance.DispatcherObject = Dispatcher;
            listNetDevice.ItemsSource = NetDeviceDiscovery.Instance.NetDeviceItems;
            // Clicks Refresh through its automation peer, which raises its Click event so
            // btnRefresh_Click runs a discovery search as if the user had pressed it.
            IInvokeProvider invokeProv = new ButtonAutomationPeer(btnRefresh).GetPattern(PatternInterface.Invoke) as IInvokeProvider;
            if (invokeProv != null)
            {
                invokeProv.Invoke();
            }

            ((Application.Current.MainWindow as MainWindow).ActiveAddCamera) = this;

            // Only the exact saved string "true" checks the box; any other or missing value leaves
            // it unchecked.
            if (SettingService.Get("NetDevice", "IsRtspMute", "false") == "true")
            {
                chkRtspMute.IsChecked = true;
            }
            else
            {
                chkRtspMute.IsChecked = false;
            }
        }
        private void DoCameraNode_OnNetDevicePlayStateChanged(bool bPlay)
        {
            chkRtspMute.Dispatcher.Invoke(new Action<bool>(x =>
            {
            }), bPlay);
        }

        /// <summary>
        /// Persists the unmuted state under a per-OS-user section, "Config-" plus the user name.
        /// Programmatic IsChecked changes also run this.
        /// </summary>
        private void ChkMute_Unchecked(object sender, RoutedEventArgs e)
        {
            int value = 0;
            SettingService.Set("Config-" + Environment.UserName, "Mute", value.ToString());
        }

        /// <summary>
        /// Persists the muted state as "1". It also runs when polling sets IsChecked, so the
        /// setting follows the device.
        /// </summary>
        private void ChkMute_Checked(object sender, RoutedEventArgs e)
        {
            int value = 1;
            SettingService.Set("Config-" + Environment.UserName, "Mute", value.ToString());
        }

        /// <summary>
        /// Stopping first keeps the timer from polling the audio device after the dialog is gone.
        /// The main-window flags are reset through the dispatcher.
        /// </summary>
        private void diglog_BeforeClosed()
        {
            dispatcherTimer.Stop();
             
            this.Dispatcher.Invoke(new Action(() =>
            {
                ((Application.Current.MainWindow as MainWindow).UCAddCameraVisible) = false;
                (Application.Current.MainWindow as MainWindow).ActiveAddCamera = null;
            }));
        }

        
        /// <summary>
        /// Runs once a second while a microphone is resolved and re-reads its settings into the
        /// controls.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            GetAudioDeviceInfo();
        }

        /// <summary>
        /// Mirrors the current audio device into the controls. A return code of 0 means success,
        /// and any other code leaves that control untouched. Setting chkMute.IsChecked raises
        /// Checked or Unchecked, which persist the Mute setting. It does not raise Click, so the
        /// device itself is not muted again.
        /// </summary>
        private void GetAudioDeviceInfo()
        {
            //get volume
            int volume = 0;
            int ret = AudioDeviceManager.GetVolume(out volume);
            if (ret == 0)
            {
                volSlider.Value = volume;
            }
            int mute = 0;
            ret = AudioDeviceManager.GetMute(out mute);
            LogService.Info("GetAudioDeviceInfo mute:" + mute);
            if (ret == 0)
            {
                if (mute == 1)
                {
                    chkMute.IsChecked = true;
                }
                else
                {
                    chkMute.IsChecked = false;
                }
            }
            //get micboolst

            if (boost.Visibility == Visibility.Visible)
            {
                float micBoost = 0;
                ret = AudioDeviceManager.GetMicrophoneBoostLevel(out micBoost);
                if (ret == 0)
                {
                    micSlider.Value = micBoost;
                }
            }

            //get loudness
            if (loudness.Visibility == Visibility.Visible)
            {
                int loudnessValue = 0;
                ret = AudioDeviceManager.GetLoudness(out loudnessValue);
                if (ret == 0)
                {
                    if (1 == loudnessValue)
                    {
                        chkLoudness.IsChecked = true;
                    }
                    else
                    {
                        chkLoudness.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the camera combo. The selection order is: the camera name the main window is
        /// connected to, then the first device with a saved DevicePath entry for its pid/vid, then
        /// index 0. Setting an index fires cmbDevice_SelectionChanged, which binds the resolutions.
        /// </summary>
        private void BindCamera()
        {
            DsDevice wcDevice = null;
            if ((Application.Current.MainWindow as MainWindow).IsExistWebCameraNode())
            {
                // When a webcam node exists, its device is passed to the device query and the node
                // is reloaded at 640x480.
                wcDevice = (Application.Current.MainWindow as MainWindow).webCameraNode.Device;

                (Application.Current.MainWindow as MainWindow).webCameraNode.ReLoadVideo(wcDevice, 640, 480);
            }
            DsDevice[] devices = CameraDeviceManager.GetAllAvailableCameraDevice(wcDevice).ToArray();


            // Detached so that clearing and reassigning ItemsSource does not fire a resolution
            // rebind on a null or stale item. It is reattached before any SelectedIndex is set, so
            // the chosen index does fire the handler.
            this.cmbDevice.SelectionChanged -= cmbDevice_SelectionChanged;
            cmbDevice.ItemsSource = null;

            this.cmbDevice.SelectedIndex = -1; //第一次加载时此行起作用
            cmbDevice.ItemsSource = devices;
            cmbDevice.DisplayMemberPath = "Name";
            this.cmbDevice.SelectionChanged += cmbDevice_SelectionChanged;
            // If the connected camera name matches no device, no index is set here and flagConfig
            // keeps its previous value.
            if ((Application.Current.MainWindow as MainWindow).cameraNodeDisplayName != string.Empty)
            {
                for (int i = 0; i < devices.Length; i++)
                {
                    if (devices[i].Name == (Application.Current.MainWindow as MainWindow).cameraNodeDisplayName)
                    {
                        cmbDevice.SelectedIndex = i;
                        break;
                    }
                }
            }
            else
            {
                flagConfig = false;
                // Example: devices [A, B] where only B has a saved DevicePath entry gives
                // SelectedIndex 1 and flagConfig true. With no saved entry, the index falls back
                // to 0 and flagConfig is false.
                for (int i = 0; i < devices.Length; i++)
                {
                    string pid_vid = string.Empty;
                    JalteVioCommon.GetUSB_Pid_Vid(devices[i].DevicePath, out pid_vid);
                    if (SettingService.Get("CameraDevicePath", "DevicePath" + pid_vid, string.Empty) != string.Empty)
                    {
                        pid_vid_selected = pid_vid;
                        flagConfig = true;
                        cmbDevice.SelectedIndex = i;
                        break;
                    }
                }
                if (!flagConfig)
                {
                    cmbDevice.SelectedIndex = 0;
                }          
            }
        }
        /// <summary>
        /// Fills the resolution combo and picks its default. Each SelectedIndex assignment fires
        /// cmbResolution_SelectionChanged and so ChangeConnectState. The method reads
        /// cmbDevice.SelectedItem, so it expects a selected camera.
        /// </summary>
        private void BindResolution(List<Zalverex.JalteVio.Controls.DeviceInfo.Resolution> list)
        {
            cmbResolution.ItemsSource = null;
            cmbResolution.ItemsSource = list;

            cmbResolution.DisplayMemberPath = "DisplayResolution";
            // CurrentDevice is read only once CurrentResolution is non-null. btnOK's disconnect
            // path clears both together. If no DisplayResolution matches, nothing is selected.
            if ((Application.Current.MainWindow as MainWindow).CurrentResolution != null && (Application.Current.MainWindow as MainWindow).CurrentDevice.Name == (cmbDevice.SelectedItem as DsDevice).Name)
            {
                int index = 0;
                foreach (Resolution r in list)
                {
                    if (r.DisplayResolution == (Application.Current.MainWindow as MainWindow).CurrentResolution.DisplayResolution)
                    {
                        cmbResolution.SelectedIndex = index;
                        break;
                    }
                    index++;
                }
            }
            else
            {
                // Largest-area pick. Example: 640x480 (307200), 1920x1080 (2073600), 1280x720
                // (921600) gives index 1. The comparison is strict, so a tie keeps the earlier
                // entry.
                if (!flagConfig)
                {
                    int maxScopeValue = 0;
                    int num = 0;
                    int maxScopeIndex = 0;
                    foreach (Resolution r in list)
                    {
                        if (num == 0)
                        {
                            maxScopeValue = r.Width * r.Height;
                        }
                        else
                        {
                            if ((r.Width * r.Height) > maxScopeValue)
                            {
                                maxScopeIndex = num;
                                maxScopeValue = r.Width * r.Height;
                            }
                        }
                        num++;
                    }
                    cmbResolution.SelectedIndex = maxScopeIndex;
                }
                else
                {
                    // The saved resolution for this device's pid/vid wins and ends the scan. The
                    // largest area is tracked only over entries seen before a match, and it is
                    // used only when no resolution was saved. A saved value that matches nothing
                    // leaves the selection unset here.
                    int index = 0;
                    string pid_vid;
                    JalteVioCommon.GetUSB_Pid_Vid(((DsDevice)cmbDevice.SelectedItem).DevicePath, out pid_vid);
                    string resolution = SettingService.Get("CameraDeviceResolution", "DeviceResolution" + pid_vid, string.Empty);
                    int maxScopeValue = 0;
                    int num = 0;
                    int maxScopeIndex = 0;
                    foreach (Resolution r in list)
                    {
                        if (r.DisplayResolution != string.Empty && r.DisplayResolution.Equals(resolution))
                        {
                            cmbResolution.SelectedIndex = index;
                            break;
                        }
                        else
                        {
                            if ((r.Width * r.Height) > maxScopeValue)
                            {
                                maxScopeValue = r.Width * r.Height;
                                maxScopeIndex = index;
                            }
                        }
                        index++;
                    }
                    if (string.IsNullOrEmpty(resolution))
                    {
                        cmbResolution.SelectedIndex = maxScopeIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the microphone combo with the same detach and reattach pattern as the camera
        /// combo. The order is: the saved microphone name, then the first entry containing the
        /// saved webcam name. Setting an index fires cmbMicrophoneDevice_SelectionChanged, which
        /// resolves the device and starts polling.
        /// </summary>
        private void BindMicrophone()
        {
            List<string> audioList = JalteVio.Controls.CameraDeviceManager.GetAllAudio();

            this.cmbMicrophoneDevice.SelectionChanged -= cmbMicrophoneDevice_SelectionChanged;
            cmbMicrophoneDevice.ItemsSource = null;

            this.cmbMicrophoneDevice.SelectedIndex = -1; //第一次加载时此行起作用
            this.cmbMicrophoneDevice.ItemsSource = audioList;
            this.cmbMicrophoneDevice.SelectionChanged += cmbMicrophoneDevice_SelectionChanged;

            string config = SettingService.Get("Config-" + Environment.UserName, "Microphone", string.Empty);
            if (config != string.Empty)
            {
                for (int i = 0; i < audioList.Count; i++)
                {
                    LogService.Info("list audio:" + audioList[i] + " , config audio:" + config);
                    if (audioList[i] == config)
                    {
                        LogService.Info("list audio:" + audioList[i] + " == config audio:" + config);
                        cmbMicrophoneDevice.SelectedIndex = i;
                        break;
                    }
                }
            }
            else
            {
                // string.Contains returns true for an empty search string, so with no saved webcam
                // name the first microphone is picked.
                string webcameraName = SettingService.Get("Config-" + Environment.UserName, "Webcamera Name", string.Empty);
                for (int i = 0; i < audioList.Count; i++)
                {
                    if (audioList[i].Contains(webcameraName))
                    {
                        cmbMicrophoneDevice.SelectedIndex = i;
                        flagConfig = true;
                        break;
                    }
                }
                if (!flagConfig)
                {
                    cmbMicrophoneDevice.SelectedIndex = 0;
                }
            }
            // With no microphones at all, every audio panel is hidden, which also stops
            // GetAudioDeviceInfo from touching boost and loudness.
            if (audioList.Count == 0)
            {
                mic.Visibility = Visibility.Collapsed;
                boost.Visibility = Visibility.Collapsed;
                loudness.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Sets both connect buttons from the current state. While a network device plays, btnOK
        /// offers Connect and the network button offers Disconnect. Otherwise btnOK is enabled only
        /// when both a device and a resolution are selected. It reads Disconnect only when the
        /// selection equals the connected pair by DevicePath and DisplayResolution text.
        /// </summary>
        public void ChangeConnectState()
        {
            if ((Application.Current.MainWindow as MainWindow).doCameraNode.IsNetDevicePlaying == false)
            {
                btnOpenNetDevice.Content = ResService.GetString("CONNECT");
                DsDevice device = cmbDevice.SelectedItem == null ? null : (cmbDevice.SelectedItem as DsDevice);
                Resolution resolution = cmbResolution.SelectedItem == null ? null : (cmbResolution.SelectedItem as Resolution);
                if (device == null || resolution == null)
                {
                    // The early return leaves btnOK's label as it was; only its enabled state
                    // changes.
                    btnOK.IsEnabled = false;
                    return;
                }
                else
                {
                    btnOK.IsEnabled = true;
                }
                if (selectedDevice == null || selectedResolution == null)
                {
                    btnOK.Content = ResService.GetString("CONNECT");
                }
                else if (selectedDevice.DevicePath.Equals(device.DevicePath) && selectedResolution.DisplayResolution.Equals(resolution.DisplayResolution))
                {
                    btnOK.Content = ResService.GetString("DISCONNECT");
                }
                else
                {
                    btnOK.Content = ResService.GetString("CONNECT");
                }
            }
            else
            {
                btnOK.Content = ResService.GetString("CONNECT");
                btnOpenNetDevice.Content = ResService.GetString("DISCONNECT");
            }
        }

        /// <summary>
        /// The connected pair is copied from the main window before binding. The selection events
        /// fired during binding call ChangeConnectState, which compares against these fields.
        /// </summary>
        private void UCAddCamera_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            selectedDevice = (Application.Current.MainWindow as MainWindow).CurrentDevice;
            selectedResolution = (Application.Current.MainWindow as MainWindow).CurrentResolution;

            BindCamera();
            BindMicrophone();

            ChangeConnectState();

            // Shows the remembered webcam name, which starts empty unless a webcam was inserted
            // earlier.
            ctrlWebcam.SelectdWebcam = selWebCameraName_;

            // Remove is offered only while a webcam node is on the diagram.
            if ((Application.Current.MainWindow as MainWindow).IsExistWebCameraNode())
            {
                btnDelete2.IsEnabled = true;
            }
            else
            {
                btnDelete2.IsEnabled = false;
            }
        }

        /// <summary>
        /// Rebinds resolutions for the newly selected camera. The webcam node's device, if any, is
        /// passed along as in BindCamera.
        /// </summary>
        private void cmbDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DsDevice wcDevice = null;
            if ((Application.Current.MainWindow as MainWindow).IsExistWebCameraNode())
            {
                wcDevice = (Application.Current.MainWindow as MainWindow).webCameraNode.Device;
            }
            DsDevice[] devices2 = CameraDeviceManager.GetAllAvailableCameraDevice(wcDevice).ToArray();
            List<Resolution> list = JalteVio.Controls.CameraDeviceManager.GetInstance().GetAllAvailableResolution(cmbDevice.SelectedItem as DsDevice);

            //去除重复
            List<Resolution> listResolution = new List<Resolution>();
            List<string> alreadHave = new List<string>();
            foreach (Resolution r in list)
            {
                if (!alreadHave.Contains(r.DisplayResolution))
                {
                    alreadHave.Add(r.DisplayResolution);
                    listResolution.Add(r);
                }
            }

            // BindResolution then chooses the default; ChangeConnectState covers the case where it
            // selected nothing.
            BindResolution(listResolution);

            ChangeConnectState();
        }

        private void cmbResolution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangeConnectState();
        }
        /// <summary>
        /// Resolves the chosen microphone and loads its settings into the controls. Polling is
        /// stopped first so ticks do not read a device that is being switched, and it restarts only
        /// when resolution succeeds.
        /// </summary>
        private void cmbMicrophoneDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            dispatcherTimer.Stop();

            string selectedvalue = cmbMicrophoneDevice.SelectedValue.ToString();
            SettingService.Set("Config-" + Environment.UserName, "Microphone", selectedvalue);

            // The ID buffer has a capacity of 56 characters, and that capacity is passed along as
            // the limit.
            StringBuilder deviceID = new StringBuilder(56);
            int ret = AudioDeviceManager.GetDevice(1, selectedvalue, deviceID, deviceID.Capacity);
            LogService.Info("GetDevice return:" + ret);
            if (ret == 0)
            {
                // Stored before the get and set calls that follow, which take no device argument.
                AudioDeviceManager.currentDeviceId = deviceID.ToString();

                mic.Visibility = Visibility.Visible;
                //get volume
                int volume = 0;
                ret = AudioDeviceManager.GetVolume(out volume);
                if (ret == 0)
                {
                    volSlider.Value = volume;
                }

                int mute = 0;
                ret = AudioDeviceManager.GetMute(out mute);
                LogService.Info("cmbMicrophoneDevice_SelectionChanged mute:" + mute);
                if (ret == 0)
                {
                    if (mute == 1)
                    {
                        chkMute.IsChecked = true;
                    }
                    else
                    {
                        chkMute.IsChecked = false;
                    }
                }

                // Persists whatever mute value was read; if GetMute failed, this stores 0.
                SettingService.Set("Config-" + Environment.UserName, "Mute", mute.ToString());

                //get mic boost
                int boostPart = AudioDeviceManager.GetMicrophoneBoostPart(AudioDeviceManager.GetMicBoostDesc(AudioDeviceManager.languageType));
                // A part value of 0 shows the boost slider. Its range and step come from the
                // device, so slider values stay on the device's steps.
                if (boostPart == 0)
                {
                    boost.Visibility = Visibility.Visible;

                    float rangeMin = 0;
                    float rangeMax = 0;
                    float step = 0;
                    ret = AudioDeviceManager.GetMicrophoneBoostRange(out rangeMin, out rangeMax, out step);
                    if (ret == 0)
                    {
                        micSlider.Minimum = rangeMin;
                        micSlider.Maximum = rangeMax;

                        micSlider.LargeChange = step;
                        micSlider.SmallChange = step;
                        micSlider.TickFrequency = step;

                        float micBoost = 0;
                        ret = AudioDeviceManager.GetMicrophoneBoostLevel(out micBoost);
                        if (ret == 0)
                        {
                            micSlider.Value = micBoost;
                        }
                    }
                }
                else
                {
                    boost.Visibility = Visibility.Collapsed;
                }

                //get loudness
                int ldPart = AudioDeviceManager.GetMicLoudnessPart(AudioDeviceManager.GetMicLoudnessDesc(AudioDeviceManager.languageType));
                if (ldPart == 0)
                {
                    loudness.Visibility = Visibility.Visible;

                    int loudnessValue = 0;
                    ret = AudioDeviceManager.GetLoudness(out loudnessValue);
                    if (ret == 0)
                    {
                        if (1 == loudnessValue)
                        {
                            chkLoudness.IsChecked = true;
                        }
                        else
                        {
                            // If loudness is off, it is switched on here. The checkbox is then
                            // checked regardless of SetLoudness's return code.
                            ret = AudioDeviceManager.SetLoudness(1);                        
                            chkLoudness.IsChecked = true;
                        }
                    }
                }
                else
                {
                    loudness.Visibility = Visibility.Collapsed;
                }

                dispatcherTimer.Start();
            }
            else if (ret == 6)//未找到选中的设备
            {
                // Return code 6 hides every audio panel and records the device as unmuted. Polling
                // stays stopped.
                mic.Visibility = Visibility.Collapsed;
                boost.Visibility = Visibility.Collapsed;
                loudness.Visibility = Visibility.Collapsed;
                int mute = 0;
                SettingService.Set("Config-" + Environment.UserName, "Mute", mute.ToString());
            }
            else
            {
                // Any other failure shows the library's error text, and the timer stays stopped.
                JalteVio.UI.MessageBox.Show(AudioDeviceManager.GetErrorString(ret), "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Disconnects only when the network button currently reads Disconnect. It clicks that
        /// button through automation so btnOpenNetDevice_Click's disconnect branch does the work.
        /// </summary>
        public void DisconnectNetDevice()
        {
            if (btnOpenNetDevice.Content.ToString().Equals(ResService.GetString("DISCONNECT")))
            {
                IInvokeProvider invokeProv = new ButtonAutomationPeer(btnOpenNetDevice).GetPattern(PatternInterface.Invoke) as IInvokeProvider;
                if (invokeProv != null)
                {
                    invokeProv.Invoke();
                }
            }
        }
        /// <summary>
        /// Toggles the USB camera connection, using btnOK's label as the state. Both branches then
        /// refresh the webcam list against the resulting connected device and sync the webcam name
        /// and path from the main window.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (btnOK.Content.ToString().Equals(ResService.GetString("CONNECT")))
            {
                //Disconnect net device
                if (btnOpenNetDevice.Content.ToString().Equals(ResService.GetString("DISCONNECT")))
                {
                    IInvokeProvider invokeProv = new ButtonAutomationPeer(btnOpenNetDevice).GetPattern(PatternInterface.Invoke) as IInvokeProvider;
                    if (invokeProv != null)
                    {
                        invokeProv.Invoke();
                    }
                }
                // One-shot timer: after one second it hides the diagram panel label and stops
                // itself.
                DispatcherTimer dt = new DispatcherTimer();
                dt.Interval = TimeSpan.FromSeconds(1);
                dt.Tick += (object ss, EventArgs ee) =>
                    {
                        (Application.Current.MainWindow as MainWindow).setDiagramPanelLableVisibility(false);
                        dt.Stop();
                    };
                dt.Start();

                // Subscribers receive the combo selections; the fields below then record them as
                // the connected pair for ChangeConnectState.
                if (DeviceSelected != null)
                {
                    DeviceSelected(cmbDevice.SelectedItem, cmbResolution.SelectedItem);
                }
                selectedDevice = (DsDevice)cmbDevice.SelectedItem;
                selectedResolution = (Resolution)cmbResolution.SelectedItem;
                btnOK.Content = ResService.GetString("DISCONNECT");
                SettingService.Set("Connection", "LastConnection", "Usb");
            }
            else
            {
                // Disconnect runs only when a pair was recorded; otherwise the label stays
                // Disconnect and the main window is untouched.
                if (selectedDevice != null && selectedResolution != null)
                {
                    (Application.Current.MainWindow as MainWindow).doCameraNode.DisConnectVideo();
                    (Application.Current.MainWindow as MainWindow).DisableDeviceFuction();
                    (Application.Current.MainWindow as MainWindow).cameraNodeDisplayName = string.Empty;
                    (Application.Current.MainWindow as MainWindow).CurrentDevice = null;
                    (Application.Current.MainWindow as MainWindow).CurrentResolution = null;
                    (Application.Current.MainWindow as MainWindow).setDiagramPanelLableVisibility(true);
                    (Application.Current.MainWindow as MainWindow).SetDiagramPanelLableText(ResService.GetString("CAMERA_IS_NOT_CONNECTED"));
                    selectedDevice = null;
                    selectedResolution = null;
                    btnOK.Content = ResService.GetString("CONNECT");
                }
            }
            // After a disconnect selectedDevice is null, and that null is passed on.
            bool IsValidateCurWebcam = ctrlWebcam.LoadDevice(selectedDevice);

            //防止重启后，已保存选择WebCamera不存在的情况
            if ((Application.Current.MainWindow as MainWindow).IsExistWebCameraNode())
            {
                // The remembered name and path are taken from the live webcam node. Without a node
                // only the path is cleared, so a saved webcam that no longer exists is not treated
                // as selected.
                this.selWebCameraName_ = (Application.Current.MainWindow as MainWindow).webCameraNode.CameraDisplayName;
                this.selWebCameraPath_ = (Application.Current.MainWindow as MainWindow).webCameraNode.Device.DevicePath;
            }
            else
            {
                this.selWebCameraPath_ = "";
            }
            ctrlWebcam.SelectdWebcam = selWebCameraName_;
            btnOK2.IsEnabled = IsValidateCurWebcam;

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            dialog_.Close();
        }

        /// <summary>
        /// Raised with the webcam name and ctrlWebcam's selected device whenever SelWebCameraName
        /// or SelWebCameraPath changes.
        /// </summary>
        public event Action<string, DsDevice> SelectedWebCamera;
        private string selWebCameraName_ = string.Empty;
        public string SelWebCameraName
        {
            get
            {
                return selWebCameraName_;
            }
            set
            {
                // A value equal to the current one, ignoring case, changes nothing and raises no
                // event.
                if (selWebCameraName_.Equals(value, StringComparison.CurrentCultureIgnoreCase))
                {
                    return;
                }
                selWebCameraName_ = value;
                if (SelectedWebCamera != null)
                {
                    SelectedWebCamera(selWebCameraName_, ctrlWebcam.SelectDevice);
                }
            }
        }

        private string selWebCameraPath_ = string.Empty;
        public string SelWebCameraPath
        {
            get
            {
                return selWebCameraPath_;
            }
            set
            {
                // The static string.Equals also compares null values without throwing.
                if (string.Equals(selWebCameraPath_, value, StringComparison.CurrentCultureIgnoreCase))
                {
                    return;
                }
                selWebCameraPath_ = value;
                if (SelectedWebCamera != null)
                {
                    SelectedWebCamera(selWebCameraName_, ctrlWebcam.SelectDevice);
                }
            }
        }

        /// <summary>
        /// Inserts the webcam chosen in ctrlWebcam. Choosing the same path does nothing. Choosing a
        /// different path while one is set stops the old node and removes it from the diagram
        /// first.
        /// </summary>
        private void btnOK2_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelWebCameraPath == this.ctrlWebcam.SelectedWebcamPath)
            {
                return;
            }
            if (this.SelWebCameraPath != string.Empty && this.ctrlWebcam.SelectedWebcamPath != string.Empty && this.SelWebCameraPath != this.ctrlWebcam.SelectedWebcamPath)
            {
                (Application.Current.MainWindow as MainWindow).webCameraNode.Stop();
                (Application.Current.MainWindow as MainWindow).diagram.Nodes.Remove((Application.Current.MainWindow as MainWindow).webCameraNode);
            }

            // The name is written to the field directly and the path through its property. The
            // single SelectedWebCamera event therefore fires once, after both are updated, and
            // carries the new name.
            selWebCameraName_ = ctrlWebcam.SelectdWebcam;
            this.SelWebCameraPath = ctrlWebcam.SelectedWebcamPath;

            // The camera list is rebuilt because the webcam node's device is part of the device
            // query.
            this.cmbResolution.ItemsSource = null;
            this.BindCamera();

            if ((Application.Current.MainWindow as MainWindow).IsExistWebCameraNode())
            {
                btnDelete2.IsEnabled = true;
            }
            else
            {
                btnDelete2.IsEnabled = false;
            }
        }

        private void btnCancel2_Click(object sender, RoutedEventArgs e)
        {
            this.dialog_.Close();
        }

        /// <summary>
        /// Stops and removes the webcam node if there is one. The fields are cleared directly, so
        /// no SelectedWebCamera event is raised. The camera list is then rebuilt.
        /// </summary>
        private void btnDelete2_Click(object sender, RoutedEventArgs e)
        {
            if ((Application.Current.MainWindow as MainWindow).IsExistWebCameraNode())
            {
                (Application.Current.MainWindow as MainWindow).webCameraNode.Stop();
                (Application.Current.MainWindow as MainWindow).diagram.Nodes.Remove((Application.Current.MainWindow as MainWindow).webCameraNode);
                selWebCameraName_ = string.Empty;
                selWebCameraPath_ = string.Empty;
            }
            btnDelete2.IsEnabled = false;

            this.BindCamera();
        }
        public void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.dialog_.Close();
        }

        /// <summary>
        /// Click is raised only by user interaction, so only a user toggle mutes or unmutes the
        /// device. Checked and Unchecked persist the setting.
        /// </summary>
        private void chkMute_Click(object sender, RoutedEventArgs e)
        {
            if (chkMute.IsChecked.Value)
            {
                AudioDeviceManager.Mute();
            }
            else
            {
                AudioDeviceManager.UnMute();
            }
        }

        /// <summary>
        /// Applies the checkbox to the device and shows the library's error text on any non-zero
        /// return code.
        /// </summary>
        private void chkLoudness_Click(object sender, RoutedEventArgs e)
        {
            int value = 0;
            if (chkLoudness.IsChecked.Value)
            {
                value = 1;
            }

            int ret = AudioDeviceManager.SetLoudness(value);
            if (ret != 0)
            {
                JalteVio.UI.MessageBox.Show(AudioDeviceManager.GetErrorString(ret), "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void MicSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is truncated before being sent, so 12.7 becomes 12.0.
            int ret = AudioDeviceManager.SetMicrophoneBoostLevel((float)(int)micSlider.Value);
            if (ret != 0)
            {
                JalteVio.UI.MessageBox.Show(AudioDeviceManager.GetErrorString(ret), "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Applies the slider volume and persists Mute as "1" only when the volume is 0. For
        /// example, 0 stores "1" and 35 stores "0".
        /// </summary>
        private void VolSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int volumeValue = (int)volSlider.Value;

            int ret = AudioDeviceManager.SetVolume(volumeValue);

            int mute = 0;
            if (volumeValue == 0)
            {
                mute = 1;
            }
            SettingService.Set("Config-" + Environment.UserName, "Mute", mute.ToString());
        }

        /// <summary>
        /// Toggles the network device connection, using the button's label as the state. Connecting
        /// requires a selected list item, may prompt for a password, closes any USB connection,
        /// then starts the stream and saves the connection details.
        /// </summary>
        private void btnOpenNetDevice_Click(object sender, RoutedEventArgs e)
        {
            if (btnOpenNetDevice.Content.ToString().Equals(ResService.GetString("CONNECT")))
            {
                NetDeviceItem item = listNetDevice.SelectedItem as NetDeviceItem;
                if (item == null)
                {
                    return;
                }
                // A login prompt appears only when the stored credential is non-empty and differs
                // from both the empty-string value from NetDeviceItem.encryptMd5 and the last
                // saved login. Cancelling aborts the connect; confirming saves the new value.
                if (item.CryptedPassword != null && item.CryptedPassword.Length > 0)
                {
                    string lastLoginPwd = SettingService.Get("NetDevice", "LastLoginPassword", "");
                    if (item.CryptedPassword != NetDeviceItem.encryptMd5("") && item.CryptedPassword != lastLoginPwd)
                    {
                        QDialog dialog_deviceLogin = new QDialog();
                        UCNetDeviceLogin ucCtrl = new UCNetDeviceLogin(dialog_deviceLogin);
                        ucCtrl.DeviceName = item.Name;
                        ucCtrl.Password = item.CryptedPassword;
                        dialog_deviceLogin.Owner = Window.GetWindow(this);
                        dialog_deviceLogin.ShowInTaskbar = false;
                        var r = dialog_deviceLogin.ShowDialog();
                        if (!r.HasValue || !r.Value)
                        {
                            return;
                        }
                        else
                        {
                            SettingService.Set("NetDevice", "LastLoginPassword", ucCtrl.CryptInputPassword);
                        }
                    }
                }
                // Clicking btnOK while it reads Disconnect closes the USB camera before the
                // network stream starts.
                if (btnOK.Content.ToString().Equals(ResService.GetString("DISCONNECT")))
                {
                    IInvokeProvider invokeProv = new ButtonAutomationPeer(btnOK).GetPattern(PatternInterface.Invoke) as IInvokeProvider;
                    if (invokeProv != null)
                    {
                        invokeProv.Invoke();
                    }
                }

                (Application.Current.MainWindow as MainWindow).AdjustVideoSource(3840, 2160);
                NetDeviceDiscovery.ConnectedURL = item.URL;
                NetDeviceDiscovery.ConnectedDeviceModel = item.DevicModel;
                (Application.Current.MainWindow as MainWindow).doCameraNode.SetNetDeviceMute(chkRtspMute.IsChecked.HasValue ? chkRtspMute.IsChecked.Value : false);
                (Application.Current.MainWindow as MainWindow).doCameraNode.StartNetDevice(new Uri(item.URL), false);
                (Application.Current.MainWindow as MainWindow).EnableNetDeviceFuction();

                SettingService.Set("Config-" + Environment.UserName, "LastNetDeviceIP", NetDeviceDiscovery.ConnectedIP);
                SettingService.Set("Connection", "LastDeviceModel", string.Format("{0}", (int)NetDeviceDiscovery.ConnectedDeviceModel));
                // For this model, the helper singleton receives the address and credentials, which
                // are also saved.
                if (NetDeviceDiscovery.ConnectedDeviceModel == ZalverexDeviceModel.Q100W)
                {
                    QCamera.Q100WHelper.Q100WHelper.Instance.TargetIPAddress = NetDeviceDiscovery.ConnectedIP;
                    QCamera.Q100WHelper.Q100WHelper.Instance.AccessName = item.AccountName;
                    QCamera.Q100WHelper.Q100WHelper.Instance.AccessPassword = item.Password;

                    SettingService.Set("Connection", "LastAccessName", QCamera.Q100WHelper.Q100WHelper.Instance.AccessName);
                    SettingService.Set("Connection", "LastAccessPassword", QCamera.Q100WHelper.Q100WHelper.Instance.AccessPassword);
                    // The delegate is async. Invoke returns once it reaches its first await, and
                    // the brightness control is filled with a 0 to 255 range only after
                    // GetBrightness completes.
                    this.Dispatcher.Invoke(async delegate
                    {
                        await QCamera.Q100WHelper.Q100WHelper.Instance.GetBrightness();
                        Brightness brightness = new Brightness();
                        brightness.Min = 0;
                        brightness.Max = 255;
                        brightness.Current = QCamera.Q100WHelper.Q100WHelper.Instance.CurrentBrightness;
                        brightness.SlideEnable = true;
                        (Application.Current.MainWindow as MainWindow).UCNetBright.InitData(brightness);
                    });
                }
                btnOpenNetDevice.Content = ResService.GetString("DISCONNECT");

                // One second after connecting, the panel label is hidden and an autofocus command
                // is sent; the timer stops after its first tick.
                DispatcherTimer dt = new DispatcherTimer();
                dt.Interval = TimeSpan.FromSeconds(1);
                dt.Tick += (object ss, EventArgs ee) =>
                {
                    (Application.Current.MainWindow as MainWindow).setDiagramPanelLableVisibility(false);
                    dt.Stop();
                    NetDeviceDiscovery.Instance.SendCmd(NetDeviceDiscovery.QPC_CMD.QPC_NET_CMD_AutoFocus, "");
                };
                dt.Start();

                // Only the first item with the connected URL is marked connected.
                for (var i = 0; i < NetDeviceDiscovery.Instance.NetDeviceItems.Count; i++)
                {
                    if (NetDeviceDiscovery.Instance.NetDeviceItems[i].URL == NetDeviceDiscovery.ConnectedURL)
                    {
                        NetDeviceDiscovery.Instance.NetDeviceItems[i].IsConnected = true;
                        break;
                    }
                }
                SettingService.Set("Connection", "LastConnection", "Net");
            }
            else
            {
                (Application.Current.MainWindow as MainWindow).setDiagramPanelLableVisibility(true);
                (Application.Current.MainWindow as MainWindow).doCameraNode.StopNetDevice();
                (Application.Current.MainWindow as MainWindow).DisableNetDeviceFuction();
                btnOpenNetDevice.Content = ResService.GetString("CONNECT");
                // Clears the connected mark on items matching the URL, or on every item when no
                // URL was recorded. The URL is reset afterwards.
                for (int i = 0; i < NetDeviceDiscovery.Instance.NetDeviceItems.Count; i++)
                {
                    if (NetDeviceDiscovery.Instance.NetDeviceItems[i].URL == NetDeviceDiscovery.ConnectedURL)
                    {
                        NetDeviceDiscovery.Instance.NetDeviceItems[i].IsConnected = false;
                    }
                    else if (NetDeviceDiscovery.ConnectedURL == string.Empty)
                    {
                        NetDeviceDiscovery.Instance.NetDeviceItems[i].IsConnected = false;
                    }
                }
                NetDeviceDiscovery.ConnectedURL = string.Empty;
            }
        }

        /// <summary>
        /// Detaches itself first, so one subscription handles one error. It then restores the
        /// label, disables network features and clicks Disconnect if the button offers it.
        /// </summary>
        void DoCameraNode_EncounteredError(object sender, Zalverex.JalteVio.Controls.QDoCameraNode.VlcEncounteredErrorEventArgs e)
        {
            (Application.Current.MainWindow as MainWindow).doCameraNode.EncounteredError -= DoCameraNode_EncounteredError;
            (Application.Current.MainWindow as MainWindow).setDiagramPanelLableVisibility(true);
            (Application.Current.MainWindow as MainWindow).DisableNetDeviceFuction();
            DisconnectNetDevice();
        }

        /// <summary>
        /// The list is detached before the search and reattached after it, so the view rebinds to
        /// the discovery collection. The helper singleton runs its own search as well.
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            listNetDevice.ItemsSource = null;
            NetDeviceDiscovery.Instance.DispatcherObject = Dispatcher;
            NetDeviceDiscovery.Instance.Search();
            listNetDevice.ItemsSource = NetDeviceDiscovery.Instance.NetDeviceItems;
            QCamera.Q100WHelper.Q100WHelper.Instance.Search();
        }
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Sends a raw text command to the discovery service.
        /// </summary>
        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            NetDeviceDiscovery.Instance.SendCmd("Zoomout\r\n");
        }

        /// <summary>
        /// Applies RTSP mute to the playing network stream and saves it as "true" or "false", which
        /// the constructor reads back.
        /// </summary>
        private void chkRtspMute_Click(object sender, RoutedEventArgs e)
        {
            bool bMute = chkRtspMute.IsChecked.HasValue ? chkRtspMute.IsChecked.Value : false;
            (Application.Current.MainWindow as MainWindow).doCameraNode.SetNetDeviceMute(bMute);

            SettingService.Set("NetDevice", "IsRtspMute", bMute ? "true" : "false");
        }
    }
}
