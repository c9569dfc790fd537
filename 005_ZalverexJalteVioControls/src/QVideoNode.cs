/*
 * Diagram node that plays one video file inside its template, using a MediaUriElement with
 * play/pause, stop and delete buttons. The constructor looks up the template parts by name and
 * wires the button and media events. The VideoFile setter loads a source and leaves it paused. The
 * toggle handlers, stop, media-ended and ClosePlayer then move the player between playing and
 * paused, keeping the _isplaying flag and the button captions in step. On save the video is copied
 * through FileUtility and only its file name is written; on load the path is rebuilt under the
 * unzip folder's media subfolder.
 */
namespace Zalverex.JalteVio.Controls
{
    #region Using Directives

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using WPFMediaKit.DirectShow.Controls;
    using Zalverex.JalteVio.Common;
    using MindFusion.Diagramming.Wpf;
    using System.Xml;
    #endregion

    [TemplatePart(Name = PART_mediaPlayerBorder, Type = typeof(Border))]
    [TemplatePart(Name = PART_Grid, Type = typeof(Grid))]
    [TemplatePart(Name = PART_Media, Type = typeof(MediaUriElement))]
    [TemplatePart(Name = PART_PlayBorder, Type = typeof(Border))]
    [TemplatePart(Name = PART_DeleteSelf, Type = typeof(Button))]
    [TemplatePart(Name = PART_ProgressSlide, Type = typeof(Slider))]
    [TemplatePart(Name = PART_CtrlPanel, Type = typeof(Border))]
    [TemplatePart(Name = PART_Stop, Type = typeof(Button))]
    [TemplatePart(Name = PART_Play, Type = typeof(Button))]
    [TemplatePart(Name = PART_ProgressSlide, Type = typeof(Slider))]
    public class QVideoNode : TemplatedNode, InplaceEditable
    {
        /// <summary>
        /// True after a play request and false after pause, stop, end of media or close; both
        /// toggle handlers branch on it.
        /// </summary>
        private bool _isplaying = false;
        /// <summary>
        /// Backing field for VideoFile; ClosePlayer clears it directly, so the player's Source is
        /// left as it was.
        /// </summary>
        string videoFile = string.Empty;

        #region Construct and Variable

        static QVideoNode()
        {
            // Makes the default theme style keyed by the QVideoNode type apply, so its template
            // supplies the PART_ elements.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QVideoNode), new FrameworkPropertyMetadata(typeof(QVideoNode)));
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the player fields exist before the
        /// VideoFile setter loads the file.
        /// </summary>
        public QVideoNode(string file)
            : this()
        {
            VideoFile = file;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QVideoNode"/> class.
        /// </summary>
        public QVideoNode()
        {
            // Each part is fetched by its PART_ name; the handlers below use these fields without
            // null checks.
            _tooltipborder = VisualTreeHelperExtension.FindFirstVisualChild<Border>(this, PART_mediaPlayerBorder);
            this._maingrid = VisualTreeHelperExtension.FindFirstVisualChild<Grid>(this, PART_Grid);
            this._mediaplayer = VisualTreeHelperExtension.FindFirstVisualChild<MediaUriElement>(this, PART_Media);
            this._playborder = VisualTreeHelperExtension.FindFirstVisualChild<Border>(this, PART_PlayBorder);
            this._playorpause = VisualTreeHelperExtension.FindFirstVisualChild<Button>(this, PART_PlayOrPause);
            this.btnDeleteSelf = VisualTreeHelperExtension.FindFirstVisualChild<Button>(this, PART_DeleteSelf);
            this._ctrolpanel = VisualTreeHelperExtension.FindFirstVisualChild<Border>(this, PART_CtrlPanel);
            this._stop = VisualTreeHelperExtension.FindFirstVisualChild<Button>(this, PART_Stop);
            this._play = VisualTreeHelperExtension.FindFirstVisualChild<Button>(this, PART_Play);
            this._slider = VisualTreeHelperExtension.FindFirstVisualChild<Slider>(this, PART_ProgressSlide);

            this.HandlesStyle = (HandlesStyle)10;
            // Starts the node at 350,150 with a size of 415 by 300; KeepRatio then holds that
            // 415:300 shape while resizing.
            this.SetBounds(new Rect(350, 150, 415, 300), false, false);
            this.Constraints.KeepRatio = true;

            // MediaEnded rewinds and pauses; the opened and failed handlers are empty.
            _mediaplayer.MediaEnded += new RoutedEventHandler(_mediaplayer_MediaEnded);
            _mediaplayer.MediaFailed += new EventHandler<WPFMediaKit.DirectShow.MediaPlayers.MediaFailedEventArgs>(_mediaplayer_MediaFailed);
            _mediaplayer.MediaOpened += new RoutedEventHandler(_mediaplayer_MediaOpened);
            _stop.Click += new RoutedEventHandler(_stop_Click);
            _playorpause.Click += new RoutedEventHandler(_playorpause_Click);
            _play.Click += new RoutedEventHandler(_play_Click);
            this.btnDeleteSelf.Click += new RoutedEventHandler(btnDeleteSelf_Click);
            // Tooltips are set once here; the play toggles then change _play's tooltip as playback
            // starts and pauses.
            InitText();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The path is stored even when the player is missing; in that case only a warning box is
        /// shown.
        /// </summary>
        public string VideoFile
        {
            get { return videoFile; }
            set
            {
                videoFile = value;
                if (_mediaplayer != null)
                {
                    // RelativeOrAbsolute accepts both full and relative paths. Play followed by
                    // Pause leaves the new source loaded and paused without changing _isplaying.
                    _mediaplayer.Source = new Uri(videoFile, UriKind.RelativeOrAbsolute);
                    _mediaplayer.Play();
                    _mediaplayer.Pause();
                }
                else
                {
                    QMessageBox.Show("Initialize MediaPlayer fail.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// 设置按钮的提示文字
        /// </summary>
        private void InitText()
        {
            _playorpause.ToolTip = ResService.GetString("PLAY");
            _play.ToolTip = ResService.GetString("PAUSE");
            _stop.ToolTip = ResService.GetString("STOP");
        }
        #endregion
        #region Button Event Handle

        /// <summary>
        /// Toggles playback only when a non-blank, existing file is set. The overlay button hides
        /// while playing and shows again when paused. The content switches to "4" when paused and
        /// ";" when playing. Any exception is caught and ignored, so steps done before it stay
        /// done.
        /// </summary>
        private void _playorpause_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsValidVideoFile())
                {
                    return;
                }

                if (_isplaying == true)
                {
                    _playorpause.Visibility = Visibility.Visible;
                    _playorpause.Content = "4";
                    _play.Content = "4";
                    _play.ToolTip = ResService.GetString("PLAY");
                    _mediaplayer.Pause();
                    _isplaying = false;
                }
                else
                {
                    _mediaplayer.Play();
                    _playorpause.Visibility = Visibility.Collapsed;
                    _play.Content = ";";
                    _play.ToolTip = ResService.GetString("PAUSE");
                    _isplaying = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Stops, rewinds to position 0 and restores the paused controls. Unlike the toggles it
        /// runs without checking for a valid file.
        /// </summary>
        private void _stop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _mediaplayer.Stop();
                _mediaplayer.BeginInit();
                _mediaplayer.MediaPosition = 0;
                _mediaplayer.EndInit();
                _playorpause.Content = "4";
                _playorpause.Visibility = Visibility.Visible;
                _play.Content = "4";
                // Play then Pause returns the rewound media to a loaded, paused state, as the
                // VideoFile setter does.
                _mediaplayer.Play();
                _mediaplayer.Pause();
                _isplaying = false;
            }
            catch { }
        }

        /// <summary>
        /// Same toggle as the overlay button, so either button starts or pauses the same player and
        /// shares _isplaying.
        /// </summary>
        private void _play_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsValidVideoFile())
                {
                    return;
                }

                if (_isplaying == true)
                {
                    _playorpause.Visibility = Visibility.Visible;
                    _playorpause.Content = "4";
                    _play.Content = "4";
                    _play.ToolTip = ResService.GetString("PLAY");
                    _mediaplayer.Pause();
                    _isplaying = false;
                }
                else
                {
                    _mediaplayer.Play();
                    _playorpause.Visibility = Visibility.Collapsed;
                    _play.Content = ";";
                    _play.ToolTip = ResService.GetString("PAUSE");
                    _isplaying = true;
                }
            }
            catch { }
        }
        #endregion
        #region Media Events Handle

        private void _mediaplayer_MediaOpened(object sender, RoutedEventArgs e)
        {
        }

        private void _mediaplayer_MediaFailed(object sender, WPFMediaKit.DirectShow.MediaPlayers.MediaFailedEventArgs e)
        {
        }

        /// <summary>
        /// At the end of the media the player is rewound to 0 and paused, and the controls show the
        /// paused state, so the next play starts from the beginning.
        /// </summary>
        private void _mediaplayer_MediaEnded(object sender, RoutedEventArgs e)
        {
            _mediaplayer.BeginInit();
            _mediaplayer.MediaPosition = 0;
            _mediaplayer.EndInit();
            _playorpause.Visibility = Visibility.Visible;
            _playorpause.Content = "4";
            _play.Content = "4";
            _play.ToolTip = ResService.GetString("PLAY");
            _mediaplayer.Play();
            _mediaplayer.Pause();
            _isplaying = false;
        }
        #endregion
        #region InplaceEditable

        /// <summary>
        /// Inplace editing is anchored at a zero-sized rectangle at the mouse position.
        /// </summary>
        public Rect GetEditRect(Point mousePosition)
        {
            return new Rect(mousePosition, new Size());
        }
            #endregion
            #region 节点序列化
            /// <summary>
            /// The video is copied first, then the base node fields are written, and the name
            /// returned by the copy is stored under FileName, the key LoadFromXml reads back.
            /// </summary>
            protected override void SaveToXml(XmlElement xmlElement, XmlPersistContext context)
            {
                string fileName = FileUtility.CopyObjectToMedia(VideoFile);
                base.SaveToXml(xmlElement, context);
                context.WriteString(fileName, "FileName", xmlElement);
            }

            protected override void LoadFromXml(XmlElement xmlElement, XmlPersistContext context)
            {
                // Turns the document's base URI into the folder it was unpacked to for this load.
                string unzipDir = FileUtility.GetUnzipFileDir(context.FromRelativePath(context.BaseURI));//获取load的时候的临时解压文件夹
                base.LoadFromXml(xmlElement, context);
                // Joins the unzip folder, the media subfolder and the saved name with backslashes;
                // C:\tmp\doc with clip.mp4 gives C:\tmp\doc\media\clip.mp4, which the setter then
                // loads paused.
                VideoFile = unzipDir + @"\media\" + context.ReadString("FileName", xmlElement);
            }
            #endregion 节点序列化

            #region only for magicboard

            /// <summary>
            /// Loads a new file and starts it. If a file was playing, the flag is cleared first, so
            /// the branch below plays the new file. The pause branch runs only when _isplaying was
            /// true while no file was set.
            /// </summary>
            public void LoadAndPlay(string file)
            {
                if (!string.IsNullOrWhiteSpace(videoFile)
                    && _isplaying == true)
                {
                    _isplaying = false;
                }
                VideoFile = file;
                if (_isplaying == false)
                {
                    _mediaplayer.Play();
                    _playorpause.Visibility = Visibility.Collapsed;
                    _isplaying = true;
                }
                else
                {
                    _playorpause.Visibility = Visibility.Visible;
                    _playorpause.Content = ";";
                    _mediaplayer.Pause();
                    _isplaying = false;
                }
            }

            /// <summary>
            /// Valid means a non-blank path that exists on disk; both toggle buttons do nothing
            /// otherwise.
            /// </summary>
            public bool IsValidVideoFile()
            {
                if (string.IsNullOrWhiteSpace(videoFile))
                {
                    return false;
                }

                if (!System.IO.File.Exists(videoFile))
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Stops and rewinds like the stop button but does not play and pause again. It also
            /// clears the path, so the toggles refuse to play until a new VideoFile is set.
            /// </summary>
            public void ClosePlayer()
            {
                _mediaplayer.Stop();
                _mediaplayer.BeginInit();
                _mediaplayer.MediaPosition = 0;
                _mediaplayer.EndInit();
                _playorpause.Content = "4";
                _playorpause.Visibility = Visibility.Visible;
                _isplaying = false;

                videoFile = string.Empty;
            }

            public void StopPlay()
            {
                // Reuses the stop handler, which reads neither sender nor event arguments, so null
                // is passed for them.
                this._stop_Click(this, null);
            }
            #endregion
            #region deleteself

            void btnDeleteSelf_Click(object sender, RoutedEventArgs e)
            {
                // Removes this node from the Nodes collection of its Parent.
                this.Parent.Nodes.Remove(this);
            }

            public void HideDeleteButton()
            {
                // ShowDeleteButton reverses this by making the button visible again.
                this.btnDeleteSelf.Visibility = Visibility.Collapsed;
            }

            public void ShowDeleteButton()
            {
                this.btnDeleteSelf.Visibility = Visibility.Visible;
            }
            #endregion

            #region Private Const Value

            /// <summary>
            /// Names the template must give its parts; PART_CtrlPanel looks up an element named
            /// PART_ControlPanel.
            /// </summary>
            private const string PART_mediaPlayerBorder = "PART_mediaPlayerBorder";
            private const string PART_Grid = "PART_Grid";
            private const string PART_Media = "PART_Media";
            private const string PART_PlayBorder = "PART_PlayBorder";
            private const string PART_PlayOrPause = "PART_PlayOrPause";
            private const string PART_DeleteSelf = "PART_DeleteSelf";
            private const string PART_CtrlPanel = "PART_ControlPanel";
            private const string PART_Stop = "PART_Stop";
            private const string PART_Play = "PART_Play";
            private const string PART_ProgressSlide = "PART_ProgressSlide";
            #endregion

            #region Private Variable
            /// <summary>
            /// Template parts found in the constructor; the media element and the four buttons
            /// carry this class's behaviour.
            /// </summary>
            private Border _tooltipborder;
            private Grid _maingrid;
            private MediaUriElement _mediaplayer;
            private Border _playborder;
            private Button btnDeleteSelf;
            private Button _playorpause;
            private Border _ctrolpanel;
            private Button _stop;
            private Button _play;
            private Slider _slider;
            #endregion
    }
}
