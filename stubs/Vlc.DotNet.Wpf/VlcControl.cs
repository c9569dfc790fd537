// Stand-in for Vlc.DotNet.Wpf (the WPF control that shows the libVLC player of the RTSP network
// camera). The control is an empty element; its source provider creates the stand-in player.
using System;
using System.IO;
using System.Windows.Controls;
using Vlc.DotNet.Core;

namespace Vlc.DotNet.Wpf
{
    public class VlcVideoSourceProvider : IDisposable
    {
        public VlcMediaPlayer MediaPlayer { get; private set; }

        public void CreatePlayer(DirectoryInfo libDirectory, params string[] options)
        {
            MediaPlayer = new VlcMediaPlayer();
        }

        public void Dispose()
        {
            MediaPlayer?.Dispose();
        }
    }

    public class VlcControl : UserControl, IDisposable
    {
        public VlcVideoSourceProvider SourceProvider { get; } = new VlcVideoSourceProvider();

        public void Dispose()
        {
            SourceProvider.Dispose();
        }
    }
}
