// Stand-in for the Windows Runtime capture API (Windows.Media.Capture) that the project calls from
// the desktop. The asynchronous operations are plain Tasks. There is no capture device on this
// machine, so initialising fails as it would without a camera.
using System;
using System.Threading.Tasks;

namespace Windows.Media.Capture
{
    public enum StreamingCaptureMode
    {
        AudioAndVideo,
        Video
    }

    public class MediaCaptureInitializationSettings
    {
        public string VideoDeviceId { get; set; }
        public string AudioDeviceId { get; set; }
        public StreamingCaptureMode StreamingCaptureMode { get; set; }
    }

    public class MediaCapture : IDisposable
    {
        public Task InitializeAsync(MediaCaptureInitializationSettings mediaCaptureInitializationSettings)
        {
            var source = new TaskCompletionSource<bool>();
            source.SetException(new InvalidOperationException("No capture device was found."));
            return source.Task;
        }

        public void Dispose()
        {
        }
    }
}
