// Stand-in for DirectShowLib (DirectShow interop): the filter-graph interfaces, with only the
// methods the project calls.
using System;
using System.Runtime.InteropServices.ComTypes;

namespace DirectShowLib
{
    /// <summary>
    /// Unlike DirectShowLib's, these are plain .NET interfaces with no ComImport, Guid or IUnknown
    /// attributes and without the full method order of the native vtables, so a real DirectShow COM
    /// object could not be cast to them or called through them.
    /// </summary>
    public interface IBaseFilter
    {
    }

    public interface IPin
    {
        int EnumMediaTypes(out IEnumMediaTypes ppEnum);
    }

    public interface IEnumMediaTypes
    {
        int Next(int cMediaTypes, AMMediaType[] ppMediaTypes, IntPtr pcFetched);
    }

    public interface IFilterGraph
    {
        int AddFilter(IBaseFilter pFilter, string pName);
    }

    public interface IGraphBuilder : IFilterGraph
    {
    }

    public interface IFilterGraph2 : IGraphBuilder
    {
        int AddSourceFilterForMoniker(IMoniker pMoniker, IBindCtx pCtx, string lpcwstrFilterName, out IBaseFilter ppFilter);
    }

    public interface IMediaControl
    {
        int Run();
        int Pause();
        int StopWhenReady();
        int GetState(int msTimeout, out FilterState pfs);
    }

    public interface ICaptureGraphBuilder2
    {
        int SetFiltergraph(IGraphBuilder pfg);
        int FindInterface(Guid pCategory, Guid pType, IBaseFilter pf, Guid riid, out object ppint);
        int RenderStream(Guid PinCategory, Guid MediaType, object pSource, IBaseFilter pfCompressor, IBaseFilter pfRenderer);
    }

    public interface IAMStreamConfig
    {
        int SetFormat(AMMediaType pmt);
        int GetNumberOfCapabilities(out int piCount, out int piSize);
        int GetStreamCaps(int iIndex, out AMMediaType ppmt, IntPtr pSCC);
    }

    public interface IAMCameraControl
    {
        int GetRange(CameraControlProperty Property, out int pMin, out int pMax, out int pSteppingDelta, out int pDefault, out CameraControlFlags pCapsFlags);
        int Set(CameraControlProperty Property, int lValue, CameraControlFlags Flags);
        int Get(CameraControlProperty Property, out int lValue, out CameraControlFlags Flags);
    }

    public interface IAMVideoProcAmp
    {
        int GetRange(VideoProcAmpProperty Property, out int pMin, out int pMax, out int pSteppingDelta, out int pDefault, out VideoProcAmpFlags pCapsFlags);
        int Set(VideoProcAmpProperty Property, int lValue, VideoProcAmpFlags Flags);
        int Get(VideoProcAmpProperty Property, out int lValue, out VideoProcAmpFlags Flags);
    }

    public interface IVMRFilterConfig9
    {
        int SetNumberOfStreams(int dwMaxStreams);
        int SetRenderingMode(VMR9Mode Mode);
    }

    public interface IVMRSurfaceAllocator9
    {
        int AdviseNotify(IVMRSurfaceAllocatorNotify9 lpIVMRSurfAllocNotify);
    }

    public interface IVMRSurfaceAllocatorNotify9
    {
        int AdviseSurfaceAllocator(IntPtr dwUserID, IVMRSurfaceAllocator9 lpIVRMSurfaceAllocator);
    }

    public interface IVMRWindowlessControl9
    {
    }
}
