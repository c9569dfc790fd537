// Stand-in for MediaCaptureWPF's CapturePreview: the image source that shows a MediaCapture preview
// in WPF and records it to a file. No capture engine is behind it: it is an empty D3DImage whose
// start and stop calls complete at once.
using System.Threading.Tasks;
using System.Windows.Interop;
using Windows.Media.Capture;

namespace MediaCaptureWPF
{
    public class CapturePreview : D3DImage
    {
        public CapturePreview(MediaCapture capture, uint width, uint height)
        {
        }

        public Task StartAsync()
        {
            return Task.FromResult(true);
        }

        public void Stop()
        {
        }

        public Task StartRecordingAsync(string path)
        {
            return Task.FromResult(true);
        }

        public Task StopRecordingAsync()
        {
            return Task.FromResult(true);
        }
    }
}
