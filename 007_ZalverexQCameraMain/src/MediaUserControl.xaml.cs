/*
 * A tile that plays an audio or video file, chosen through an open-file dialog, in its videoNode
 * element. Pressing on its image or border starts a move drag that carries this control. When
 * another tile is dropped on it, the two swap grid slots and sizes through
 * MulWindowHelper.DragDrop.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zalverex.JalteVio.Controls;
using Microsoft.Win32;

namespace Zalverex.QCamera.Main
{
    /// <summary>
    /// MediaUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class MediaUserControl : UserControl
    {
        public MediaUserControl()
        {
            InitializeComponent();
            this.AllowDrop = true;
            this.Drop += new DragEventHandler(MediaUserControl_Drop);
            this.SizeChanged += new SizeChangedEventHandler(MediaUserControl_SizeChanged);
            this.Loaded += new RoutedEventHandler(MediaUserControl_Loaded);

        }

        private void MediaUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            imgGrid.Width = this.ActualWidth;
        }

        private void MediaUserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A 400 by 300 control gives a 400 by 268 area, leaving a 32-pixel strip below.
            // Heights under 32 are clamped to 0 because Rect rejects negative sizes.
            videoNode.Bounds = new System.Windows.Rect(0, 0, e.NewSize.Width, System.Math.Max(0, e.NewSize.Height - 32));
        }

        private void MediaUserControl_Drop(object sender, DragEventArgs e)
        {
            DataObject data = e.Data as DataObject;
            UserControl ucDragged = null;
            // Only these three types are checked, in this order. Any other payload, including a
            // dragged MediaUserControl, leaves ucDragged null and nothing happens.
            if (data.GetDataPresent(typeof(WebCamUserControl)))
            {
                ucDragged = data.GetData(typeof(WebCamUserControl)) as WebCamUserControl;
            }
            else if (data.GetDataPresent(typeof(DocumentUserControl)))
            {
                ucDragged = data.GetData(typeof(DocumentUserControl)) as DocumentUserControl;
            }
            else if (data.GetDataPresent(typeof(DiagramPanel)))
            {
                ucDragged = data.GetData(typeof(DiagramPanel)) as DiagramPanel;
            }

            if (ucDragged != null)
            {
                // This control is passed as the source, so after the swap the dragged tile gets
                // focus.
                MulWindowHelper.DragDrop(this, ucDragged);
            }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DoDragDrop blocks until the drop ends; the target's Drop handler does the swap.
            DragDrop.DoDragDrop(this, this, DragDropEffects.Move);
        }

        private void Image_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Audio File(*.wav,*.mid,*.midi,*.wma,*.mp3)|*.wav;*.mid;*.midi;*.wma;*.mp3|Video File(*.mp4,*.rmvb,*.rm,*.avi,*.wmv)|*.mp4;*.rmvb;*.rm;*.avi;*.wmv";
            // ShowDialog returns false on cancel, so playback starts only after a file is chosen.
            if (ofd.ShowDialog().Value == true)
            {
                string fileUrl = ofd.FileName;
                videoNode.Visibility = Visibility.Visible;
                videoNode.LoadAndPlay(fileUrl);
            }
        }

        private void imgRemove_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The player is closed before the tile is taken out of the main window.
            videoNode.ClosePlayer();
            (Application.Current.MainWindow as MainWindow).RemoveUserControl(this, false);
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragDrop.DoDragDrop(this, this, DragDropEffects.Move);
        }
    }
}
