/*
 * Declares P/Invoke entry points into a native volume-control library and adds managed helpers
 * around them. The imports cover creating and destroying a native object, COM setup, opening an
 * audio device, volume, mute, microphone boost and loudness, and a device-state callback. Most
 * imports return int codes that GetErrorString turns into names from VOLUMEErrorCode.
 * GetLanguageType stores the thread culture's language in the static languageType, which callers
 * then pass to GetMicBoostDesc or GetMicLoudnessDesc to get a label in that language.
 */
using System;
using System.Text;
using Zalverex.JalteVio.Common;
using System.Runtime.InteropServices;
using System.Threading;

namespace Zalverex.JalteVio.Controls
{
    #region 音频回调
    /// <summary>
    /// 音频回调
    /// </summary>
    public class AudioDeviceManager
    {
      
        #region 常量定义
        /// <summary>
        /// Every import below names this DLL, so the runtime loader resolves the file by this name
        /// on the first call to any of them and fails that call with DllNotFoundException if the
        /// file cannot be found.
        /// </summary>
        const string SystemVolumeControl = "SystemVolumeControl.dll";
        #endregion

        #region 函数接口

        /// <summary>
        /// These imports use Cdecl, so the native exports must use the same convention or the stack
        /// is left unbalanced after each call; CharSet has no effect here because neither function
        /// takes a string.
        /// </summary>
        [DllImport(SystemVolumeControl, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void CreateVolumeControlObj();

        [DllImport(SystemVolumeControl, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void DestroyVolumeControlObj();

        /// <summary>
        /// InitCom and UnInitCom return an int, as do most imports below, and that int can be
        /// passed to GetErrorString to get a readable name.
        /// </summary>
        [DllImport(SystemVolumeControl, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int InitCom();

        [DllImport(SystemVolumeControl, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int UnInitCom();

        [DllImport(SystemVolumeControl, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int GetDefaultDevice(int type);

        /// <summary>
        /// The explicit LPWStr attributes override CharSet.Auto, so both strings cross as UTF-16;
        /// deviceId is a buffer the native side writes into, so give the StringBuilder a capacity
        /// of at least nLen before the call.
        /// </summary>
        [DllImport(SystemVolumeControl, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int GetDevice(int type, [MarshalAs(UnmanagedType.LPWStr)]string deviceFriendlyName, [MarshalAs(UnmanagedType.LPWStr)]StringBuilder deviceId, int nLen);

        [DllImport(SystemVolumeControl, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern void CloseDevice();

        /// <summary>
        /// The out parameter receives the value from native code; read it only after checking that
        /// the returned code is No_Error.
        /// </summary>
        [DllImport(SystemVolumeControl, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int GetVolume(out int volume);

        [DllImport(SystemVolumeControl, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int SetVolume(int volume);

        [DllImport(SystemVolumeControl, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int GetMute(out int mute);

        [DllImport(SystemVolumeControl, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int Mute();

        [DllImport(SystemVolumeControl, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int UnMute();

        /// <summary>
        /// LPStr converts micBoost to the system ANSI code page before the call, unlike the UTF-16
        /// strings passed to GetDevice.
        /// </summary>
        [DllImport(SystemVolumeControl, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int GetMicrophoneBoostPart([MarshalAs(UnmanagedType.LPStr)]string micBoost);

        /// <summary>
        /// The native side fills all three out floats in a single call, which gives the minimum,
        /// maximum and step that SetMicrophoneBoostLevel values are read against.
        /// </summary>
        [DllImport(SystemVolumeControl, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int GetMicrophoneBoostRange(out float min, out float max, out float step);

        [DllImport(SystemVolumeControl, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int GetMicrophoneBoostLevel(out float volume);

        [DllImport(SystemVolumeControl, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int SetMicrophoneBoostLevel(float fLevel);

        /// <summary>
        /// As with GetMicrophoneBoostPart, the string is passed as a narrow ANSI string.
        /// </summary>
        [DllImport(SystemVolumeControl, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int GetMicLoudnessPart([MarshalAs(UnmanagedType.LPStr)]string micLoudness);

        [DllImport(SystemVolumeControl, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int GetLoudness(out int enable);

        [DllImport(SystemVolumeControl, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int SetLoudness(int enable);

        /// <summary>
        /// Native code keeps only a function pointer, so the delegate passed here must stay
        /// referenced from managed code, for example in call_delegate, for as long as it may be
        /// called; otherwise the garbage collector can free it.
        /// </summary>
        [DllImport(SystemVolumeControl, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void SetDeviceStateChanedCallBack(DeviceStateChangedFun pFunc, IntPtr p);

        #endregion

        #region 可视化服务回调
        /// <summary>
        /// 当前活动的设备发生改变
        /// </summary>
        public static DeviceStateChangedFun call_delegate;

        /// <summary>
        /// The callback is marshaled as a StdCall function pointer, while the imports above are
        /// Cdecl, so the native caller must invoke it with the StdCall convention.
        /// </summary>
        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        public delegate void DeviceStateChangedFun(IntPtr pData, int nLen, int nNewState, IntPtr p);
        #endregion



        public static string currentDeviceId;

        /// <summary>
        /// MM device type
        /// </summary>
        public enum MMDeviceType
        {
            RenderDevice = 0,
            CaptureDevice = 1
        }

        /// <summary>
        /// 系统语言类型
        /// </summary>
        public enum SystemLanguageType
        {
            /// <summary>
            /// Members count up from 0, and languageType stores these numbers as plain ints, so
            /// inserting a member in the middle changes every later value and the cases in both
            /// Desc methods.
            /// </summary>
            SLT_ZH_CN = 0,
            SLT_EN_US,
            SLT_DE,
            SLT_ES,
            SLT_RU,
            SLT_UK,
        }

        /// <summary>
        /// Static, so a single value is shared across the whole process; GetLanguageType writes it,
        /// and its zero default equals SLT_ZH_CN.
        /// </summary>
        public static int languageType;

        /// <summary>
        /// 声音控制模块返回的Error Codes
        /// </summary>
        public enum VOLUMEErrorCode
        {
            /// <summary>
            /// The numbers run from 0 to 12 in declaration order, and GetErrorString switches on
            /// these ints, so members must keep their position to keep matching the codes it
            /// receives.
            /// </summary>
            No_Error = 0,
            Error_Set,
            Error_Get,
            Error_Obj,
            Error_Com_Init,
            Error_Create_Instance,
            Error_Device,
            Error_EndPoint,
            Error_Topology,
            Error_Connector,
            Error_Part,
            Error_AudioVolumeLevel,
            Error_AudioLoudness
        }


        /// <summary>
        /// 获取错误信息
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        public static string GetErrorString(int error)
        {
            // A code outside 0 to 12 matches no case and leaves this empty string; for example,
            // GetErrorString(4) returns "Error_Com_Init", while GetErrorString(13) or -1 returns
            // "".
            string strError = "";
            switch (error)
            {
                // Only code 0 is given a readable phrase, and every other case returns its member
                // name as text.
                case (int)VOLUMEErrorCode.No_Error:
                    strError = "No error";
                    break;
                case (int)VOLUMEErrorCode.Error_Set:
                    strError = "Error_Set";
                    break;
                case (int)VOLUMEErrorCode.Error_Get:
                    strError = "Error_Get";
                    break;
                case (int)VOLUMEErrorCode.Error_Obj:
                    strError = "Error_Obj";
                    break;
                case (int)VOLUMEErrorCode.Error_Com_Init:
                    strError = "Error_Com_Init";
                    break;
                case (int)VOLUMEErrorCode.Error_Create_Instance:
                    strError = "Error_Create_Instance";
                    break;
                case (int)VOLUMEErrorCode.Error_Device:
                    strError = "Error_Device";
                    break;
                case (int)VOLUMEErrorCode.Error_EndPoint:
                    strError = "Error_EndPoint";
                    break;
                case (int)VOLUMEErrorCode.Error_Topology:
                    strError = "Error_Topology";
                    break;
                case (int)VOLUMEErrorCode.Error_Connector:
                    strError = "Error_Connector";
                    break;
                case (int)VOLUMEErrorCode.Error_Part:
                    strError = "Error_Part";
                    break;
                case (int)VOLUMEErrorCode.Error_AudioVolumeLevel:
                    strError = "Error_AudioVolumeLevel";
                    break;
                case (int)VOLUMEErrorCode.Error_AudioLoudness:
                    strError = "Error_AudioLoudness";
                    break;
                default:
                    break;
            }
            return strError;
        }

        /// <summary>
        /// Reads the culture of the calling thread, so the result depends on which thread runs it
        /// and on any culture that thread has set.
        /// </summary>
        public static void GetLanguageType()
        {
            // Only these six languages change languageType, and
            // any other culture leaves the previous value (0, Chinese, if never set), so call this
            // before reading languageType.
            if (Thread.CurrentThread.CurrentCulture.Name == "zh-CN")
            {
                languageType = (int)SystemLanguageType.SLT_ZH_CN;
            }
            else if (Thread.CurrentThread.CurrentCulture.Name.StartsWith("en"))
            {
                languageType = (int)SystemLanguageType.SLT_EN_US;
            }
            else if (Thread.CurrentThread.CurrentCulture.Name.StartsWith("de"))
            {
                languageType = (int)SystemLanguageType.SLT_DE;
            }
            else if (Thread.CurrentThread.CurrentCulture.Name.StartsWith("es"))
            {
                languageType = (int)SystemLanguageType.SLT_ES;
            }
            else if (Thread.CurrentThread.CurrentCulture.Name.StartsWith("ru"))
            {
                languageType = (int)SystemLanguageType.SLT_RU;
            }
            else if (Thread.CurrentThread.CurrentCulture.Name.StartsWith("uk"))
            {
                languageType = (int)SystemLanguageType.SLT_UK;
            }
        }

        /// <summary>
        /// 获取麦克风加强描述
        /// </summary>
        /// <returns></returns>
        public static string GetMicBoostDesc(int languageType)
        {
            // The parameter hides the static languageType field, so callers must pass that field
            // in, usually after calling GetLanguageType; an unknown value returns "".
            string micBoostDesc = "";
            switch (languageType)
            {
                case (int)SystemLanguageType.SLT_ZH_CN:
                    micBoostDesc = "麦克风加强";
                    break;
                case (int)SystemLanguageType.SLT_EN_US:
                    micBoostDesc = "Microphone Boost";
                    break;
                // For example, languageType 2 (SLT_DE) lands here and returns the German label.
                case (int)SystemLanguageType.SLT_DE:
                    micBoostDesc = "Mikrofonverstärkung";
                    break;
                case (int)SystemLanguageType.SLT_ES:
                    micBoostDesc = "Amplificación de micrófono";
                    break;
                case (int)SystemLanguageType.SLT_RU:
                    micBoostDesc = "Усиление микрофона";
                    break;
                case (int)SystemLanguageType.SLT_UK:
                    micBoostDesc = "Посилення мікрофона";
                    break;
                default:
                    break;
            }
            return micBoostDesc;
        }

        /// <summary>
        /// 获取响度描述
        /// </summary>
        /// <param name="languageType"></param>
        /// <returns></returns>
        public static string GetMicLoudnessDesc(int languageType)
        {
            // This works like GetMicBoostDesc, with the same numbering of languages and an empty
            // string for any value outside 0 to 5.
            string micLoudnessDesc = "";
            switch (languageType)
            {
                case (int)SystemLanguageType.SLT_ZH_CN:
                    micLoudnessDesc = "响度";
                    break;
                case (int)SystemLanguageType.SLT_EN_US:
                    micLoudnessDesc = "Loudness";
                    break;
                case (int)SystemLanguageType.SLT_DE:
                    micLoudnessDesc = "Lautstärke";
                    break;
                case (int)SystemLanguageType.SLT_ES:
                    micLoudnessDesc = "Volumen";
                    break;
                case (int)SystemLanguageType.SLT_RU:
                    micLoudnessDesc = "Тонкомпенсация";
                    break;
                case (int)SystemLanguageType.SLT_UK:
                    micLoudnessDesc = "Гучність";
                    break;
                default:
                    break;
            }
            // The returned label depends only on the argument passed in, and not on the static
            // field.
            return micLoudnessDesc;
        }
    }
    #endregion
}
