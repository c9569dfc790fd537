// Stand-in for Vlc.DotNet.Core (the libVLC media player used for the RTSP network camera).
// No stream is opened or decoded: Play and Stop only change the player's state, and Stop raises
// Stopped when a stream was playing, as the callers wait for it. With no frame to save,
// TakeSnapshot returns false and raises no SnapshotTaken.
using System;
using System.IO;

namespace Vlc.DotNet.Core
{
    public interface IAudioManagement
    {
        bool IsMute { get; set; }
    }

    public class VlcMediaPlayer : IDisposable
    {
        private sealed class AudioManagement : IAudioManagement
        {
            public bool IsMute { get; set; }
        }

        private readonly object _sync = new object();
        private bool _playing;

        public IAudioManagement Audio { get; } = new AudioManagement();

        public event EventHandler<VlcMediaPlayerEncounteredErrorEventArgs> EncounteredError;
        public event EventHandler<VlcMediaPlayerEndReachedEventArgs> EndReached;
        public event EventHandler<VlcMediaPlayerSnapshotTakenEventArgs> SnapshotTaken;
        public event EventHandler<VlcMediaPlayerStoppedEventArgs> Stopped;
        public event EventHandler<VlcMediaPlayerTimeChangedEventArgs> TimeChanged;
        public event EventHandler<VlcMediaPlayerVideoOutChangedEventArgs> VideoOutChanged;

        public void Play(Uri uri, params string[] options)
        {
            lock (_sync)
                _playing = true;
        }

        public void Stop()
        {
            bool wasPlaying;
            lock (_sync)
            {
                wasPlaying = _playing;
                _playing = false;
            }
            if (wasPlaying)
                Stopped?.Invoke(this, new VlcMediaPlayerStoppedEventArgs());
        }

        public bool TakeSnapshot(FileInfo file)
        {
            return false;
        }

        public void Dispose()
        {
            lock (_sync)
                _playing = false;
        }
    }

    public class VlcMediaPlayerEncounteredErrorEventArgs : EventArgs { }
    public class VlcMediaPlayerEndReachedEventArgs : EventArgs { }
    public class VlcMediaPlayerStoppedEventArgs : EventArgs { }
    public class VlcMediaPlayerTimeChangedEventArgs : EventArgs { }
    public class VlcMediaPlayerVideoOutChangedEventArgs : EventArgs { }

    public class VlcMediaPlayerSnapshotTakenEventArgs : EventArgs
    {
        public VlcMediaPlayerSnapshotTakenEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }
}
