/*
 * Builds a DirectShow preview graph for one USB camera and shows its frames in a WPF Image through
 * a D3DImage. Play and Stop call EnsureThread with an MTA apartment and queue their work on the
 * inherited Dispatcher, as Close also does. The first Play finds the device by path and picks a
 * size (InitDevice), then builds the graph once (InitCamera): capture filter, then a stream format
 * chosen through IAMStreamConfig, then a VMR9 in renderless mode fed to a custom allocator. The
 * allocator's callbacks hand each Direct3D surface to the D3DImage back buffer on the UI
 * dispatcher and mark the image dirty. Teardown releases the COM objects under m_csLock, the lock
 * also held by the surface-ready callback.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using DirectShowLib;
using WPFMediaKit.DirectShow.MediaPlayers;
using System.Runtime.InteropServices;
using WPFMediaKit.Threading;
using System.Linq;
using Zalverex.JalteVio.Controls;

namespace MyWPFMediaPlayer.Directshow
{
    class DirectShowCameraMgr : WorkDispatcherObject, IDisposable
    {
        //  interface vars
        private IGraphBuilder filterGraph = null;
        private IBaseFilter fileReader = null;
        private ICaptureGraphBuilder2 captureGraphBuilder = null;
        private IBaseFilter captureDevice = null;
        private IBaseFilter videodecoderFilter = null;
        private IBaseFilter vmr9Filter = null;
        private IVMRWindowlessControl9 vmr9Ctrl = null;
        private DsROTEntry rotEntry = null;
        private IMediaControl mediaControl = null;
        /// <summary>
        /// Custom VMR9 surface allocator; its two events are subscribed in InitCamera and
        /// unsubscribed before it is disposed, both in InitCamera's failure path and in
        /// FreeResource.
        /// </summary>
        private MyVmr9Allocator customizedAlloc = null;
        /// <summary>
        /// Set true by the surface-ready callback and cleared by SetBackBufferInternal once a
        /// surface has been applied; while false, SetBackBufferInternal returns at once.
        /// </summary>
        private bool m_newSurfaceAvailable = false;
        /// <summary>
        /// DirectShow reference time counts 100 ns units, so a second is 10^7 of them; e.g.
        /// AvgTimePerFrame 333333 gives 10000000 / 333333 = 30 frames per second with integer
        /// division.
        /// </summary>
        public const long DSHOW_ONE_SECOND_UNIT = 10000000; // 10 ^ 7

        // thread sync
        object _sync = new object();
        AutoResetEvent _cmdEvent = new AutoResetEvent(false);
        // Vmr9 properties
        private readonly IntPtr m_userId = new IntPtr(unchecked((int)0xDEADBEEF));

        [DllImport("ole32.dll")]
        private static extern void CoUninitialize();

        [DllImport("ole32.dll", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int OleUninitialize();

        /// <summary>
        /// Held by the surface-ready callback, FreeResource and Dispose; Monitor locks are
        /// reentrant, so Dispose can call FreeResource while already holding it.
        /// </summary>
        object m_csLock = new object();
        public DirectShowCameraMgr.ActionType CurrentActionType { get; set; }

        /// <summary>
        /// Created in the constructor and set as VideoHolder.Source; the allocator's surfaces
        /// become its back buffer.
        /// </summary>
        public D3DImage Preview { get; set; }

        /// <summary>
        /// A rectangle describing the size of the video.
        /// By default it will be (0,0) and the size of the video
        /// will be determined by the system when the
        /// video is opened.
        /// </summary>
        public Rect VideoRectangle { get; set; } = new Rect(0, 0, 500, 400);

        /// <summary>
        /// Latest surface pointer received from the allocator's OnSurfaceReady.
        /// </summary>
        IntPtr _lpSurf = IntPtr.Zero;
        IntPtr _lpPrevSurf = IntPtr.Zero;

        /// <summary>
        /// The window that owns the video.
        /// </summary>
        public IntPtr VideoOwner { get; set; } = IntPtr.Zero;
        /// <summary>
        /// Raised from Play on the work dispatcher's thread, not the UI thread, on every Play where
        /// a graph exists, not only on the first.
        /// </summary>
        public event MediaOpenDelegate MediaOpenEvent;
        /// <summary>
        /// Raised from Close on the work dispatcher's thread, after the graph has been released.
        /// </summary>
        public event MediaCloseDelegate MediaCloseEvent;
        public delegate void MediaOpenDelegate();
        public delegate void MediaCloseDelegate();

        public enum ActionType
        {
            None,
            Play,
            Stop,
            Terminate,
        }

        /// <summary>
        /// Filled from CurrentDevice.Name nowhere in this class; only DevicePath is used to find
        /// the device.
        /// </summary>
        public string DeviceName  { get; set; }
        /// <summary>
        /// Matched against each USB device's path by ordinal, case-sensitive comparison in
        /// InitDevice.
        /// </summary>
        public string DevicePath { get; set; }
        /// <summary>
        /// Requested capture size; used as is when the device offers it, otherwise InitDevice falls
        /// back to the smallest size offered.
        /// </summary>
        public DeviceInfo.Resolution Resolution { get; set; }

        /// <summary>
        /// Sets VideoHolder.Source, a WPF dependency property, so it must run on the thread that
        /// owns videoHolder. No device work happens here; it is deferred to the first Play.
        /// </summary>
        public DirectShowCameraMgr(string devPath, DeviceInfo.Resolution res, Image videoHolder)
        {
            DevicePath = devPath;
            Resolution = res;
            VideoHolder = videoHolder;

            Preview = new D3DImage();
            VideoHolder.Source = Preview;
        }
        /// <summary>
        /// Set by InitDevice to the USB device whose path equals DevicePath; InitCamera binds this
        /// device's moniker into the graph.
        /// </summary>
        public DsDevice CurrentDevice { get; set; }
        /// <summary>
        /// Set by InitDevice and read by the SetVideoCaptureParameters methods to choose a stream
        /// capability of exactly this size.
        /// </summary>
        public int DesiredWidth { get; set; }
        public int DesiredHeight { get; set; }
        public bool DeviceInited { get; set; }
        public Image VideoHolder { get; set; }

        /// <summary>
        /// Returns at once; the lookup, graph build and Run happen later on the work dispatcher. If
        /// the device cannot be found, or the graph cannot be built, the queued action does
        /// nothing.
        /// </summary>
        public void Play()
        {
            EnsureThread(ApartmentState.MTA);

            Dispatcher.BeginInvoke(new Action(() => {
                // The device is looked up and a size is chosen only while DeviceInited is false.
                // After a successful lookup, later calls skip the lookup, and InitCamera runs only
                // when no graph is built yet.
                if (DeviceInited || InitDevice())
                {
                    if (mediaControl == null)
                        InitCamera();

                    // mediaControl is only non-null after InitCamera finished every step, so the
                    // event signals a built graph.
                    if (mediaControl != null && this.MediaOpenEvent != null)
                    {
                        this.MediaOpenEvent();
                    }
                }

                // GetState waits up to 100 ms; a graph already running is left alone, while one
                // paused by InitCamera or stopped by Stop is started with Run.
                if (mediaControl != null)
                {
                    FilterState fs;
                    mediaControl.GetState(100, out fs);
                    if (fs == FilterState.Running)
                        return;
                    mediaControl.Run();
                }
            }));
        }

        /// <summary>
        /// The graph is kept after stopping, so a later Play resumes it with Run instead of
        /// rebuilding it.
        /// </summary>
        public void Stop()
        {
            EnsureThread(ApartmentState.MTA);
            Dispatcher.BeginInvoke(new Action(() => {
                if (mediaControl != null)
                {
                    mediaControl.StopWhenReady();
                }
            }));

        }

        /// <summary>
        /// Dispose(false) goes through the same _isDisposed guard as Dispose(), so the graph is
        /// released once whichever is called first.
        /// </summary>
        public void Close()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Dispose(false);
                if (this.MediaCloseEvent != null)
                {
                    this.MediaCloseEvent();
                }
            }));
        }


        /// <summary>
        /// Returns true only when a USB device with DevicePath exists and reports at least one
        /// resolution; DeviceInited is reset first so any early return leaves it false. Worked
        /// fallback: requested 800x600 with 640x480, 320x240, 1280x720 offered gives areas 307200,
        /// 76800, 921600, so Index ends at 1 and 320x240 is chosen; on equal areas the earlier
        /// entry wins because the test is strict.
        /// </summary>
        private bool InitDevice()
        {
            DeviceInited = false;
            var deviceList = GetAllAvailableCameraDevice().ToList();
            if (deviceList.Count <= 0)
            {
                DeviceInited = false;
                return DeviceInited;
            }
            bool blFind = false;
            foreach (var d in deviceList)
            {
                if (string.Compare(d.DevicePath, this.DevicePath) == 0)
                {
                    CurrentDevice = d;
                    blFind = true;
                    break;
                }
            }
            if (blFind == false)
            {
                DeviceInited   = false;
                return DeviceInited;
            }

            // Binds the device into a separate temporary graph just to list its formats.
            var avalibleRes = GetAllAvailableResolution(CurrentDevice);
            if (avalibleRes.Count <= 0)
            {
                DeviceInited = false;
                return DeviceInited;
            }
            DeviceInfo.Resolution cmpedResult = null;
            foreach (var r in avalibleRes)
            {
                if (r.Width == this.Resolution.Width && r.Height == this.Resolution.Height)
                {
                    // On an exact match the requested Resolution object itself is kept.
                    cmpedResult = Resolution;
                    break;
                }
            }

            if (cmpedResult == null)
            {
                int pixelV = 0;
                int first = 0;
                int Index = 0;
                foreach(var r in avalibleRes)
                {
                    if(first == 0)
                    {
                        pixelV = r.Width * r.Height;
                    }
                    else
                    {
                        if(r.Width * r.Height < pixelV)
                        {
                            Index = first;
                            pixelV = r.Width * r.Height;
                        }
                    }

                    first ++;
                }

                cmpedResult = avalibleRes[Index];
            }

            DesiredHeight = cmpedResult.Height;
            DesiredWidth  = cmpedResult.Width;

            avalibleRes = null;
            deviceList = null;
            DeviceInited = true;
            return DeviceInited;
        }

        /// <summary>
        /// Order matters: the capture filter must be in the graph before its format is set, the
        /// format must be set before RenderStream connects the pins, and the VMR9 must be in
        /// renderless mode with the allocator advised before it is connected. Any exception is
        /// caught here and the partly built graph is released.
        /// </summary>
        private void InitCamera()
        {
            int hr = 0;
            try
            {
                //1. create graph
                filterGraph            = (IGraphBuilder)  new FilterGraph();
                // Registers the graph in the Running Object Table so external graph tools can
                // inspect it; the entry is disposed on failure and in FreeResource.
                rotEntry               = new DsROTEntry(filterGraph);
                              
                // 2. add capture filter
                captureDevice = AddFilterByDevice(filterGraph, CurrentDevice);
                // AddFilterByDevice returns null for a null device or a graph without
                // IFilterGraph2; that case is turned into an exception so the catch block cleans
                // up.
                if (captureDevice == null)
                    throw new Exception(string.Format("Capture device {0} not found or could not be created", CurrentDevice.Name));                  

                // Default frame rate
                long FPS = 30;

                // 3. config capture device
                ICaptureGraphBuilder2 capGraph = (ICaptureGraphBuilder2)new CaptureGraphBuilder2();
                hr = capGraph.SetFiltergraph(filterGraph);

                // Runs before RenderStream so the chosen size and subtype apply when the capture
                // pin is connected; if no capability matches, the device keeps its default format.
                SetVideoCaptureParametersEx(capGraph, captureDevice, out FPS);

                //4. create video renderer

                #region bind Sample rendering hander

                vmr9Filter = (IBaseFilter)new VideoMixingRenderer9();
                hr = filterGraph.AddFilter(vmr9Filter, "VMR9 Filter");
                if(hr != 0)
                {
                    throw new Exception("Add VMR9 Filter failure");
                }
                IVMRFilterConfig9 vmrConfig = vmr9Filter as IVMRFilterConfig9;
                // When the VMR9 does not expose IVMRFilterConfig9 this whole block is skipped and
                // no allocator is attached.
                if (vmrConfig != null)
                {
                    hr = vmrConfig.SetNumberOfStreams(1);
                    // Renderless mode makes the VMR9 draw into surfaces from the custom allocator
                    // instead of its own window.
                    hr = vmrConfig.SetRenderingMode(VMR9Mode.Renderless);
                    if (hr != 0)
                    {
                        throw new Exception("SetRenderingMode Renderless failure");
                    }

                    IVMRSurfaceAllocatorNotify9 vmrSAN = vmr9Filter as IVMRSurfaceAllocatorNotify9;
                    if (vmrSAN == null)
                    {
                        throw new Exception("Query the VMR9 surface allocator failure.");
                    }
                    customizedAlloc = new MyVmr9Allocator();
                    customizedAlloc.OnSurfaceReady += CustomizedAlloc_OnSurfaceReady;
                    customizedAlloc.NewAllocatorFrame += CustomizedAlloc_NewAllocatorFrame;
                    IVMRSurfaceAllocator9 allocator = customizedAlloc as IVMRSurfaceAllocator9;
                    if(allocator != null)
                        hr = vmrSAN.AdviseSurfaceAllocator(m_userId, allocator);
                    else
                    {
                        throw new Exception("IVMRSurfaceAllocator9 failure");
                    }
                    DsError.ThrowExceptionForHR(hr);
                    hr = allocator.AdviseNotify(vmrSAN);
                    DsError.ThrowExceptionForHR(hr);
                }
                #endregion

                //5. connect the capture filter to video mixing filter
                hr = capGraph.RenderStream(PinCategory.Preview, MediaType.Video, captureDevice, null, vmr9Filter);

                DsError.ThrowExceptionForHR(hr);

                //6. to control the graph
                mediaControl = filterGraph as IMediaControl;

                // The graph is left paused, so Play's Run is what starts streaming.
                mediaControl.Pause();

            }
            catch (Exception ex)
            {
                // A graph that could not be built is released so a later Play starts from scratch.
                mediaControl = null;
                if (customizedAlloc != null)
                {
                    customizedAlloc.OnSurfaceReady -= CustomizedAlloc_OnSurfaceReady;
                    customizedAlloc.NewAllocatorFrame -= CustomizedAlloc_NewAllocatorFrame;
                    customizedAlloc.Dispose();
                    customizedAlloc = null;
                }
                if (rotEntry != null)
                {
                    rotEntry.Dispose();
                    rotEntry = null;
                }
                if (vmr9Filter != null)
                {
                    Marshal.ReleaseComObject(vmr9Filter);
                    vmr9Filter = null;
                }
                if (captureDevice != null)
                {
                    Marshal.ReleaseComObject(captureDevice);
                    captureDevice = null;
                }
                if (filterGraph != null)
                {
                    Marshal.ReleaseComObject(filterGraph);
                    filterGraph = null;
                }
            }
        }

        /// <summary>
        /// mediaControl is the filterGraph object under another interface, so it is cleared
        /// together with the graph. Fields other than customizedAlloc and mediaControl keep their
        /// values; the _isDisposed guard in Dispose(bool) stops a second release.
        /// </summary>
        private void FreeResource()
        {
            lock (m_csLock)
            {
                if (rotEntry != null)
                {
                    rotEntry.Dispose();
                    rotEntry = null;
                }

                if (fileReader != null)
                {
                    Marshal.ReleaseComObject(fileReader);
                }

                if (captureGraphBuilder != null)
                {
                    Marshal.ReleaseComObject(captureGraphBuilder);
                }

                if (captureDevice != null)
                {
                    Marshal.ReleaseComObject(captureDevice);
                }

                if (videodecoderFilter != null)
                {
                    Marshal.ReleaseComObject(videodecoderFilter);
                }

                if (vmr9Filter != null)
                {
                    Marshal.ReleaseComObject(vmr9Filter);
                }

                if (vmr9Ctrl != null)
                {
                    Marshal.ReleaseComObject(vmr9Ctrl);
                }
                if (customizedAlloc != null)
                {
                    customizedAlloc.OnSurfaceReady -= CustomizedAlloc_OnSurfaceReady;
                    customizedAlloc.NewAllocatorFrame -= CustomizedAlloc_NewAllocatorFrame;
                    customizedAlloc.Dispose();
                    customizedAlloc = null;
                }
                if (filterGraph != null)
                {
                    Marshal.ReleaseComObject(filterGraph);
                    mediaControl = null;
                }
                Dispatcher.BeginInvokeShutdown();
            }
        }
        #region event
        /// <summary>
        /// Surface callbacks arrive off the UI thread, so the call is re-queued on Preview's
        /// dispatcher with the same pointer. When several are queued, the first to run applies its
        /// own pointer and clears the flag, and the rest return without effect until the next
        /// OnSurfaceReady.
        /// </summary>
        void SetBackBufferInternal(IntPtr backBuffer)
        {
            if (!m_newSurfaceAvailable)
                return;
            if (!Preview.Dispatcher.CheckAccess())
            {
                Preview.Dispatcher.BeginInvoke(new Action(() => { SetBackBufferInternal(backBuffer); }));
                return;

            }

            // D3DImage requires Lock before SetBackBuffer; any exception from SetBackBuffer is
            // ignored and Unlock still runs in finally.
            try
            {
                Preview.Lock();

                Preview.SetBackBuffer(D3DResourceType.IDirect3DSurface9, backBuffer);

            }
            catch
            {
            }
            finally
            {
                Preview.Unlock();

            }
            m_newSurfaceAvailable = false;
        }
        /// <summary>
        /// Called by the allocator when it has a surface; runs under m_csLock so it cannot
        /// interleave with FreeResource releasing the graph.
        /// </summary>
        private void CustomizedAlloc_OnSurfaceReady(ref IntPtr lpSurf)
        {
            lock (m_csLock)
            {
                m_newSurfaceAvailable = true;

                _lpSurf = lpSurf;
                SetBackBufferInternal(_lpSurf);
            }
        }
        /// <summary>
        /// Marks the whole image dirty on the UI thread so WPF redraws it from the back buffer;
        /// skipped while the front buffer is not available.
        /// </summary>
        void CustomizedAlloc_NewAllocatorFrame()
        {
            Preview.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (Preview.IsFrontBufferAvailable)
                {

                    Preview.Lock();
                    Preview.AddDirtyRect(new Int32Rect(0, 0, (int)Preview.Width, (int)Preview.Height));
                    Preview.Unlock();
                }
            }));

        }
        #endregion

        #region help

        /// <summary>
        /// Returns null for a null device or a graph that is not an IFilterGraph2; a failing
        /// HRESULT from AddSourceFilterForMoniker throws instead.
        /// </summary>
        static IBaseFilter AddFilterByDevice(IGraphBuilder graphBuilder, DsDevice device)
        {
            if (graphBuilder == null)
                throw new ArgumentNullException("graphBuilder");

            if (device == null)
                return null;

            IFilterGraph2 fg = graphBuilder as IFilterGraph2;
            if (fg == null)
                return null;

            IBaseFilter filter;
            DsError.ThrowExceptionForHR(fg.AddSourceFilterForMoniker(
                device.Mon,
                null,
                device.Name,
                out filter));
            return filter;
        }
        /// <summary>
        /// Applies the first MJPG VideoInfo capability whose size is exactly DesiredWidth by
        /// DesiredHeight. Returns true whenever the last HRESULT checked is not negative, so true
        /// does not mean a capability matched.
        /// </summary>
        bool SetVideoCaptureParameters(ICaptureGraphBuilder2 capGraph, IBaseFilter captureFilter, out long FPS)
        {
            object o;
            // Find the stream config interface
            int hr = capGraph.FindInterface(
                    PinCategory.Capture, MediaType.Video, captureFilter,
                    typeof(IAMStreamConfig).GUID, out o);

            DsError.ThrowExceptionForHR(hr);

            IAMStreamConfig videoStreamConfig = o as IAMStreamConfig;
            if (videoStreamConfig == null)
                throw new Exception("Failed to get IAMStreamConfig");


            FPS = 30;
            int iCount = 0, iSize = 0;
            hr = videoStreamConfig.GetNumberOfCapabilities(out iCount, out iSize);
            DsError.ThrowExceptionForHR(hr);

            for (int i = 0; i < iCount; i++)
            {
                AMMediaType mediaType;
                // The pinned buffer gives GetStreamCaps a fixed address to write the capability
                // structure into.
                System.Runtime.InteropServices.GCHandle h = System.Runtime.InteropServices.GCHandle.Alloc(new VideoStreamConfigCaps(), System.Runtime.InteropServices.GCHandleType.Pinned);
                IntPtr ptr = h.AddrOfPinnedObject();
                hr = videoStreamConfig.GetStreamCaps(i, out mediaType, ptr);
                if (hr < 0)
                    break;
                VideoInfoHeader v = new VideoInfoHeader();
                if (mediaType.formatType == FormatType.VideoInfo && mediaType.subType == MediaSubType.MJPG)
                {
                    System.Runtime.InteropServices.Marshal.PtrToStructure(mediaType.formatPtr, v);
                    if(v.BmiHeader.Width == DesiredWidth && v.BmiHeader.Height == DesiredHeight)
                    {
                        FPS = DSHOW_ONE_SECOND_UNIT / v.AvgTimePerFrame;
                        // fourcc conversion
                        if (mediaType.subType != Guid.Empty)
                        {
                            int iValue = 0;
                            byte[] bValues = mediaType.subType.ToByteArray();
                            iValue = (int)bValues[0];
                            iValue |= ((int)bValues[1]) << 8;
                            iValue |= ((int)bValues[2]) << 16;
                            iValue |= ((int)bValues[3]) << 24;
                            v.BmiHeader.Compression = iValue;
                        }
                        Marshal.StructureToPtr(v, mediaType.formatPtr, false);
                        hr = videoStreamConfig.SetFormat(mediaType);


                        // The matched media type is freed here because the break skips the free at
                        // the bottom of the loop.
                        DsUtils.FreeAMMediaType(mediaType);
                        break;
                    }
                }
                h.Free();
                DsUtils.FreeAMMediaType(mediaType);
                
            }

            System.Runtime.InteropServices.Marshal.ReleaseComObject(videoStreamConfig);

            if (hr < 0)
                return false;

            return true;

        }
        /// <summary>
        /// Same search as SetVideoCaptureParameters but accepts RGB24 as well as MJPG, taking
        /// whichever matching capability the device lists first. Every enumerated subtype GUID is
        /// appended as a line to VideoRecord.txt in the temp folder.
        /// </summary>
        bool SetVideoCaptureParametersEx(ICaptureGraphBuilder2 capGraph, IBaseFilter captureFilter, out long FPS)
        {
            object o;
            // Find the stream config interface
            int hr = capGraph.FindInterface(
                    PinCategory.Capture, MediaType.Video, captureFilter,
                    typeof(IAMStreamConfig).GUID, out o);

            DsError.ThrowExceptionForHR(hr);

            IAMStreamConfig videoStreamConfig = o as IAMStreamConfig;
            if (videoStreamConfig == null)
                throw new Exception("Failed to get IAMStreamConfig");


            FPS = 30;
            int iCount = 0, iSize = 0;
            hr = videoStreamConfig.GetNumberOfCapabilities(out iCount, out iSize);
            DsError.ThrowExceptionForHR(hr);

            for (int i = 0; i < iCount; i++)
            {
                AMMediaType mediaType;
                System.Runtime.InteropServices.GCHandle h = System.Runtime.InteropServices.GCHandle.Alloc(new VideoStreamConfigCaps(), System.Runtime.InteropServices.GCHandleType.Pinned);
                IntPtr ptr = h.AddrOfPinnedObject();
                hr = videoStreamConfig.GetStreamCaps(i, out mediaType, ptr);
                if (hr < 0)
                    break;
                VideoInfoHeader v = new VideoInfoHeader();
                System.IO.File.AppendAllText(System.IO.Path.GetTempPath() + "VideoRecord.txt", "media type:" + mediaType.subType.ToString() + "\r\n");
                if (mediaType.formatType == FormatType.VideoInfo)
                {
                    if (mediaType.subType == MediaSubType.RGB24 || mediaType.subType == MediaSubType.MJPG)
                    {
                        System.Runtime.InteropServices.Marshal.PtrToStructure(mediaType.formatPtr, v);
                        if (v.BmiHeader.Width == DesiredWidth && v.BmiHeader.Height == DesiredHeight)
                        {
                            FPS = DSHOW_ONE_SECOND_UNIT / v.AvgTimePerFrame;
                            // fourcc conversion
                            if (mediaType.subType != Guid.Empty)
                            {
                                int iValue = 0;
                                byte[] bValues = mediaType.subType.ToByteArray();
                                iValue = (int)bValues[0];
                                iValue |= ((int)bValues[1]) << 8;
                                iValue |= ((int)bValues[2]) << 16;
                                iValue |= ((int)bValues[3]) << 24;
                                v.BmiHeader.Compression = iValue;
                            }
                            Marshal.StructureToPtr(v, mediaType.formatPtr, false);
                            // hr now holds the SetFormat result, which decides the return value
                            // below.
                            hr = videoStreamConfig.SetFormat(mediaType);

                            DsUtils.FreeAMMediaType(mediaType);
                            break;
                        }
                    }
                }
                h.Free();
                DsUtils.FreeAMMediaType(mediaType);
            }

            System.Runtime.InteropServices.Marshal.ReleaseComObject(videoStreamConfig);

            if (hr < 0)
                return false;

            return true;

        }

        // Get the list of resolutions supported by the capture device
        public static List<DeviceInfo.Resolution> GetAllAvailableResolution(DsDevice vidDev)
        {
            // Builds a throwaway graph, takes the device's first capture pin and walks its media
            // types. An entry whose BitCount beats all earlier ones clears the list first. E.g.
            // 16-bit 640x480, then 24-bit 320x240, then 16-bit 1280x720 yields [320x240,
            // 1280x720]. Any exception, including a zero AvgTimePerFrame dividing the frame rate,
            // returns an empty list.
            try
            {
                int descSize = 0;
                int max_bits = 0;
                // Bind Moniker to a filter object
                IBaseFilter baseObj = null;
                (new FilterGraph() as IFilterGraph2).AddSourceFilterForMoniker(vidDev.Mon, null, vidDev.Name, out baseObj);

                // Find the capture pin on the filter
                IPin pPin = DsFindPin.ByCategory(baseObj, PinCategory.Capture, 0);

                List<DeviceInfo.Resolution> l = new List<DeviceInfo.Resolution>();

                {
                    VideoInfoHeader v = new VideoInfoHeader();

                    // Retrieve the media type enumerator
                    IEnumMediaTypes enumMedia;
                    pPin.EnumMediaTypes(out enumMedia);

                    AMMediaType[] mediaTypes = new AMMediaType[1]; // Media types and count

                    IntPtr fetched = IntPtr.Zero;
                    enumMedia.Next(1, mediaTypes, fetched);

                    // Next is asked for one media type at a time; the loop ends once it leaves no
                    // media type in the array.
                    while (mediaTypes[0] != null)
                    {
                        // Convert the found 'format block' to our own structure
                        // We can't cast, so we copy the members
                       System.Runtime.InteropServices.Marshal.PtrToStructure(mediaTypes[0].formatPtr, v);

                        // Get the data out of the structure
                        if (v.BmiHeader.Size != 0 && v.BmiHeader.BitCount != 0)
                        {
                            if (v.BmiHeader.BitCount > max_bits)
                            {
                                l.Clear();
                                descSize = 0;
                                max_bits = v.BmiHeader.BitCount;
                            }
                            l.Add(new DeviceInfo.Resolution(v.BmiHeader.Width, v.BmiHeader.Height,
                                                                DSHOW_ONE_SECOND_UNIT / v.AvgTimePerFrame));
                            if (v.BmiHeader.Width > descSize || v.BmiHeader.Height > descSize)
                            {
                                descSize = Math.Max(v.BmiHeader.Width, v.BmiHeader.Height);
                            }
                        }
                        // Delete the media type
                        DsUtils.FreeAMMediaType(mediaTypes[0]);
                        enumMedia.Next(1, mediaTypes, fetched);
                    }
                }

                return l;
            }
            catch (Exception ex)
            {
                return new List<DeviceInfo.Resolution>();
            }
        }
        /// <summary>
        /// Keeps only video input devices whose path contains "usb#vid" with case-sensitive
        /// matching, so cameras on other buses never reach InitDevice.
        /// </summary>
        public static DsDevice[] GetAllAvailableCameraDevice()
        {
            DsDevice[] arrDevices = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);
            List<DsDevice> usb_video_decive = new List<DsDevice>();
            foreach(var d in arrDevices)
            {
                if(d.DevicePath.Contains("usb#vid"))
                {
                    usb_video_decive.Add(d);
                }
            }

            return usb_video_decive.ToArray();
        }
        #endregion

        #region IDispose
        /// <summary>
        /// Runs on the caller's thread, not the work dispatcher, stopping the graph before
        /// releasing it while holding m_csLock.
        /// </summary>
        public void Dispose()
        {
            lock (m_csLock)
            {
                if (mediaControl != null)
                    mediaControl.StopWhenReady();
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
        bool _isDisposed = false;
        /// <summary>
        /// The disposing flag is not consulted; both paths run FreeResource once, guarded by
        /// _isDisposed.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                FreeResource();

                _isDisposed = true;
            }
        }
        #endregion
    }
}
