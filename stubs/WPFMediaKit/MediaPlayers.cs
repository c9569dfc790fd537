// Stand-in for WPFMediaKit (DirectShow media players for WPF): the event arguments and renderer
// choice the project uses.
using System;
using System.Drawing;

namespace WPFMediaKit.DirectShow.MediaPlayers
{
    public enum VideoRendererType
    {
        VideoMixingRenderer9,
        EnhancedVideoRenderer
    }

    public class MediaFailedEventArgs : EventArgs
    {
        public MediaFailedEventArgs(string message, Exception exception)
        {
            Message = message;
            Exception = exception;
        }

        public string Message { get; private set; }
        public Exception Exception { get; private set; }
    }

    public class VideoSampleArgs : EventArgs
    {
        public Bitmap VideoFrame { get; set; }
    }
}
