// Stand-in for DirectShowLib (DirectShow interop): device enumeration. Holds only the members the
// project calls. No capture or audio device is found on this machine, so every category is empty.
using System;
using System.Runtime.InteropServices.ComTypes;

namespace DirectShowLib
{
    public class DsDevice : IDisposable
    {
        public IMoniker Mon { get; private set; }
        /// <summary>
        /// Name and DevicePath are never set in this stub, so they stay null; DirectShowLib reads
        /// both from the device moniker.
        /// </summary>
        public string Name { get; private set; }
        public string DevicePath { get; private set; }

        public static DsDevice[] GetDevicesOfCat(Guid filterCategory)
        {
            return new DsDevice[0];
        }

        public void Dispose()
        {
            Mon = null;
        }
    }

    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860bb310-5d01-11d0-bd3b-00a0c911ce86");
        public static readonly Guid AudioInputDevice = new Guid("33d9a762-90c8-11d0-bd43-00a0c911ce86");
    }

    public static class PinCategory
    {
        public static readonly Guid Capture = new Guid("fb6c4281-0353-11d1-905f-0000c0cc16ba");
        public static readonly Guid Preview = new Guid("fb6c4282-0353-11d1-905f-0000c0cc16ba");
    }

    public static class MediaType
    {
        public static readonly Guid Video = new Guid("73646976-0000-0010-8000-00aa00389b71");
    }

    public static class MediaSubType
    {
        public static readonly Guid RGB24 = new Guid("e436eb7d-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid MJPG = new Guid("47504a4d-0000-0010-8000-00aa00389b71");
    }

    public static class FormatType
    {
        public static readonly Guid VideoInfo = new Guid("05589f80-c356-11ce-bf01-00aa0055595a");
    }
}
