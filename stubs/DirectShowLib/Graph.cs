// Stand-in for DirectShowLib (DirectShow interop): the graph objects the project creates with new.
// No DirectShow runtime is behind them: the graph keeps its run state, a device moniker cannot be
// bound (there is no device), and the capture builder finds nothing to connect.
using System;
using System.Runtime.InteropServices.ComTypes;

namespace DirectShowLib
{
    internal static class HResult
    {
        public const int S_OK = 0;
        public const int E_FAIL = unchecked((int)0x80004005);
    }

    public class FilterGraph : IFilterGraph2, IMediaControl
    {
        private FilterState _state = FilterState.Stopped;

        public int AddFilter(IBaseFilter pFilter, string pName)
        {
            return HResult.S_OK;
        }

        public int AddSourceFilterForMoniker(IMoniker pMoniker, IBindCtx pCtx, string lpcwstrFilterName, out IBaseFilter ppFilter)
        {
            ppFilter = null;
            return HResult.E_FAIL;
        }

        public int Run()
        {
            _state = FilterState.Running;
            return HResult.S_OK;
        }

        public int Pause()
        {
            _state = FilterState.Paused;
            return HResult.S_OK;
        }

        public int StopWhenReady()
        {
            _state = FilterState.Stopped;
            return HResult.S_OK;
        }

        public int GetState(int msTimeout, out FilterState pfs)
        {
            pfs = _state;
            return HResult.S_OK;
        }
    }

    public class CaptureGraphBuilder2 : ICaptureGraphBuilder2
    {
        public int SetFiltergraph(IGraphBuilder pfg)
        {
            return HResult.S_OK;
        }

        public int FindInterface(Guid pCategory, Guid pType, IBaseFilter pf, Guid riid, out object ppint)
        {
            ppint = null;
            return HResult.E_FAIL;
        }

        public int RenderStream(Guid PinCategory, Guid MediaType, object pSource, IBaseFilter pfCompressor, IBaseFilter pfRenderer)
        {
            return HResult.E_FAIL;
        }
    }

    public class VideoMixingRenderer9 : IBaseFilter, IVMRFilterConfig9, IVMRSurfaceAllocatorNotify9
    {
        public int SetNumberOfStreams(int dwMaxStreams)
        {
            return HResult.S_OK;
        }

        public int SetRenderingMode(VMR9Mode Mode)
        {
            return HResult.S_OK;
        }

        public int AdviseSurfaceAllocator(IntPtr dwUserID, IVMRSurfaceAllocator9 lpIVRMSurfaceAllocator)
        {
            return HResult.S_OK;
        }
    }

    /// <summary>Registration in the running object table is a debugging aid; the stand-in keeps none.</summary>
    public class DsROTEntry : IDisposable
    {
        public DsROTEntry(IFilterGraph graph)
        {
        }

        public void Dispose()
        {
        }
    }
}
