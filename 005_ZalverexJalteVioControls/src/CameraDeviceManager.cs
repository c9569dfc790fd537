/*
 * Finds video and audio capture devices through DirectShowLib, watches a camera button through a
 * native SDK, reads and sets image properties on a chosen camera, and passes text messages to
 * other processes with WM_COPYDATA. The button path runs in a fixed order: InitCamera checks that
 * the SDK sees a camera, initializes it, sets _hasInited and then starts a 100 ms timer. Each tick
 * of that timer reads one register in TCallback, turns two of its bits into a Click event, and
 * calls UninitCamera if the read fails. StartMonitor is a second way to watch the button: it runs
 * a polling loop on the thread pool until _hasStartMonitor is cleared. The property getters and
 * setters share the cached iam_vpa and iam_cc interfaces, so the device argument of a setter
 * matters only while its cache is empty. Most of the static listing helpers enumerate the system's
 * devices again on every call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using DirectShowLib;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// Instance members hold the SDK state, the timer and the cached property interfaces, and
    /// GetInstance hands out one shared instance of them. Static members only list devices, set
    /// camera-control values or send messages, and need no instance.
    /// </summary>
    public class CameraDeviceManager
    {
        #region 设备类型【对 QD3900,QWC-004 ,QWC-005研究不深入】
        /// <summary>
        /// Members are numbered 0 to 11 and then 13, so no member has the value 12. Only the
        /// members that have a path fragment below can come back from GetCameraType.
        /// </summary>
        public enum CameraType
        {
            QPC35 = 0,
            QIT25 = 1,
            QPC20 = 2,
            QPC80H2=3,
            QD3900=4,
            QWC_004 = 5,
            QPC20_DY = 6,
            QPC22=7,
            QPC20F2=8,
            QD5000=9,
            QPC80H3=10,
            Other = 11,
            // DC30 is the usb#vid_0000&pid_5001 camera that GetCameraType gives as QPC35. No path
            // fragment is known for Q100W, so GetCameraType never returns it.
            DC30 = QPC35,
            Q100W = 13
        }

        /// <summary>
        /// The fragments are lowercase and are matched against DirectShow device paths with the
        /// case-sensitive string.Contains. A path written in uppercase therefore matches none of
        /// them, and GetCameraType returns Other for it.
        /// </summary>
        public const string QPC35_VIDPID = "usb#vid_0000&pid_5001";
        public const string QIT25_VIDPID = "usb#vid_eb1a&pid_7595";
        public const string QPC20_VIDPID = "usb#vid_1ad8&pid_c38c";
        public const string QPC80H2_VIDPID = "usb#vid_0c45&pid_62c0";
        public const string QD3900_VIDPID = "usb#vid_2757&pid_1303";
        public const string QWC_004_VIDPID = "usb#vid_0735&pid_0269";
        public const string QPC20_DY_VIDPID = "usb#vid_0ac8&pid_3370";
        public const string QPC22_VIDPID = "usb#vid_0edc&pid_3080";
        public const string QPC20F2_VIDPID = "usb#vid_eb1a&pid_279e";
        public const string QD5000_VIDPID = "usb#vid_1d6b&pid_010a";
        public const string QPC80H3_VIDPID = "usb#vid_1d6b&pid_010b";

        #endregion


        #region Camera SDK

        // 状态码
        private const int S_OK = 0; //Success codes
        /// <summary>
        /// Both button watchers read this register, TCallback on each timer tick and
        /// GetClickedValue in its loop. Both read it with slave id 0.
        /// </summary>
        private const ushort REG_ADDRESS = 0x2025; // 存储器地址

        // 一键擦除、文档转换时切换摄像头需要
        private bool _hasInited = false;
        /// <summary>
        /// GetClickedValue checks this flag on every pass of its loop. StopMonitor clears it, and
        /// so does a successful UninitCamera, and either one ends the loop after the read in
        /// progress.
        /// </summary>
        private bool _hasStartMonitor = false;


        #endregion

        #region 接口声明

        /// <summary>
        /// 初始化相机
        /// </summary>
        /// <param name="ppContext"></param>
        /// <returns></returns>
        [DllImport("SunplusCamera.dll", EntryPoint = "SunplusCam_Init", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAsAttribute(UnmanagedType.U4)]
        private static extern int SunplusCam_Init(IntPtr ppContext);

        /// <summary>
        /// 关闭相机
        /// </summary>
        /// <param name="pContext"></param>
        /// <returns></returns>
        [DllImport("SunplusCamera.dll", EntryPoint = "SunplusCam_UnInit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAsAttribute(UnmanagedType.U4)]
        private static extern int SunplusCam_UnInit(IntPtr pContext);

        /// <summary>
        /// 获取寄存器的地址
        /// </summary>
        /// <param name="slaveid"></param>
        /// <param name="addr"></param>
        /// <param name="bValue"></param>
        /// <returns></returns>
        [DllImport("SunplusCamera.dll", EntryPoint = "GetASICRegister", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAsAttribute(UnmanagedType.U4)]
        private static extern int GetASICRegister(byte slaveid, ushort addr, ref byte bValue);

        /// <summary>
        ///  Get VendorID and ProductID
        /// </summary>
        /// <param name="slaveid"></param>
        /// <param name="vid"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        [DllImport("SunplusCamera.dll", EntryPoint = "GetVIDPID", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAsAttribute(UnmanagedType.U4)]
        private static extern int GetVIDPID(byte slaveid, ref ushort vid, ref ushort pid);

        /// <summary>
        /// Get Camera Count
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        [DllImport("SunplusCamera.dll", EntryPoint = "Howmany_Sunplus_Camera", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAsAttribute(UnmanagedType.I4)]
        private static extern int GetSPCameraCount(ref int number);

        

        /// <summary>
        /// GetAllAudioMonikerName calls this to get a bind context for IMoniker.GetDisplayName. It
        /// asks for one new context per device.
        /// </summary>
        [DllImport("ole32.dll")]
        private static extern int CreateBindCtx(uint reserved, out System.Runtime.InteropServices.ComTypes.IBindCtx ppbc);

        #endregion
        #region 接口声明2[临时]
        [DllImport("UVCXUControl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetVMCUVCDevCount();
        /// <summary>
        /// The native side writes an ANSI friendly name into the caller's StringBuilder.
        /// DevNamesize passes the size of that buffer, so it should match the builder's capacity.
        /// </summary>
        [DllImport("UVCXUControl.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern
        int GetDevFriendlyNameByIndex(
            int iIndex,
            [Out, MarshalAs(UnmanagedType.LPStr)]    StringBuilder DevName,
            int DevNamesize);
        [DllImport("UVCXUControl.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern
        bool AttachUVCDeviceByIndex(int iIndex);
        [DllImport("UVCXUControl.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern
        void DetachUVCDeviceALL();
        [DllImport("UVCXUControl.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern
        Boolean Get346SNAPBPro(ref byte bValue);
        #endregion

        #region 事件

        /// <summary>
        /// The class raises Init only after the SDK reports success in InitCamera. It raises Uninit
        /// only after the SDK reports success in UninitCamera.
        /// </summary>
        public event EventHandler Init;
        public event EventHandler Uninit;
        /// <summary>
        /// Click carries a ClickType decoded from the button register. It can be raised on the
        /// timer's thread or on a thread-pool thread, depending on which watcher is running.
        /// </summary>
        public event SpClickEventHandle Click;
        public event SpErrorEventHandle Error;

        /// <summary>
        /// Init is raised with null event args. The null check means the raise does nothing when no
        /// handler is attached.
        /// </summary>
        private void raiseInit()
        {
            if (Init != null)
            {
                Init(this, null);
            }
        }

        private void raiseUninit()
        {
            if (Uninit != null)
            {
                Uninit(this, null);
            }
        }

        /// <summary>
        /// Handlers run on the calling thread. When TCallback is the caller, the timer stays
        /// stopped until every handler has returned.
        /// </summary>
        private void raiseClick(ClickType type)
        {
            if (Click != null)
            {
                Click(type);
            }
        }

        private void raiseError(ErrorType type)
        {
            if (Error != null)
            {
                Error(type);
            }
        }
        

        /// <summary>
        /// 初始化相机
        /// </summary>
        public void InitCamera()
        {
            i++;
            int camCount = 0;
            // Nothing happens unless the count call returns S_OK and reports at least one camera.
            // In that case no event and no error is raised. The count call sits outside the try,
            // so any exception it throws goes straight to the caller.
            if (GetSPCameraCount(ref camCount) == S_OK && camCount > 0)
            {
                try
                {
                    // The SDK gets IntPtr.Zero as its context pointer. UninitCamera passes the
                    // same value.
                    if (SunplusCam_Init(IntPtr.Zero) == S_OK)
                    {
                        // _hasInited must be set before StartTimer runs. StartTimer starts the
                        // timer only when this flag is true, so swapping the two lines would leave
                        // the button unwatched.
                        _hasInited = true;
                        StartTimer();
                        raiseInit();
                        
                    }
                }
                catch (Exception)
                {
                    // A failed init is reported only through the Error event; the exception itself
                    // does not reach the caller.
                    _hasInited = false;
                    raiseError(ErrorType.InitError);
                }
            }
        }
        int i = 0;

        /// <summary>
        /// 关闭相机
        /// </summary>
        public void UninitCamera()
        {
            n++;

            // The timer is stopped first so that no tick reads the register while the SDK is
            // shutting down. The wait below then runs even when the camera was never initialized.
            StopTimer();

            // 防止StopTimer时还在处理数据
            System.Threading.Thread.Sleep(1000);

            // An instance that was never initialized returns here after the one-second wait. In
            // that case no SDK call is made and no event is raised.
            if (!_hasInited)
            {
                return;
            }

            try
            {
                // State changes only when the SDK reports success. On any other result _hasInited
                // stays true and neither Uninit nor Error is raised.
                if (SunplusCam_UnInit(IntPtr.Zero) == S_OK)
                {
                    _hasInited = false;
                    raiseUninit();

                    // Clearing this flag also ends any GetClickedValue loop started by
                    // StartMonitor.
                    _hasStartMonitor = false;
                }
            }
            catch (Exception)
            {
                raiseError(ErrorType.UninitError);
            }
        }
        
        /// <summary>
        /// 启用计时器
        /// </summary>
        public void StartTimer()
        {
            // An already running timer is stopped before any restart. The CommonTimer is created
            // once on the first call, and every later call reuses that same instance.
            StopTimer();

            if (timer == null)
            {
                // The period is 100 ms, and TCallback is the tick handler, so the button register
                // is read about ten times a second.
                timer = new JalteVio.Common.CommonTimer(TCallback, 100, JalteVio.Common.TimerType.MultimediaTimer);
            }

            // Calling StartTimer before InitCamera has succeeded creates the timer but leaves it
            // stopped.
            if (_hasInited)
            {
                timer.Start();
            }
        }

        /// <summary>
        /// 关闭计时器
        /// </summary>
        public void StopTimer()
        {
            // The field is not cleared after Close, so the next StartTimer calls Start on this
            // same instance.
            if (timer != null)
            {
                timer.Close();
            }
        }

        private JalteVio.Common.CommonTimer timer;

        int m;

        int n;

        /// <summary>
        /// Each tick reads the register while holding lock(this) and keeps only bits 0x01 and 0x80.
        /// If only 0x01 is set it is a single click, if only 0x80 is set a double click, and if
        /// both are set a long press. For example, a value of 0x83 masks to 0x81, which is a long
        /// press. A value of 0x7E masks to 0, so that tick raises nothing.
        /// </summary>
        private void TCallback()
        {
            try
            {
                m++;

                byte value = 0;

                int iResult;

                lock (this)
                {
                    iResult = GetASICRegister(0, REG_ADDRESS, ref value);
                }

                if (iResult == S_OK)
                {
                    if ((value & 0x81) == 0x01)
                    {
                        // The timer is stopped while Click handlers run, so ticks do not pile up
                        // during a slow handler. It is started again afterwards. If a handler
                        // throws, StartTimer is not reached and the timer stays stopped.
                        StopTimer();

                        raiseClick(ClickType.OneClick);

                        StartTimer();
                    }
                    else if ((value & 0x81) == 0x80)
                    {
                        StopTimer();

                        raiseClick(ClickType.DoubleClick);

                        StartTimer();
                    }
                    else if ((value & 0x81) == 0x81)
                    {
                        StopTimer();

                        raiseClick(ClickType.LongPress);

                        StartTimer();
                    }
                }
                else
                {
                    // A failed read shuts the SDK down first and then raises Error. UninitCamera
                    // also stops the timer and waits one second before returning, so this tick
                    // takes at least that long.
                    UninitCamera();
                    raiseError(ErrorType.ReadValueError);
                }
            }
            catch (AccessViolationException)
            {
                // An access violation from the native read is handled the same way as a failed
                // read, but it is reported with a different error type.
                UninitCamera();
                raiseError(ErrorType.ReadValueException);
            }
        }
        
        /// <summary>
        /// 开始监视
        /// </summary>
        public void StartMonitor()
        {

            // The flag is set before the work is queued so the loop's first check sees true.
            // Calling StartMonitor twice queues two loops, and both run until the flag is cleared.
            _hasStartMonitor = true;

            System.Threading.ThreadPool.QueueUserWorkItem(GetClickedValue);

        }
        /// <summary>
        /// 结束监视
        /// </summary>

        public void StopMonitor()
        {
            _hasStartMonitor = false;
        }

        /// <summary>
        /// The loop reads the register again straight away after each pass, with no wait, and
        /// unlike TCallback it does not take lock(this). It raises Click on every read whose masked
        /// bits are non-zero. A register that keeps the same bits set therefore raises the same
        /// click on each pass.
        /// </summary>
        private void GetClickedValue(object state)
        {
            byte value = 0;

            while (_hasStartMonitor)
            {
                if (GetASICRegister(0, REG_ADDRESS, ref value) == S_OK && (value & 0x81) != 0)
                {
                    if ((value & 0x81) == 0x01)
                    {
                        raiseClick(ClickType.OneClick);
                    }
                    else if ((value & 0x81) == 0x80)
                    {
                        raiseClick(ClickType.DoubleClick);
                    }
                    else if ((value & 0x81) == 0x81)
                    {
                        raiseClick(ClickType.LongPress);
                    }
                }
            }
        }

        #endregion

        #region 信息列表

        /// <summary>
        /// The GetAllAvailableCameraDevice and GetAllAvailableWebcamName overloads have a parameter
        /// with this same name, which hides this field inside them.
        /// </summary>
        public static DsDevice currentDevice;
        /// <summary>
        /// GetAllWebcam drops any video device whose friendly name equals this value exactly.
        /// Changing the value changes which device counts as the document camera.
        /// </summary>
        public static string currentDocCamaraName = "Document Camera";
        public static string currentDocCameraPVID = "VID_172F&PID_0080";
        /// <summary>
        /// This cached interface is shared by the brightness, contrast, saturation, sharpness,
        /// gamma and white-balance members. GetBrightnessInfo, GetContrastInfo and
        /// ChangedDeviceInfo always replace it. The other getters and all the setters load it only
        /// when it is null, so after the first load they keep using that device whatever vidDev
        /// they are given.
        /// </summary>
        private IAMVideoProcAmp iam_vpa = null;
        /// <summary>
        /// GetFocusInfo always replaces this cached interface. Both SetFocusInfo overloads load it
        /// only when it is null.
        /// </summary>
        private IAMCameraControl iam_cc = null;
        /// <summary>
        /// GetInstance creates this instance on its first call and returns the same object on every
        /// later call.
        /// </summary>
        private static CameraDeviceManager deviceManager = null;

        /// <summary>
        /// Log all Integrated camera.
        /// </summary>
        public static void LogAllCameraDevice()
        {
            JalteVio.Common.LogService.Info("DsDevice获取到的系统中存在的设备信息:");
            // Each device is logged on one line as its friendly name followed by its device path.
            foreach (var da in DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice))
            {
                Zalverex.JalteVio.Common.LogService.Info(da.Name + "-----" + da.DevicePath);
            }
        }

        /// <summary>
        /// 当前系统是否存在摄像头设备
        /// </summary>
        /// <returns></returns>
        public static bool IsExistCameraDevice()
        {
            // This returns true if the system has any video input device at all, whatever its
            // type.
            DsDevice[] cameraList = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);

            if (cameraList.Length != 0)
            {
                return true;
            }

            return false;
        }

        public static bool IsExistCameraDevice(CameraType type)
        {
            string vip_pid =  string.Empty;

            // DC30 has the same value as QPC35, so it is handled by the QPC35 case. Other and
            // Q100W fall to the default branch, which leaves vip_pid empty.
            switch (type)
            {
                case CameraType.QPC35:
                    vip_pid = QPC35_VIDPID;
                    break;
                case CameraType.QIT25:
                    vip_pid = QIT25_VIDPID;
                    break;
                case CameraType.QPC20:
                    vip_pid = QPC20_VIDPID;
                    break;
                case CameraType.QPC80H2:
                    vip_pid = QPC80H2_VIDPID;
                    break;
                case CameraType.QD3900:
                    vip_pid = QD3900_VIDPID;
                    break;
                case CameraType.QWC_004:
                    vip_pid = QWC_004_VIDPID;
                    break;
                case CameraType.QPC20_DY:
                    vip_pid = QPC20_DY_VIDPID;
                    break;
                case CameraType.QPC22:
                    vip_pid = QPC22_VIDPID;
                    break;
                case CameraType.QPC20F2:
                    vip_pid = QPC20F2_VIDPID;
                    break;
                case CameraType.QD5000:
                    vip_pid = QD5000_VIDPID;
                    break;
                case CameraType.QPC80H3:
                    vip_pid = QPC80H3_VIDPID;
                    break;
                default:
                    break;
            }

            bool result = false;

            DsDevice[] cameraList = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);
            // The match is a case-sensitive substring search on each device path, and the loop
            // stops at the first device that matches.
            foreach(var d in cameraList)
            {
                if(d.DevicePath.Contains(vip_pid))
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        public static CameraType GetCameraType(string devicePath)
        {
            // The fragments are tried in a fixed order and the first one found wins. The QIT25 and
            // QPC20F2 fragments share a vendor part but differ in product id, as do QD5000 and
            // QPC80H3, so no fragment is a substring of another. A null devicePath throws at the
            // first Contains call.
            if(devicePath.Contains(QPC35_VIDPID))
            {
                return CameraType.QPC35;
            }
            else if(devicePath.Contains(QIT25_VIDPID))
            {
                return CameraType.QIT25;
            }
            else if (devicePath.Contains(QPC20_VIDPID))
            {
                return CameraType.QPC20;
            }
            else if (devicePath.Contains(QPC80H2_VIDPID))
            {
                return CameraType.QPC80H2;
            }
            else if (devicePath.Contains(QD3900_VIDPID))
            {
                return CameraType.QD3900;
            }
            else if (devicePath.Contains(QWC_004_VIDPID))
            {
                return CameraType.QWC_004;
            }
            else if (devicePath.Contains(QPC20_DY_VIDPID))
            {
                return CameraType.QPC20_DY;
            }
            else if (devicePath.Contains(QPC22_VIDPID))
            {
                return CameraType.QPC22;
            }
            else if (devicePath.Contains(QPC20F2_VIDPID))
            {
                return CameraType.QPC20F2;
            }
            else if (devicePath.Contains(QD5000_VIDPID))
            {
                return CameraType.QD5000;
            }
            else if (devicePath.Contains(QPC80H3_VIDPID))
            {
                return CameraType.QPC80H3;
            }
            else
            {
                return CameraType.Other;
            }
        }

        /// <summary>
        /// 当前系统是否存在 指定的摄像头设备
        /// </summary>
        /// <returns></returns>
        public static bool IsExistCameraDevice(string PVID)
        {
            bool existFlag = false;
            // The system is enumerated twice: once inside IsExistCameraDevice() to check that
            // there is any device, and once here to search. The test is an exact, case-sensitive
            // match on the friendly name, not on the device path.
            if (IsExistCameraDevice())
            {
                foreach (var d in DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice))
                {
                    if (d.Name==PVID)
                    {
                        existFlag = true;
                        break;
                    }
                }
            }
            return existFlag;
        }

        public static List<string> GetAllAudio()
        {
            List<string> audio = new List<string>();
            // The result lists names in enumeration order. Devices that share a friendly name each
            // add their own entry.
            foreach (var d in DsDevice.GetDevicesOfCat(FilterCategory.AudioInputDevice))
            {
                audio.Add(d.Name);
            }
            return audio;
        }

        public static Dictionary<string, string> GetAllAudioMonikerName()
        {
            Dictionary<string, string> monikerNameDict = new Dictionary<string, string>();
            string name = null;
            foreach (var d in DsDevice.GetDevicesOfCat(FilterCategory.AudioInputDevice))
            {
                System.Runtime.InteropServices.ComTypes.IBindCtx bind;
                // A new bind context is made for each device and released after its display name
                // has been read.
                CreateBindCtx(0, out bind);
                
                d.Mon.GetDisplayName(bind, null,out name);

                // Colons in the moniker display name are turned into underscores. For example,
                // "a:b" becomes "a_b".
                name = name.Replace(":", "_");
                bind.ReleaseBoundObjects();
                // Of two audio devices with the same friendly name, the later one keeps the entry.
                monikerNameDict[d.Name] = name;
            }

            return monikerNameDict;

        }

        /// <summary>
        /// 获取 指定的摄像头设备
        /// </summary>
        /// <returns></returns>
        public static DsDevice GetDeviceByName(string PVID)
        {
            DsDevice a = null;
            // This returns the first video device whose friendly name equals the argument exactly,
            // or null if none does.
            foreach (var d in DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice))
            {
                if (d.Name == PVID)
                {
                    a = d;
                    break;
                }
            }
            return a;
        }

        public static string GetCameraNameByPVID(string PVID)
        {
            string name = string.Empty;
            foreach (var d in DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice))
            {
                // The fragment is tried once fully uppercased and once fully lowercased. For
                // example, "VID_172F&PID_0080" is also tried as "vid_172f&pid_0080". A path
                // written in mixed case matches neither form. The result is an empty string when
                // no device matches.
                if (d.DevicePath.Contains(PVID.ToUpper()) || d.DevicePath.Contains(PVID.ToLower()))
                {
                    name = d.Name;
                    break;
                }
            }
            return name;
        }

        /// <summary>
        /// 获取所有摄像头设备名称
        /// </summary>
        /// <returns></returns>
        public static List<string> GetCameraDeviceName()
        {
            // The result lists every video input device name in enumeration order, and duplicates
            // are kept.
            List<string> cameraName = new List<string>();
            foreach (var d in DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice))
            {
                cameraName.Add(d.Name);
            }

            return cameraName;
        }

        /// <summary>
        /// 获取所有有效摄像头设备
        /// </summary>
        /// <returns></returns>
        public static List<DsDevice> GetAllCamera()
        {
            // The list holds the DsDevice objects returned by the enumeration, including devices
            // whose path has no "usb#vid" part.
            return DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice).ToList();
        }

        public static List<string> GetAllCameraName()
        {
            List<string> cameraName = new List<string>();
            foreach (var camera in GetAllCamera())
            {
                cameraName.Add(camera.Name);
            }

            return cameraName;
        }

        public static List<DsDevice> GetAllWebcam()
        {
            // The static name is read once into a local, so a change to it during the loop does
            // not affect this call.
            string docCamaraName = currentDocCamaraName;
            List<DsDevice> webcamList = new List<DsDevice>();
            foreach (var camera in DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice))
            {
                if (camera.Name != docCamaraName)
                {
                    webcamList.Add(camera);
                }
            }

            return webcamList;
        }

        public static List<string> GetAllWebcamName()
        {
            List<string> cameraName = new List<string>();
            foreach (var camera in GetAllWebcam())
            {
                cameraName.Add(camera.Name);
            }

            return cameraName;
        }

        /// <summary>
        /// This only searches the list it is given and does not enumerate the system. It returns
        /// the first exact name match, or null.
        /// </summary>
        public static DsDevice GetDeviceByName(string name, List<DsDevice> webcamList)
        {
            foreach (var device in webcamList)
            {
                if (device.Name == name)
                {
                    return device;
                }
            }

            return null;
        }

        /// <summary>
        /// 获取所有可用Camera摄像头设备（不包含完美配置）
        /// </summary>
        /// <returns></returns>
        public static DsDevice[] GetAllAvailableCameraDevice()
        {
            List<DsDevice> ddsList = new List<DsDevice>();
            DsDevice[] ad = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);
            foreach (var d in ad)
            {
                // Only devices whose path contains the lowercase text "usb#vid" are kept. A device
                // whose path has that text in another case, or no such text at all, is left out.
                if (d.DevicePath.Contains("usb#vid"))
                {
                    ddsList.Add(d);
                }
            }
            return ddsList.ToArray();
        }

        /// <summary>
        /// This drops the one device whose path equals the given device's path. If currentDevice is
        /// null, every USB camera from GetAllAvailableCameraDevice() is returned.
        /// </summary>
        public static List<DsDevice> GetAllAvailableCameraDevice(DsDevice currentDevice)
        {
            List<DsDevice> ddsList = new List<DsDevice>();
            var cameraList = GetAllAvailableCameraDevice().ToList();

            foreach (var camera in cameraList)
            {
                if (currentDevice != null)
                {
                    if (currentDevice.DevicePath != camera.DevicePath)
                    {
                        ddsList.Add(camera);
                    }
                }
                else
                {
                    ddsList.Add(camera);
                }
            }

            return ddsList;
        }

        public static List<string> GetAllAvailableWebcamName()
        {
            List<string> cameraName = new List<string>();
            List<DsDevice> cameraList = GetAllAvailableCameraDevice().ToList();
            foreach (var camera in cameraList)
            {
                cameraName.Add(camera.Name);
            }

            return cameraName;
        }

        /// <summary>
        /// This follows the same rule as the DsDevice overload above, but returns friendly names
        /// instead of devices.
        /// </summary>
        public static List<string> GetAllAvailableWebcamName(DsDevice currentDevice)
        {
            List<string> cameraName = new List<string>();
            List<DsDevice> cameraList = GetAllAvailableCameraDevice().ToList();

            foreach (var camera in cameraList)
            {
                if (currentDevice != null)
                {
                    if (currentDevice.DevicePath != camera.DevicePath)
                    {
                        cameraName.Add(camera.Name);
                    }
                }
                else
                {
                    cameraName.Add(camera.Name);
                }
            }

            return cameraName;
        }

         /// <summary>
         /// graphbuilder,用于获取过滤器
         /// </summary>
         /// <param name="name"></param>
         /// <returns></returns>
        private static IAMCameraControl GetCameraControl(string name)// 必须前台调用，否则COM组件未初始化
        {
            // The device is looked up by exact friendly name. If no device has that name, d is
            // null and d.Mon throws a NullReferenceException. If the filter does not expose
            // IAMCameraControl, the method returns null, and the Set call in the caller then
            // throws.
            DsDevice[] devices = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);

            var d = ((Func<DsDevice>)(() =>
            {
                foreach (var dsd in devices)
                {
                    if (dsd.Name == name)
                        return dsd;
                }
                return null;
            })).Invoke();
            IBaseFilter baseFilter;
            // Every call builds a new filter graph and a new source filter, so each setter below
            // starts from a fresh graph.
            var gb = new FilterGraph() as IFilterGraph2;
            baseFilter = null;
            DsError.ThrowExceptionForHR(gb.AddSourceFilterForMoniker(d.Mon, null, d.Name, out baseFilter));

            return baseFilter as IAMCameraControl;
        }

        public static void SetExposure(string name, int value)
        {
            // The value is written in manual mode, and the HRESULT that Set returns is discarded.
            // The other camera-control setters below follow the same pattern.
            GetCameraControl(name).Set(CameraControlProperty.Exposure, value, CameraControlFlags.Manual);
        }

        public static void SetFocus(string name, int value)
        {
            GetCameraControl(name).Set(CameraControlProperty.Focus, value, CameraControlFlags.Manual);
        }

        public static void SetIris(string name, int value)
        {
            GetCameraControl(name).Set(CameraControlProperty.Iris, value, CameraControlFlags.Manual);
        }

        public static void SetPan(string name, int value)
        {
            GetCameraControl(name).Set(CameraControlProperty.Pan, value, CameraControlFlags.Manual);
        }

        public static void SetRoll(string name, int value)
        {
            GetCameraControl(name).Set(CameraControlProperty.Roll, value, CameraControlFlags.Manual);
        }

        public static void SetTilt(string name, int value)
        {
            GetCameraControl(name).Set(CameraControlProperty.Tilt, value, CameraControlFlags.Manual);
        }
        
        public static void SetZoom(string name, int value)
        {
            GetCameraControl(name).Set(CameraControlProperty.Zoom, value, CameraControlFlags.Manual);
        }
        
        /// <summary>
        /// 获取BaceCamera摄像头设备实例
        /// </summary>
        /// <returns></returns>
        public static CameraDeviceManager GetInstance()
        {
            // The check and the creation are not locked, so two threads making the first call at
            // the same moment could each create an instance.
            if (deviceManager == null)
            {
                deviceManager = new CameraDeviceManager();
            }
            return deviceManager;
        }

        /// <summary>
        /// 获取摄像头支持的分辨率
        /// </summary>
        /// <param name="vidDev"></param>
        /// <returns></returns>
        public List<DeviceInfo.Resolution> GetAllAvailableResolution(DsDevice vidDev)
        {
            // Any exception from the graph, the pin or the enumeration turns into an empty list.
            try
            {
                int currentMaxResolution=0;
                int currentBitCount=0;
                IBaseFilter vidFilt = null;
                var fg2 = new FilterGraph() as IFilterGraph2;
                fg2.AddSourceFilterForMoniker(vidDev.Mon, null, vidDev.Name, out vidFilt);
                // Only the first capture pin, index 0, is looked at.
                IPin cameraCapturePin = DsFindPin.ByCategory(vidFilt, PinCategory.Capture, 0);
                List<DeviceInfo.Resolution> resolutionList = new List<DeviceInfo.Resolution>();
                VideoInfoHeader vih = new VideoInfoHeader();
                IEnumMediaTypes mediaTypeEnum;
                cameraCapturePin.EnumMediaTypes(out mediaTypeEnum);
                AMMediaType[] amMediaTypes = new AMMediaType[1];
                IntPtr IntPtr=new IntPtr();
                // Media types are fetched one at a time, and the loop runs while Next leaves a
                // type in slot 0.
                mediaTypeEnum.Next(1, amMediaTypes, IntPtr);
                while (amMediaTypes[0] != null)
                {
                    Marshal.PtrToStructure(amMediaTypes[0].formatPtr, vih);
                    // Formats with a zero header size or a zero bit count are skipped.
                    if (vih.BmiHeader.Size != 0 && vih.BmiHeader.BitCount != 0)
                    {
                        //暂时以多分辨率高像素为基准。

                        if (vih.BmiHeader.BitCount > currentBitCount)
                        {
                            // A format with a higher bit count than any seen so far clears the
                            // list. Formats with a lower bit count that come later are still
                            // added, so the result depends on the order in which formats are
                            // enumerated. For example, bit counts 16 then 24 give one entry, but
                            // 24 then 16 give two.
                            resolutionList.Clear();
                            currentMaxResolution = 0;
                            currentBitCount = vih.BmiHeader.BitCount;
                        }
                        // The frame rate is the one-second constant divided by AvgTimePerFrame,
                        // which DirectShow gives in 100-ns units.
                        DeviceInfo.Resolution resolution = new DeviceInfo.Resolution(
                            vih.BmiHeader.Width,
                            vih.BmiHeader.Height,
                            MyWPFMediaPlayer.Directshow.DirectShowCameraMgr.DSHOW_ONE_SECOND_UNIT / vih.AvgTimePerFrame);
                        resolutionList.Add(resolution);
                        if (vih.BmiHeader.Width > currentMaxResolution || vih.BmiHeader.Height > currentMaxResolution)
                        {
                            currentMaxResolution = Math.Max(vih.BmiHeader.Width, vih.BmiHeader.Height);
                        }
                    }
                    mediaTypeEnum.Next(1, amMediaTypes, IntPtr);
                }

                return resolutionList;
            }
            catch (Exception)
            {
                return new List<DeviceInfo.Resolution>();
            }
        }

        public IBaseFilter GetBaseFilter(DsDevice vidDev)
        {
            // A null device returns null without building a graph. A failed HRESULT from adding
            // the source filter throws.
            if(vidDev==null)
            {
                return null;
            }
            var graph = new FilterGraph() as IFilterGraph2;
            IBaseFilter cam_base = null;
            DsError.ThrowExceptionForHR(graph.AddSourceFilterForMoniker(vidDev.Mon, null, vidDev.Name, out cam_base));
            return cam_base;
        }

        /// <summary>
        /// This replaces the cached iam_vpa with the given device's interface, so the
        /// video-property setters that follow act on this device. It returns false when building
        /// the filter throws or when the filter has no IAMVideoProcAmp.
        /// </summary>
        public bool ChangedDeviceInfo(DsDevice vidDev)
        {
            iam_vpa = null;
            try
            {
                iam_vpa = GetBaseFilter(vidDev) as IAMVideoProcAmp;
            }
            catch (Exception)
            {
                iam_vpa = null;
            }
            if (iam_vpa == null)
            {
                return false;
            }
            return true;
        }

        public DeviceInfo.Brightness GetBrightnessInfo(DsDevice vidDev)
        {
            // The cache is always refreshed here, so this getter reads the given device. If that
            // device has no IAMVideoProcAmp, iam_vpa becomes null and the GetRange call throws.
            iam_vpa = GetBaseFilter(vidDev) as IAMVideoProcAmp;
            DeviceInfo.Brightness brightness = new DeviceInfo.Brightness();
            VideoProcAmpFlags rangeFlag;
            brightness.hr = iam_vpa.GetRange(VideoProcAmpProperty.Brightness, out brightness.Min,
                out brightness.Max, out brightness.Step, out brightness.Default, out rangeFlag);
            VideoProcAmpFlags currentFlag;
            iam_vpa.Get(VideoProcAmpProperty.Brightness ,out brightness.Current, out currentFlag);
            // The range flags decide how the control should be shown. None disables everything.
            // Auto alone shows the auto checkbox as checked with the slider off. Manual alone
            // turns the slider on. Auto together with Manual enables the checkbox and lets the
            // current flag choose. Any other flag value leaves those fields at their defaults.
            switch (rangeFlag)
            {
                case VideoProcAmpFlags.None:
                    brightness.Enable = false;
                    brightness.SlideEnable = false;
                    brightness.ChkAutoEnable = false;
                    brightness.ChkAutoChecked = false;
                    brightness.FlagRange = DeviceInfo.VideoFlag.None;
                    brightness.FlagCurrent = DeviceInfo.VideoFlag.None;
                    break;
                case VideoProcAmpFlags.Auto:
                    brightness.Enable = true;
                    brightness.SlideEnable = false;
                    brightness.ChkAutoEnable = false;
                    brightness.ChkAutoChecked = true;
                    brightness.FlagRange = DeviceInfo.VideoFlag.Auto;
                    brightness.FlagCurrent = DeviceInfo.VideoFlag.Auto;
                    break;
                case VideoProcAmpFlags.Manual:
                    brightness.Enable = true;
                    brightness.SlideEnable = true;
                    brightness.ChkAutoEnable = false;
                    brightness.ChkAutoChecked = false;
                    brightness.FlagRange = DeviceInfo.VideoFlag.Manual;
                    brightness.FlagCurrent = DeviceInfo.VideoFlag.Manual;
                    break;
                case VideoProcAmpFlags.Auto | VideoProcAmpFlags.Manual:
                    brightness.Enable = true;
                    brightness.ChkAutoEnable = true;
                    brightness.FlagRange = DeviceInfo.VideoFlag.AutoOrManual;
                    // If the current flag is neither Auto nor Manual, SlideEnable, ChkAutoChecked
                    // and FlagCurrent keep their default values.
                    switch (currentFlag)
                    {
                        case VideoProcAmpFlags.Auto:
                            brightness.SlideEnable = false;
                            brightness.ChkAutoChecked = true;
                            brightness.FlagCurrent = DeviceInfo.VideoFlag.Auto;
                            break;
                        case VideoProcAmpFlags.Manual:
                            brightness.SlideEnable = true;
                            brightness.ChkAutoChecked = false;
                            brightness.FlagCurrent = DeviceInfo.VideoFlag.Manual;
                            break;
                    }
                    break;
            }
            return brightness;
        }

        public void SetBrightnessInfo(DsDevice vidDev, int current)
        {
            // vidDev is used only when no interface is cached yet. Otherwise the value goes to
            // whatever device was loaded last.
            if (iam_vpa == null)
            {
                iam_vpa = GetBaseFilter(vidDev) as IAMVideoProcAmp;
            }
            iam_vpa.Set(VideoProcAmpProperty.Brightness, current, VideoProcAmpFlags.Manual);
        }

        /// <summary>
        /// This switches brightness to automatic mode. The value 0 is passed only because Set
        /// requires a value argument.
        /// </summary>
        public void SetBrightnessInfo(DsDevice vidDev)
        {
            if (iam_vpa == null)
            {
                iam_vpa = GetBaseFilter(vidDev) as IAMVideoProcAmp;
            }
            iam_vpa.Set(VideoProcAmpProperty.Brightness, 0, VideoProcAmpFlags.Auto);
        }

        public void ResetBrightnessInfo(DsDevice vidDev)
        {
            if (iam_vpa == null)
            {
                iam_vpa = GetBaseFilter(vidDev) as IAMVideoProcAmp;
            }
            int Min, Max, Step, Default;
            VideoProcAmpFlags Flags;
            // This reads the device's default brightness from its range and writes it back in
            // manual mode. The other range outputs are not used.
            iam_vpa.GetRange(VideoProcAmpProperty.Brightness, out Min, out Max, out Step, out Default, out Flags);
            iam_vpa.Set(VideoProcAmpProperty.Brightness, Default, VideoProcAmpFlags.Manual);
        }

        public DeviceInfo.Contrast GetContrastInfo(DsDevice vidDev)
        {
            // Like GetBrightnessInfo, this getter always refreshes the cache and sets the same
            // display fields from the same flag rules.
            iam_vpa = GetBaseFilter(vidDev) as IAMVideoProcAmp;
            DeviceInfo.Contrast contrast = new DeviceInfo.Contrast();
            VideoProcAmpFlags rangeFlag;
            contrast.hr = iam_vpa.GetRange(VideoProcAmpProperty.Contrast, out contrast.Min,
                out contrast.Max, out contrast.Step, out contrast.Default, out rangeFlag);
            VideoProcAmpFlags currentFlag;
            iam_vpa.Get(VideoProcAmpProperty.Contrast, out contrast.Current, out currentFlag);
            switch (rangeFlag)
            {
                case VideoProcAmpFlags.None:
                    contrast.Enable = false;
                    contrast.SlideEnable = false;
                    contrast.ChkAutoEnable = false;
                    contrast.ChkAutoChecked = false;
                    contrast.FlagRange = DeviceInfo.VideoFlag.None;
                    contrast.FlagCurrent = DeviceInfo.VideoFlag.None;
                    break;
                case VideoProcAmpFlags.Auto:
                    contrast.Enable = true;
                    contrast.SlideEnable = false;
                    contrast.ChkAutoEnable = false;
                    contrast.ChkAutoChecked = true;
                    contrast.FlagRange = DeviceInfo.VideoFlag.Auto;
                    contrast.FlagCurrent = DeviceInfo.VideoFlag.Auto;
                    break;
                case VideoProcAmpFlags.Manual:
                    contrast.Enable = true;
                    contrast.SlideEnable = true;
                    contrast.ChkAutoEnable = false;
                    contrast.ChkAutoChecked = false;
                    contrast.FlagRange = DeviceInfo.VideoFlag.Manual;
                    contrast.FlagCurrent = DeviceInfo.VideoFlag.Manual;
                    break;
                case VideoProcAmpFlags.Auto | VideoProcAmpFlags.Manual:
                    contrast.Enable = true;
                    contrast.ChkAutoEnable = true;
                    contrast.FlagRange = DeviceInfo.VideoFlag.AutoOrManual;
                    switch (currentFlag)
                    {
                        case VideoProcAmpFlags.Auto:
                            contrast.SlideEnable = false;
                            contrast.ChkAutoChecked = true;
                            contrast.FlagCurrent = DeviceInfo.VideoFlag.Auto;
                            break;
                        case VideoProcAmpFlags.Manual:
                            contrast.SlideEnable = true;
                            contrast.ChkAutoChecked = false;
                            contrast.FlagCurrent = DeviceInfo.VideoFlag.Manual;
                            break;
                    }
                    break;
            }
            return contrast;
        }
        public void SetContrastInfo(DsDevice vidDev, int current)
        {
            if (iam_vpa == null)
            {
                iam_vpa = GetBaseFilter(vidDev) as IAMVideoProcAmp;
            }
            iam_vpa.Set(VideoProcAmpProperty.Contrast, current, VideoProcAmpFlags.Manual);
        }
        /// <summary>
        /// This switches contrast to automatic mode, and the 0 passed with it is only a placeholder
        /// value.
        /// </summary>
        public void SetContrastInfo(DsDevice vidDev)
        {
            if (iam_vpa == null)
            {
                iam_vpa = GetBaseFilter(vidDev) as IAMVideoProcAmp;
            }
            iam_vpa.Set(VideoProcAmpProperty.Contrast, 0, VideoProcAmpFlags.Auto);
        }
        public void ResetContrastInfo(DsDevice vidDev)
        {
            if (iam_vpa == null)
            {
                iam_vpa = GetBaseFilter(vidDev) as IAMVideoProcAmp;
            }
            int Min, Max, Step, Default;
            VideoProcAmpFlags Flags;
            iam_vpa.GetRange(VideoProcAmpProperty.Contrast, out Min, out Max, out Step, out Default, out Flags);
            iam_vpa.Set(VideoProcAmpProperty.Contrast, Default, VideoProcAmpFlags.Manual);
        }

        public DeviceInfo.Saturation GetSaturationInfo(DsDevice vidDev)
        {
            // Unlike the brightness and contrast getters, this one loads the interface only when
            // the cache is empty, so it can read a device other than vidDev.
            if (iam_vpa == null)
            {
                iam_vpa = GetBaseFilter(vidDev) as IAMVideoProcAmp;
            }
            DeviceInfo.Saturation saturation = new DeviceInfo.Saturation();
            VideoProcAmpFlags rangeFlag;
            saturation.hr = iam_vpa.GetRange(VideoProcAmpProperty.Saturation, out saturation.Min,
                out saturation.Max, out saturation.Step, out saturation.Default, out rangeFlag);
            // Get overwrites rangeFlag with the current flag. Neither flag is used afterwards, and
            // no enable or flag field is set on the result.
            iam_vpa.Get(VideoProcAmpProperty.Saturation, out saturation.Current, out rangeFlag);
            return saturation;
        }

        public void SetSaturationInfo(DsDevice vidDev, int current)
        {
            if (iam_vpa == null)
            {
                iam_vpa = GetBaseFilter(vidDev) as IAMVideoProcAmp;
            }
            iam_vpa.Set(VideoProcAmpProperty.Saturation, current, VideoProcAmpFlags.Manual);
        }

        /// <summary>
        /// This getter follows the saturation pattern: it loads the cache only when empty, and it
        /// fills only the range and current values plus hr.
        /// </summary>
        public DeviceInfo.Sharpness GetSharpnessInfo(DsDevice vidDev)
        {
            if (iam_vpa == null)
            {
                iam_vpa = GetBaseFilter(vidDev) as IAMVideoProcAmp;
            }
            DeviceInfo.Sharpness sharpness = new DeviceInfo.Sharpness();
            VideoProcAmpFlags rangeFlag;
            sharpness.hr = iam_vpa.GetRange(VideoProcAmpProperty.Sharpness, out sharpness.Min,
                out sharpness.Max, out sharpness.Step, out sharpness.Default, out rangeFlag);
            iam_vpa.Get(VideoProcAmpProperty.Sharpness, out sharpness.Current, out rangeFlag);
            return sharpness;
        }

        public void SetSharpnessInfo(DsDevice vidDev, int current)
        {
            if (iam_vpa == null)
            {
                iam_vpa = GetBaseFilter(vidDev) as IAMVideoProcAmp;
            }
            iam_vpa.Set(VideoProcAmpProperty.Sharpness, current, VideoProcAmpFlags.Manual);
        }

        /// <summary>
        /// This getter also follows the saturation pattern, so it may read the cached device rather
        /// than vidDev.
        /// </summary>
        public DeviceInfo.Gamma GetGammaInfo(DsDevice vidDev)
        {
            if (iam_vpa == null)
            {
                iam_vpa = GetBaseFilter(vidDev) as IAMVideoProcAmp;
            }
            DeviceInfo.Gamma gamma = new DeviceInfo.Gamma();
            VideoProcAmpFlags rangeFlag;
            gamma.hr = iam_vpa.GetRange(VideoProcAmpProperty.Gamma, out gamma.Min,
                out gamma.Max, out gamma.Step, out gamma.Default, out rangeFlag);
            iam_vpa.Get(VideoProcAmpProperty.Gamma, out gamma.Current, out rangeFlag);
            return gamma;
        }

        public void SetGammaInfo(DsDevice vidDev, int current)
        {
            if (iam_vpa == null)
            {
                iam_vpa = GetBaseFilter(vidDev) as IAMVideoProcAmp;
            }
            iam_vpa.Set(VideoProcAmpProperty.Gamma, current, VideoProcAmpFlags.Manual);
        }

        /// <summary>
        /// This getter follows the saturation pattern as well, with the same cache rule and the
        /// same fields filled.
        /// </summary>
        public DeviceInfo.WhiteBalance GetWhiteBalanceInfo(DsDevice vidDev)
        {
            if (iam_vpa == null)
            {
                iam_vpa = GetBaseFilter(vidDev) as IAMVideoProcAmp;
            }
            DeviceInfo.WhiteBalance whiteBalance = new DeviceInfo.WhiteBalance();
            VideoProcAmpFlags rangeFlag;
            whiteBalance.hr = iam_vpa.GetRange(VideoProcAmpProperty.WhiteBalance, out whiteBalance.Min,
                out whiteBalance.Max, out whiteBalance.Step, out whiteBalance.Default, out rangeFlag);
            iam_vpa.Get(VideoProcAmpProperty.WhiteBalance, out whiteBalance.Current, out rangeFlag);
            return whiteBalance;
        }

        public void SetWhiteBalanceInfo(DsDevice vidDev, int current)
        {
            if (iam_vpa == null)
            {
                iam_vpa = GetBaseFilter(vidDev) as IAMVideoProcAmp;
            }
            iam_vpa.Set(VideoProcAmpProperty.WhiteBalance, current, VideoProcAmpFlags.Manual);
        }

        public DeviceInfo.Focus GetFocusInfo(DsDevice vidDev)
        {
            // This refreshes the cached camera-control interface on every call. The flag mapping
            // below follows the same rules as GetBrightnessInfo.
            iam_cc = GetBaseFilter(vidDev) as IAMCameraControl;
            DeviceInfo.Focus focus = new DeviceInfo.Focus();
            CameraControlFlags rangeFlag;
            focus.hr = iam_cc.GetRange(CameraControlProperty.Focus, out focus.Min,
                out focus.Max, out focus.Step, out focus.Default, out rangeFlag);
            CameraControlFlags currentFlag;
            iam_cc.Get(CameraControlProperty.Focus, out focus.Current, out currentFlag);
            switch (rangeFlag)
            {
                case CameraControlFlags.None:
                    focus.Enable = false;
                    focus.SlideEnable = false;
                    focus.ChkAutoEnable = false;
                    focus.ChkAutoChecked = false;
                    focus.FlagRange = DeviceInfo.VideoFlag.None;
                    focus.FlagCurrent = DeviceInfo.VideoFlag.None;
                    break;
                case CameraControlFlags.Auto:
                    focus.Enable = true;
                    focus.SlideEnable = false;
                    focus.ChkAutoEnable = false;
                    focus.ChkAutoChecked = true;
                    focus.FlagRange = DeviceInfo.VideoFlag.Auto;
                    focus.FlagCurrent = DeviceInfo.VideoFlag.Auto;
                    break;
                case CameraControlFlags.Manual:
                    focus.Enable = true;
                    focus.SlideEnable = true;
                    focus.ChkAutoEnable = false;
                    focus.ChkAutoChecked = false;
                    focus.FlagRange = DeviceInfo.VideoFlag.Manual;
                    focus.FlagCurrent = DeviceInfo.VideoFlag.Manual;
                    break;
                case CameraControlFlags.Auto | CameraControlFlags.Manual:
                    focus.Enable = true;
                    focus.ChkAutoEnable = true;
                    focus.FlagRange = DeviceInfo.VideoFlag.AutoOrManual;
                    switch (currentFlag)
                    {
                        case CameraControlFlags.Auto:
                            focus.SlideEnable = false;
                            focus.ChkAutoChecked = true;
                            focus.FlagCurrent = DeviceInfo.VideoFlag.Auto;
                            break;
                        case CameraControlFlags.Manual:
                            focus.SlideEnable = true;
                            focus.ChkAutoChecked = false;
                            focus.FlagCurrent = DeviceInfo.VideoFlag.Manual;
                            break;
                    }
                    break;
            }
            return focus;
        }
        /// <summary>
        /// vidDev is used only when iam_cc is still null. Otherwise focus is set on the device last
        /// loaded by GetFocusInfo or by an earlier setter.
        /// </summary>
        public void SetFocusInfo(DsDevice vidDev, int current)
        {
            if (iam_cc == null)
            {
                iam_cc = GetBaseFilter(vidDev) as IAMCameraControl;
            }
            iam_cc.Set(CameraControlProperty.Focus, current, CameraControlFlags.Manual);
        }
        public void SetFocusInfo(DsDevice vidDev)
        {
            if (iam_cc == null)
            {
                iam_cc = GetBaseFilter(vidDev) as IAMCameraControl;
            }
            // This switches focus to automatic mode, and the 0 passed with it is only a
            // placeholder value.
            iam_cc.Set(CameraControlProperty.Focus, 0, CameraControlFlags.Auto);
        }

        #endregion

        #region 消息监听
        public const int WM_COPYDATA = 0x4A;

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="destProcessName"> 进程名称(如果有相同进程名称的都会收到消息)</param>
        /// <param name="msgID">消息ID</param>
        /// <param name="strMsg">消息主题</param>
        public static void SendMessage(string destProcessName, int msgID, string strMsg)
        {
            if (strMsg == null)
            {
                return;
            }

            Process[] processes = Process.GetProcessesByName(destProcessName);
            foreach (Process proc in processes)
            {
                int iHandle = proc.MainWindowHandle.ToInt32();
                if (iHandle != 0)
                {
                    CopyDataStruct cds;
                    // dwData carries the caller's message id. cbData is the byte length of the
                    // text in the system's default ANSI encoding plus one for the terminator. For
                    // example, "abc" gives 3 + 1 = 4.
                    cds.dwData = (IntPtr)msgID;
                    cds.lpData = strMsg;
                    cds.cbData = Encoding.Default.GetBytes(strMsg).Length + 1;
                    int result = 0;
                    // The call is synchronous and waits for the receiving window to handle the
                    // message. The return value is not used.
                    result = CameraDeviceManager.SendMessage(iHandle, WM_COPYDATA, result, ref cds);
                }
            }
        }

        /// <summary>
        /// 接收消息
        /// </summary>
        /// <param name="m"></param>
        /// <returns>消息主体</returns>
        public static string ReceiveMessage(ref System.Windows.Forms.Message m)
        {
            return ((CopyDataStruct)(m.GetLParam(typeof(CopyDataStruct)))).lpData;
        }

        [DllImport("User32.dll")]
        private static extern int FindWindow(string lpClassName, string lpWindowName);
        /// <summary>
        /// This overload takes the window handle as an int and lParam as a ref struct, so the
        /// struct is marshaled for the length of the synchronous call.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern int SendMessage(int hWnd, // handle to destination window
            int Msg,     // message
            int wParam,  // first message parameter
            ref CopyDataStruct lParam // second message parameter
            );

        #endregion
    }

    /// <summary>
    /// 发送数据结构
    /// </summary>
    public struct CopyDataStruct
    {

        /// <summary>
        /// 消息ID
        /// </summary>
        public IntPtr dwData;

        /// <summary>
        /// 消息体的大小
        /// </summary>
        public int cbData;

        /// <summary>
        /// 消息主体
        /// </summary>
        public string lpData;
    }
}
