/*
 * Declares the managed side of the native CameraTool.dll camera interface: the structs that carry
 * resolution lists, the error codes, the imported functions and the callback delegate type. No
 * logic runs here. Callers drive the native object through these static externs, and the error
 * enum's comments name CreateCameraToolObj, InitCamera and OpenCamera as the functions that report
 * each code. Both structs use one-byte packing so that their managed layout matches the native one
 * field for field.
 */
using System;
using System.Runtime.InteropServices;

namespace Zalverex.JalteVio.Controls
{
    public class CameraManagerWifiQPC25 
     {
        //第一步，封装数据结构CAMERADPIS
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CAMERADPI
        {
            /// <summary>
            /// Two 4-byte ints in this order, so each entry is 8 bytes; reordering the fields would
            /// misread the native data.
            /// </summary>
            public int witdh;
            public int height;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]//设置结构体的存储方式为1字节对齐方式
        public struct CAMERADPIS
        {
            public int count;
            /// <summary>
            /// Marshalled as an inline block of exactly 16 entries after count, which makes the
            /// whole struct 4 + 16 × 8 = 132 bytes whatever count holds.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = UnmanagedType.Struct)]
            public CAMERADPI[] item;
        };

        //第二步，名字空间加载头文件公开函数
        private const string CameraTool = "CameraTool.dll";//储存动态链接库的路径

        public enum CameraToolErrorCode
        {
            No_Error                    = 0x00,
            Error_Server_Ip				= 0x01,
            Error_No_CreateToolObj      = 0x02,//CameraTool::CreateCameraToolObj
            Error_LoadSocketLib         = 0x03,//CameraTool::InitCamera
            Error_Init_Camera			= 0x04,//CameraTool::InitCamera
            Error_Create_Socket         = 0x05,//CameraTool::OpenCamera
            Error_WSA_SET				= 0x06,//CameraTool::OpenCamera
            Error_Connect_Server		= 0x07 //CameraTool::OpenCamera
        };

        //创建对象，初始化相关类和SOCKET
        [DllImport(CameraTool, EntryPoint = "CreateCameraToolObj", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern void CreateCameraToolObj();

        //销毁对象，释放资源
        [DllImport(CameraTool, EntryPoint = "DestroyCameraToolObj")]
        public static extern void DestroyCameraToolObj();

        //初始化摄像头，设置好TCP和UDP端口
        [DllImport(CameraTool, EntryPoint = "InitCamera", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int InitCamera(UInt32 dwIP = 0x0A0AEA01, Int32 nTcpPort = 8080, Int32 nUdpPort = 3456);

        //连接摄像头
        [DllImport(CameraTool, EntryPoint = "OpenCamera", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int OpenCamera();
        //关闭摄像头，释放资源
        [DllImport(CameraTool, EntryPoint = "CloseCamera", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern void CloseCamera();

        //获取摄像头支持的分辨率
        [DllImport(CameraTool, EntryPoint = "GetCameraDPIList", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.IntPtr GetCameraDPIList();
        //设置摄像头的分辨率
        [DllImport(CameraTool, EntryPoint = "SetCameraDPI", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetCameraDPI(int width, int height, int index);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CallBackFun(IntPtr pData, int len, IntPtr p);

        /// <summary>
        /// Static, so the delegate handed to SetCallBackFun can stay referenced for the life of the
        /// program; if its only reference were dropped, the garbage collector could free it while
        /// native code still calls through its pointer.
        /// </summary>
        public static CallBackFun call_delegate;

        [DllImport(CameraTool, EntryPoint = "SetCallBackFun", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetCallBackFun(CallBackFun pFunc, System.IntPtr p);

    }
}
