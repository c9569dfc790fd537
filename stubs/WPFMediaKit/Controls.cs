// Stand-in for WPFMediaKit (DirectShow media elements for WPF). No media engine is behind these
// plain WPF elements: they draw a black video area, keep the open state, and raise
// MediaOpened, MediaFailed and MediaClosed where a player would. Nothing decodes or captures, so
// no frame arrives and playback never reaches its end.
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using DirectShowLib;
using WPFMediaKit.DirectShow.MediaPlayers;

namespace WPFMediaKit.DirectShow.Controls
{
    public abstract class MediaElementBase : FrameworkElement
    {
        private bool _isOpen;

        public event RoutedEventHandler MediaOpened;
        public event RoutedEventHandler MediaClosed;
        public event RoutedEventHandler MediaEnded;
        public event EventHandler<MediaFailedEventArgs> MediaFailed;

        /// <summary>True when a source (file or device) is set.</summary>
        protected abstract bool HasMedia { get; }

        /// <summary>Returns a message when the source cannot be opened, else null.</summary>
        protected virtual string CheckMedia()
        {
            return null;
        }

        public void Play()
        {
            Open();
        }

        public void Pause()
        {
        }

        public virtual void Stop()
        {
        }

        public void Close()
        {
            if (_isOpen)
            {
                _isOpen = false;
                MediaClosed?.Invoke(this, new RoutedEventArgs());
            }
        }

        private void Open()
        {
            if (_isOpen || !HasMedia)
            {
                return;
            }
            string error = CheckMedia();
            if (error != null)
            {
                MediaFailed?.Invoke(this, new MediaFailedEventArgs(error, new InvalidOperationException(error)));
                return;
            }
            _isOpen = true;
            MediaOpened?.Invoke(this, new RoutedEventArgs());
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.Black, null, new Rect(RenderSize));
        }
    }

    public class MediaUriElement : MediaElementBase
    {
        private Uri _source;

        public long MediaPosition { get; set; }

        public Uri Source
        {
            get { return _source; }
            set
            {
                Close();
                _source = value;
                MediaPosition = 0;
            }
        }

        protected override bool HasMedia
        {
            get { return _source != null; }
        }

        public override void Stop()
        {
            base.Stop();
            MediaPosition = 0;
        }

        protected override string CheckMedia()
        {
            string path = _source.IsAbsoluteUri ? (_source.IsFile ? _source.LocalPath : null) : _source.OriginalString;
            if (path != null && !File.Exists(path))
            {
                return "The media file was not found: " + path;
            }
            return null;
        }
    }

    public class VideoCaptureElement : MediaElementBase
    {
        private DsDevice _videoCaptureDevice;

        public event EventHandler<VideoSampleArgs> NewVideoSample;

        public int DesiredPixelWidth { get; set; }
        public int DesiredPixelHeight { get; set; }
        public int FPS { get; set; }
        public VideoRendererType PropVideoRendererType { get; set; }
        public bool EnableSampleGrabbing { get; set; }
        public string AudioDeviceName { get; set; }
        public string OutputFileName { get; set; }

        /// <summary>Setting a device closes the previous one and starts the new one.</summary>
        public DsDevice VideoCaptureDevice
        {
            get { return _videoCaptureDevice; }
            set
            {
                Close();
                _videoCaptureDevice = value;
                if (value != null)
                {
                    Play();
                }
            }
        }

        protected override bool HasMedia
        {
            get { return _videoCaptureDevice != null; }
        }

        /// <summary>Releases the capture graph; the device stays set.</summary>
        public void SetNull()
        {
            Close();
        }

        /// <summary>The device's property page; the stand-in has no device page to show.</summary>
        public void ShowPropertyPage()
        {
        }
    }
}
