/*
 * Plays one media file on an InkCanvas. A video is played by a WPF MediaPlayer painted as the
 * background brush, and a Flash movie by an ActiveX control placed in a WindowsFormsHost. The
 * caller sets MediaSource and then calls InitMediaSourceAndPlayer, which checks that the file
 * exists, classifies it with FileUtility.GetVideoType, builds the matching player and starts
 * playback. _mediaSrcType, set during that call, decides which player every later play, pause,
 * stop and seek call goes to. A System.Timers.Timer polls the position onto the UI thread and
 * publishes it through CurrentPosition and PropertyChanged for binding. Problems are reported
 * through OnMediaFailed instead of exceptions, and the end of a video through OnMediaEnded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AxShockwaveFlashObjects;
using System.Windows.Forms.Integration;
using System.Timers;
using System.ComponentModel;
using System.IO;

namespace Zalverex.JalteVio.Controls
{
    public class PlayCanvas : InkCanvas, INotifyPropertyChanged
    {
        /// <summary>
        /// Created, or replaced, only in InitMediaPlayer; SoundStatus and Volumn use it directly,
        /// so they need a video to have been initialised first.
        /// </summary>
        private MediaPlayer _mediaPlayer;
        private AxShockwaveFlash _flashPlayer;
        /// <summary>
        /// Wraps the Windows Forms ActiveX control so it can sit among the WPF children of this
        /// canvas.
        /// </summary>
        private WindowsFormsHost _windowFromHost;
        /// <summary>
        /// Its Elapsed event runs on a thread-pool thread, not the UI thread.
        /// </summary>
        private Timer _positionTimer;

        private MediaPlayerStaus _mediaStatus = MediaPlayerStaus.Stop;
        /// <summary>
        /// With Unknown, play, pause, stop and seek reach neither player.
        /// </summary>
        private MediaSourceType _mediaSrcType = MediaSourceType.Unknown;

        public enum MediaPlayerStaus
        {
            Play,
            Pause,
            Stop
        }

        public enum MediaSourceType
        {
            Video,
            Flash,
            Unknown
        }

        public PlayCanvas()
        {
            // Only creates the timer; Media_Play starts it.
            InitPositionTimer();
        }
        
        public enum MediaSoundStatus
        {
            Sound,
            Mute
        }

        private MediaSoundStatus _soundStatus;
        /// <summary>
        /// Mute saves the current player volume in _sound and sets the player to 0; Sound writes
        /// _sound back. For example, volume 0.5, then Mute, gives _sound 0.5 and player 0; then
        /// Sound gives 0.5 again.
        /// </summary>
        public MediaSoundStatus SoundStatus
        {
            get { return _soundStatus; }
            set
            {
                if (value == MediaSoundStatus.Mute)
                {
                    _sound = _mediaPlayer.Volume;
                    _mediaPlayer.Volume = 0;
                }
                else if (value == MediaSoundStatus.Sound)
                {
                    _mediaPlayer.Volume = _sound;
                }
                _soundStatus = value;
            }
        }

        private double _sound;

        /// <summary>
        /// While muted the new value is dropped, not saved for later, yet PropertyChanged still
        /// fires; the getter reads the player, so it returns 0 while muted.
        /// </summary>
        public double Volumn
        {
            get { return _mediaPlayer.Volume; }
            set 
            {
                if (_soundStatus == MediaSoundStatus.Sound)
                {
                    _mediaPlayer.Volume = value;
                }
                OnPropertyChanged("Volumn"); 
            }
        }

        public static readonly DependencyProperty MediaSourceProperty =
            DependencyProperty.Register(
            "MediaSource",
            typeof(string),
            typeof(PlayCanvas),
            new PropertyMetadata(string.Empty));
        
        /// <summary>
        /// 获取或设置视频路径
        /// </summary>
        public string MediaSource
        {
            get { return (string)GetValue(MediaSourceProperty); }
            set { SetValue(MediaSourceProperty, value); }
        }

        /// <summary>
        /// Takes the file name with its extension, so "C:\clips\a.mp4" gives "a.mp4"; a null or
        /// empty source gives "Unknown".
        /// </summary>
        public string MediaName
        {
            get 
            {
                if (!string.IsNullOrEmpty(MediaSource))
                {
                    return System.IO.Path.GetFileName(MediaSource);
                }
                return "Unknown";  
            }
        }

        private int _currentPostion;
        /// <summary>
        /// The value is whole seconds for video and a frame number for Flash; it is set by the
        /// timer poll, by seeking and by Media_Stop.
        /// </summary>
        public int CurrentPosition
        {
            get { return _currentPostion; }
            private set 
            {
                _currentPostion = value; 
                OnPropertyChanged("CurrentPosition"); 
            }
        }

        /// <summary>
        /// For Flash the value is rounded to a frame, the movie jumps there and the frame the
        /// control reports is read back. For video it is rounded to whole seconds, e.g. 12.6
        /// becomes 13 and a position of 00:00:13. For Unknown nothing happens.
        /// </summary>
        public void ModifyMediaPostion(double value)
        {
            if (_mediaSrcType == MediaSourceType.Flash)
            {
                _flashPlayer.GotoFrame((int)Math.Round(value));
                CurrentPosition = _flashPlayer.FrameNum;
                
            }
            else if (_mediaSrcType == MediaSourceType.Video)
            {
                // The seconds argument may be over 59; 125 gives 00:02:05.
                TimeSpan ts = new TimeSpan(0, 0, (int)Math.Round(value));
                _mediaPlayer.Position = ts;
                CurrentPosition = (int)Math.Round(value);
            }
        }

        private int _totalTime;
        
        /// <summary>
        /// For video it is set in MediaOpened as rounded seconds; for Flash OpenFlash writes the
        /// frame count straight to _totalTime, so no PropertyChanged is raised there.
        /// </summary>
        public int TotalTime
        {
            get { return _totalTime; }
            set { _totalTime = value; OnPropertyChanged("TotalTime"); }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        /// <summary>
        /// Clears the canvas and sizes the host to the canvas's ActualWidth and ActualHeight at
        /// this moment; the size is not updated later, and it is 0 before the first layout pass.
        /// OpenFlash must follow, since only it adds the host to Children.
        /// </summary>
        private void InitFlashPlayer()
        {
            Background = Brushes.White;
            Children.Clear();

            _windowFromHost = new WindowsFormsHost();
            _flashPlayer = new AxShockwaveFlash();
            
            _windowFromHost.Width = this.ActualWidth;
            _windowFromHost.Height = this.ActualHeight;
            _windowFromHost.Child = _flashPlayer;
         
        }

        /// <summary>
        /// Adds the host to the canvas before loading the movie, then reads the frame count and
        /// starts playback.
        /// </summary>
        public void OpenFlash()
        {
            Children.Add(_windowFromHost);
            
            _flashPlayer.Movie = MediaSource;

            _totalTime = _flashPlayer.TotalFrames;

            Media_Play();
            
        }

        private void InitPositionTimer()
        {
            _positionTimer = new Timer();
            _positionTimer.Elapsed += new ElapsedEventHandler(_positionTimer_Elapsed);
        }

        private void _positionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs off the UI thread, so the read of the player and the property change
            // are queued to the Dispatcher.
            this.Dispatcher.BeginInvoke(new Action(setPostion), System.Windows.Threading.DispatcherPriority.Normal, null);
        }

        private void setPostion()
        {
            if (_mediaSrcType == MediaSourceType.Flash)
            {
                CurrentPosition = _flashPlayer.FrameNum;
            }
            else if (_mediaSrcType == MediaSourceType.Video)
            {
                // Counts whole seconds and drops milliseconds and days; 1:02:03.7 gives 3600 + 120
                // + 3 = 3723.
                int ss = _mediaPlayer.Position.Hours * 3600 + _mediaPlayer.Position.Minutes * 60 + _mediaPlayer.Position.Seconds;
                CurrentPosition = ss;
            }
        }

        private void StartPositionTimer()
        {
            _positionTimer.Start();
        }

        private void StopPositionTimer()
        {
            _positionTimer.Stop();
        }

        public event Action<string> OnMediaFailed;

        protected void RaiseMediaFailed(string errMessage)
        {
            if (OnMediaFailed != null)
            {
                OnMediaFailed(errMessage);
            }
        }

        public event Action OnMediaEnded;

        protected void RaiseMediaEnded()
        {
            if (OnMediaEnded != null)
            {
                OnMediaEnded();
            }
        }

        /// <summary>
        /// Validation fails on an empty path or a missing file, which is reported and nothing else
        /// happens. The timer is started for every source type, Unknown included.
        /// </summary>
        public void Media_Play()
        {
            if (!Validation())
            {
                RaiseMediaFailed("MediaSource is Empty.");
                return;
            }
            if (_mediaSrcType == MediaSourceType.Video)
            {
                _mediaPlayer.Play();
            }
            else if (_mediaSrcType == MediaSourceType.Flash)
            {
                _flashPlayer.Play();
            }
            _positionTimer.Start();
            _mediaStatus = MediaPlayerStaus.Play;

        }

        /// <summary>
        /// For video, polling stops together with playback.
        /// </summary>
        public void Media_Pause()
        {
            if (!Validation())
            {
                RaiseMediaFailed("MediaSource is Empty");
                return;
            }
            if (_mediaSrcType == MediaSourceType.Video)
            {
                _mediaPlayer.Pause();
                _positionTimer.Stop();
            }
            else if (_mediaSrcType == MediaSourceType.Flash)
            {
                _flashPlayer.StopPlay();
                _positionTimer.Start();
            }
            _mediaStatus = MediaPlayerStaus.Pause;
        }

        /// <summary>
        /// Unlike play and pause, a failed Validation returns without raising OnMediaFailed. Video
        /// is closed, not just stopped, and the published position goes back to 0.
        /// </summary>
        public void Media_Stop()
        {
            if (!Validation())
            {
                return;
            }
            if (_mediaSrcType == MediaSourceType.Video)
            {
                _mediaPlayer.Close();
            }
            else if (_mediaSrcType == MediaSourceType.Flash)
            {
                _flashPlayer.Stop();
            }
            _positionTimer.Stop();
            _mediaStatus = MediaPlayerStaus.Pause;
            CurrentPosition = 0;
        }

        /// <summary>
        /// The old player's handlers are removed and it is closed, so it raises no more events into
        /// this control. The new player is shown through a VideoDrawing inside a DrawingBrush used
        /// as Background, sized to the canvas at this moment. Clearing Children removes any Flash
        /// host.
        /// </summary>
        private void InitMediaPlayer()
        {
            if (_mediaPlayer != null)
            {
                _mediaPlayer.MediaFailed -= _mediaPlayer_MediaFailed;
                _mediaPlayer.MediaEnded -= _mediaPlayer_MediaEnded;
                _mediaPlayer.MediaOpened -= _mediaPlayer_MediaOpened;
                _mediaPlayer.Close();
            }
            _mediaPlayer = new MediaPlayer();
            _mediaPlayer.MediaFailed += new EventHandler<ExceptionEventArgs>(_mediaPlayer_MediaFailed);
            _mediaPlayer.MediaEnded += new EventHandler(_mediaPlayer_MediaEnded);
            _mediaPlayer.MediaOpened += new EventHandler(_mediaPlayer_MediaOpened);
            this.Background = Brushes.White;
            Children.Clear();
            VideoDrawing drawing = new VideoDrawing();
            Rect rect = new Rect(0, 0, this.ActualWidth, this.ActualHeight);
            drawing.Rect = rect;
            drawing.Player = _mediaPlayer;
            DrawingBrush db = new DrawingBrush(drawing);
            this.Background = db;
        }

        private void _mediaPlayer_MediaOpened(object sender, EventArgs e)
        {
            // NaturalDuration is known once the media has opened; it is rounded to seconds, so
            // 95.4 gives 95.
            TotalTime = (int)Math.Round(_mediaPlayer.NaturalDuration.TimeSpan.TotalSeconds);
        }

        private void _mediaPlayer_MediaEnded(object sender, EventArgs e)
        {
            // Rewinds to the start before stopping, so the next Media_Play begins at 0; listeners
            // are notified last.
            _mediaPlayer.Position = TimeSpan.Zero;
            _mediaPlayer.Stop();
            _mediaStatus = MediaPlayerStaus.Stop;
            RaiseMediaEnded();
        }

        private void _mediaPlayer_MediaFailed(object sender, ExceptionEventArgs e)
        {
            RaiseMediaFailed(e.ErrorException.Message);
        }

        private void OpenMediaPlayer()
        {
            // Closes a previously loaded video before the new one is opened.
            if (_mediaPlayer.HasVideo)
            {
                _mediaPlayer.Close();
            }
            // The path must be absolute; a relative path makes the Uri constructor throw, which is
            // reported through MediaFailed.
            try
            {
                Uri uri = new Uri(MediaSource, UriKind.Absolute);
                _mediaPlayer.Open(uri);
            }
            catch (Exception ex)
            {
                RaiseMediaFailed(ex.Message);
            }
            // Runs even if opening threw; Media_Play validates the path again.
            Media_Play();
        }

        private bool Validation()
        {
            // Only a non-empty path to an existing file passes; a directory path fails, since
            // File.Exists is false for directories.
            if (!string.IsNullOrEmpty(MediaSource)
                && System.IO.File.Exists(MediaSource))
            {
                return true;
            }
            else
            {
                return false;
            }
            
        }

        /// <summary>
        /// Entry point after setting MediaSource.
        /// </summary>
        public void InitMediaSourceAndPlayer()
        {
            if (!Validation())
            {
                RaiseMediaFailed("MediaSource.");
                return;
            }
            // Anything classified as neither FLASH nor UNKNOWN is treated as video.
            VideoType videoType = FileUtility.GetVideoType(MediaSource);
            if (videoType == VideoType.FLASH)
            {   
                _mediaSrcType = MediaSourceType.Flash;
                
                InitFlashPlayer();
                OpenFlash();

                
            }
            else if (videoType == VideoType.UNKNOWN)
            {
                // No player is built, and whatever the canvas showed before stays in place.
                _mediaSrcType = MediaSourceType.Unknown;
            }
            else
            {
                _mediaSrcType = MediaSourceType.Video;

                InitMediaPlayer();
                OpenMediaPlayer();
            }
            
            
        }
        
    }
}
