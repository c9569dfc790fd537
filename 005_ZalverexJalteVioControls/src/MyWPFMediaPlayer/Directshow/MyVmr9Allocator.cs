using System;
using DirectShowLib;

namespace MyWPFMediaPlayer.Directshow
{
    public delegate void SurfaceReadyHandler(ref IntPtr pSurface);

    /// <summary>
    /// Custom VMR9 surface allocator of DirectShowCameraMgr: the renderer is advised of it, and it
    /// reports each ready Direct3D surface (OnSurfaceReady) and each new frame (NewAllocatorFrame).
    /// Creating the Direct3D 9 surfaces needs a Direct3D 9 binding that this build does not have,
    /// so no surface is offered and the events stay silent.
    /// </summary>
    public class MyVmr9Allocator : IVMRSurfaceAllocator9, IDisposable
    {
        public event SurfaceReadyHandler OnSurfaceReady;

        public event Action NewAllocatorFrame;

        public int AdviseNotify(IVMRSurfaceAllocatorNotify9 lpIVMRSurfAllocNotify)
        {
            return 0;
        }

        public void Dispose()
        {
            OnSurfaceReady = null;
            NewAllocatorFrame = null;
        }
    }
}
