// Stand-in for MediaCaptureWPF's CapturePreview: the image source that shows a MediaCapture preview
// in WPF and records it to a file. No capture engine is behind it: it is an empty D3DImage that
// keeps the preview and recording state.
using System.Threading.Tasks;
using System.Windows.Interop;
using Windows.Media.Capture;

namespace MediaCaptureWPF
{
    public class CapturePreview : D3DImage
    {
        private readonly MediaCapture _capture;
        private bool _previewing;
        private string _recordingPath;

        public CapturePreview(MediaCapture capture, uint width, uint height)
        {
            _capture = capture;
        }

        public Task StartAsync()
        {
            _previewing = true;
            return Task.FromResult(true);
        }

        public void Stop()
        {
            _previewing = false;
        }

        public Task StartRecordingAsync(string path)
        {
            _recordingPath = path;
            return Task.FromResult(true);
        }

        public Task StopRecordingAsync()
        {
            _recordingPath = null;
            return Task.FromResult(true);
        }
    }
}
