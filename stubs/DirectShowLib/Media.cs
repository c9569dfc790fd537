// Stand-in for DirectShowLib (DirectShow interop): media types, format blocks and helpers. Only the
// members the project calls; the format structures carry just the fields it reads and writes.
using System;
using System.Runtime.InteropServices;

namespace DirectShowLib
{
    [StructLayout(LayoutKind.Sequential)]
    public class AMMediaType
    {
        public Guid subType;
        public Guid formatType;
        public IntPtr formatPtr;
    }

    /// <summary>
    /// The native BITMAPINFOHEADER also holds Planes, SizeImage, pixel-per-metre and palette
    /// counts, and DirectShowLib's VideoInfoHeader adds source and target rectangles and bit rates,
    /// so these layouts do not match a real format block.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BitmapInfoHeader
    {
        public int Size;
        public int Width;
        public int Height;
        public short BitCount;
        public int Compression;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class VideoInfoHeader
    {
        public long AvgTimePerFrame;
        public BitmapInfoHeader BmiHeader;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class VideoStreamConfigCaps
    {
    }

    public static class DsUtils
    {
        public static void FreeAMMediaType(AMMediaType mt)
        {
            if (mt != null && mt.formatPtr != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(mt.formatPtr);
                mt.formatPtr = IntPtr.Zero;
            }
        }
    }

    public static class DsError
    {
        public static void ThrowExceptionForHR(int hr)
        {
            if (hr < 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }
        }
    }

    public static class DsFindPin
    {
        /// <summary>The stand-in filters have no pins.</summary>
        public static IPin ByCategory(IBaseFilter filter, Guid pinCategory, int index)
        {
            return null;
        }
    }

    public enum CameraControlProperty
    {
        Pan = 0,
        Tilt = 1,
        Roll = 2,
        Zoom = 3,
        Exposure = 4,
        Iris = 5,
        Focus = 6
    }

    [Flags]
    public enum CameraControlFlags
    {
        None = 0,
        Auto = 1,
        Manual = 2
    }

    public enum VideoProcAmpProperty
    {
        Brightness = 0,
        Contrast = 1,
        Saturation = 3,
        Sharpness = 4,
        Gamma = 5,
        WhiteBalance = 7
    }

    [Flags]
    public enum VideoProcAmpFlags
    {
        None = 0,
        Auto = 1,
        Manual = 2
    }

    public enum FilterState
    {
        Stopped,
        Paused,
        Running
    }

    public enum VMR9Mode
    {
        Renderless = 4
    }
}
