/*
 * Diagram node that plays one audio file through a media player part, with play and pause buttons
 * and a button that removes the node from its diagram. The constructor finds its template parts by
 * name and wires the button clicks and the player's ended and failed events. AudioFile passes a
 * URI to the player, so the player part must be found before the property is set. Saving copies
 * the audio into the shared media folder through FileUtility and writes only the file name;
 * loading works out that folder from the document's base URI and rebuilds the full path.
 */
using MindFusion.Diagramming.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using WPFMediaKit.DirectShow.MediaPlayers;
using Zalverex.JalteVio.Common;
using System.Windows.Threading;


namespace Zalverex.JalteVio.Controls
{
    [TemplatePart(Name = PART_PLAY, Type = typeof(Button))]
    [TemplatePart(Name = PART_Pause, Type = typeof(Button))]
    [TemplatePart(Name = PART_Media, Type = typeof(WPFMediaKit.DirectShow.Controls.MediaUriElement))]
    [TemplatePart(Name = PART_DeleteSelf, Type = typeof(Button))]
    public class QAudioNode : TemplatedNode, InplaceEditable
    {
        private const string PART_PLAY = "PART_Play";
        private const string PART_Pause = "PART_Pause";
        private const string PART_Media = "PART_Media";
        private const string PART_DeleteSelf = "PART_DeleteSelf";

        private WPFMediaKit.DirectShow.Controls.MediaUriElement _mediaplayer;
        private Button btnPlay;
        private Button btnPasue;
        private Button btnDeleteSelf;

        /// <summary>
        /// Set by Play, Pause and StopPlay; the ended handler leaves it unchanged.
        /// </summary>
        private bool isPlaying = false;
        private string audioFile; 

        /// <summary>
        /// 节点在编辑时使用的矩形
        /// </summary>
        /// <param name="mousePosition"></param>
        /// <returns></returns>
        public Rect GetEditRect(Point mousePosition)
        {
            Rect editRect = new Rect(mousePosition, new Size(0, 0));
            return editRect;
        }

        static QAudioNode()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QAudioNode), new FrameworkPropertyMetadata(typeof(QAudioNode)));
        }
        /// <summary>
        /// Chaining to the parameterless constructor finds the parts before AudioFile is set;
        /// without the player part the setter throws.
        /// </summary>
        public QAudioNode(string file) : this()
        {
            AudioFile = file;
        }

        public QAudioNode()
        {
            // The parts are looked up here and used right away; if any lookup returns null, the
            // event subscriptions below throw NullReferenceException.
            _mediaplayer = this.FindFirstVisualChild<WPFMediaKit.DirectShow.Controls.MediaUriElement>(PART_Media);

            btnPlay = this.FindFirstVisualChild<Button>(PART_PLAY);
            btnPasue = this.FindFirstVisualChild<Button>(PART_Pause);
            btnDeleteSelf = this.FindFirstVisualChild<Button>(PART_DeleteSelf);

            btnPlay.Click += (sender, e) => { Play(); };
            btnPasue.Click += (sender, e) => { Pause(); };
            _mediaplayer.MediaEnded += _mediaplayer_MediaEnded;
            _mediaplayer.MediaFailed += _mediaplayer_MediaFailed;

            btnDeleteSelf.Click += btnDeleteSelf_Click;
            HandlesStyle = HandlesStyle.Resize;

            // New nodes start as a 48×48 box placed at (350, 150).
            SetBounds(new Rect(350, 150, 48, 48));
        }

        private void _mediaplayer_MediaFailed(object sender, MediaFailedEventArgs e)
        {
            QMessageBox.Show(e.Message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        private void _mediaplayer_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Rewinds to the start and brings back the play button, so the next click replays from
            // the beginning.
            _mediaplayer.MediaPosition = 0;
            _mediaplayer.BeginInit();
            _mediaplayer.EndInit();
            btnPasue.Visibility = Visibility.Collapsed;
            btnPlay.Visibility = Visibility.Visible;
        }

        public string AudioFile
        {
            get { return audioFile; }
            set
            {
                // The new value is stored before the player check, so the field holds it even when
                // the setter then throws.
                audioFile = value;

                if (_mediaplayer != null)
                {
                    // RelativeOrAbsolute accepts both plain file paths and relative paths; a null
                    // value makes the Uri constructor throw.
                    _mediaplayer.Source = new Uri(AudioFile, UriKind.RelativeOrAbsolute);
                }
                else
                {
                    throw new NullReferenceException("_mediaplayer");
                }
            }
        }
        /// <summary>
        /// Play and Pause swap which button is visible, so only one of the two is shown at a time.
        /// </summary>
        private void Play()
        {
            _mediaplayer.Play();
            isPlaying = true;
            btnPasue.Visibility = Visibility.Visible;
            btnPlay.Visibility = Visibility.Collapsed;
        }

        private void Pause()
        {
            _mediaplayer.Pause();
            isPlaying = false;
            btnPlay.Visibility = Visibility.Visible;
            btnPasue.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Public stop used from outside the node; unlike Pause, it also rewinds to position 0.
        /// </summary>
        public void StopPlay()
        {
            _mediaplayer.Stop();
            _mediaplayer.BeginInit();
            _mediaplayer.MediaPosition = 0;
            _mediaplayer.EndInit();
            isPlaying = false;
            btnPlay.Visibility = Visibility.Visible;
            btnPasue.Visibility = Visibility.Collapsed;
        }

        private void btnDeleteSelf_Click(object sender, RoutedEventArgs e)
        {
            Parent.Nodes.Remove(this);
        }

        /// <summary>
        /// 隐藏删除按钮,选中时候调用
        /// </summary>
        public void HideDeleteButton()
        {
            btnDeleteSelf.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 显示删除按钮，
        /// </summary>
        public void ShowDeleteButton()
        {
            btnDeleteSelf.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The copy happens before the base data is written, and the name returned by the copy is
        /// stored under "FileName" for LoadFromXml to read.
        /// </summary>
        protected override void SaveToXml(XmlElement xmlElement, XmlPersistContext context)
        {
            string objectName = FileUtility.CopyObjectToMedia(AudioFile);
            base.SaveToXml(xmlElement, context);
            context.WriteString(objectName, "FileName", xmlElement);
        }

        protected override void LoadFromXml(XmlElement xmlElement, XmlPersistContext context)
        {
            // Computed before the base load, and it also resets FileUtility's shared folder; a
            // base path with no "\slides" segment makes this throw.
            var fileBaseURL = FileUtility.GetUnzipFileDir(context.FromRelativePath(context.BaseURI));
            base.LoadFromXml(xmlElement, context);

            // GetFileName removes any directory part from the stored value, so the file is always
            // looked for under the media folder.
            string objectName = System.IO.Path.GetFileName(context.ReadString("FileName", xmlElement));

            AudioFile = fileBaseURL + @"\media\" + objectName;
        }
    }
}
