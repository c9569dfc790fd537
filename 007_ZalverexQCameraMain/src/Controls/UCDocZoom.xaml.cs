/*
 * Zooms the document-camera node on the main window's diagram in steps of one eighth, and can
 * return it to its recorded default bounds. It reaches into MainWindow for the node, the diagram,
 * and the title-split and rotate controls. The first zoom after start-up, or after NormalSize is
 * set, captures the node's current bounds as the default and derives the step and the width limits
 * from them. Each zoom resizes the node about its centre. It then either snaps back through
 * btnLockCamera_Click when the width is near the default, or unlocks the node for free editing and
 * disables title split. Locking and unlocking also show or hide the restore button and resize the
 * zoom popup.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using MindFusion.Diagramming.Wpf;
using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.Controls;
using Control = System.Windows.Controls.Control;
using Diagram = MindFusion.Diagramming.Wpf.Diagram;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// UCDocZoom.xaml 的交互逻辑
    /// </summary>
    public partial class UCDocZoom : UserControl
    {
        #region member variable

        /// <summary>
        /// Bounds captured on the first zoom; default(Rect) marks "not yet captured", and the zoom
        /// handlers then refill this and the fields below from the node.
        /// </summary>
        Rect DocCameraDefaultRect;
        /// <summary>
        /// One eighth of the captured width and height.
        /// </summary>
        double dltX, dltY;
        /// <summary>
        /// Width limits derived from the captured width. For an 800-wide node, growing stops at
        /// 15200, shrinking stops at about 42.1, and 800 counts as normal.
        /// </summary>
        double DocCameraWidthMax, DocCameraWidthMin, DocCameraWidthNormal;
        public bool NormalSize
        { 
            get { return normalSize; }
            set
            { 
                normalSize = value;
                // Assigning either value clears the captured default, so the next zoom takes the
                // node's bounds at that moment as its new normal size.
                DocCameraDefaultRect= default(Rect);
            }
        }

        private bool normalSize = true;

        #endregion

        #region Initialize

        public UCDocZoom()
        {
            InitializeComponent();
            InitText();
        }

        private void InitText()
        {
            btnZoomIn.ToolTip = ResService.GetString("ZOOM_IN");
            btnLockCamera.ToolTip = ResService.GetString("RESTORE");
            btnZoomOut.ToolTip = ResService.GetString("ZOOM_OUT");
        }

        public void ReLoadText()
        {
            InitText();
        }
        #endregion

        #region setting

        #region Control Event
        private void btnZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Lazy capture: every derived value comes from whatever bounds the node has on this
            // first call.
            if (DocCameraDefaultRect == default(Rect))
            {
                DocCameraDefaultRect = ((DiagramNode)(((MainWindow)Application.Current.MainWindow).doCameraNode)).GetBounds();
                dltX = DocCameraDefaultRect.Width / 8;
                dltY = DocCameraDefaultRect.Height / 8;
                DocCameraWidthMax = DocCameraDefaultRect.Width * 19;
                DocCameraWidthMin = DocCameraDefaultRect.Width / 19;
                DocCameraWidthNormal = DocCameraDefaultRect.Width;

            }
            Rect rect = ((DiagramNode)(((MainWindow)Application.Current.MainWindow).doCameraNode)).GetBounds();
            // At or above the maximum the node is not resized, but the normal-size test and the
            // unlocking below still run.
            if (rect.Width < DocCameraWidthMax)
            {
                Point newLocation = rect.Location;
                // The node grows by one eighth and its origin shifts back by half the growth, so
                // the centre stays fixed; 800×600 at (0,0) becomes 900×675 at (-50,-37.5).
                double newWidth = rect.Width * 1.125;
                double newHeight = rect.Height * 1.125;
                newLocation.Offset((rect.Width - newWidth) / 2, (rect.Height - newHeight) / 2);

                ((DiagramNode)(((MainWindow)Application.Current.MainWindow).doCameraNode)).SetBounds(new Rect(newLocation, new Size(newWidth, newHeight)), false, false);
            }

            // This test uses the width from before this step. With an 800 default, dltX is 100, so
            // a 700-wide node is grown to 787.5. Then 700+100 falls inside the 798–802 window, and
            // the lock path replaces the grown bounds with the captured 800 default.
            if (rect.Width + dltX < DocCameraWidthNormal + 2 && rect.Width + dltX > DocCameraWidthNormal - 2)
            {
                normalSize = true;
                btnLockCamera_Click(null, null);
            }
            else
            {
                // Any other size unlocks the node with three-by-three handles, clears and disables
                // title split, and shows the restore button.
                normalSize = false;
                EnablebtnLockCamera(true);
                ((MainWindow)Application.Current.MainWindow).CancelTitleSplitCheckState();
                ((MainWindow)Application.Current.MainWindow).EnableTitleSplit(false);
                if (((DiagramItem)(((MainWindow)Application.Current.MainWindow).doCameraNode)).Locked == true)
                {
                    ((DiagramItem)(((MainWindow)Application.Current.MainWindow).doCameraNode)).Locked = false;
                    ((DiagramNode)(((MainWindow)Application.Current.MainWindow).doCameraNode)).HandlesStyle = HandlesStyle.ThreeByThree;
                }
            }

            // Zooming leaves the diagram in selector mode, switching only when another pen is
            // active.
            if (((MainWindow)Application.Current.MainWindow).diagram.PenType != (PenType)ViewType.Selector)
            {
                ((MainWindow)Application.Current.MainWindow).SetSelectorChecked();
            }
        }
        

        public void DoLockCamera()
        {
            // Runs the restore path with a fresh event args; the handler reads neither sender nor
            // args, which is also why the zoom methods can pass null.
            btnLockCamera_Click(this, new RoutedEventArgs());
        }
        /// <summary>
        /// Restores the node: locks it, clears the rotation on both the node and the rotate button,
        /// applies the captured default bounds, hides the handles and the restore button, and
        /// re-enables title split.
        /// </summary>
        private void btnLockCamera_Click(object sender, RoutedEventArgs e)
        {
            ((DiagramItem)(((MainWindow)Application.Current.MainWindow).doCameraNode)).Locked = true;
            ((DiagramNode)(((MainWindow)Application.Current.MainWindow).doCameraNode)).RotationAngle = 0;
            ((MainWindow)Application.Current.MainWindow).btnRotate.Content = 0;
            ((DiagramNode)(((MainWindow)Application.Current.MainWindow).doCameraNode)).SetBounds(DocCameraDefaultRect, false, false);
            ((DiagramNode)(((MainWindow)Application.Current.MainWindow).doCameraNode)).HandlesStyle = HandlesStyle.None;
            EnablebtnLockCamera(false);
            ((MainWindow)Application.Current.MainWindow).EnableTitleSplit(true);
        }

        private void btnZoomOut_Click(object sender, RoutedEventArgs e)
        {
            if (DocCameraDefaultRect == default(Rect))
            {
                DocCameraDefaultRect = ((DiagramNode)(((MainWindow)Application.Current.MainWindow).doCameraNode)).GetBounds();
                dltX = DocCameraDefaultRect.Width / 8;
                dltY = DocCameraDefaultRect.Height / 8;
                DocCameraWidthMax = DocCameraDefaultRect.Width * 19;
                DocCameraWidthMin = DocCameraDefaultRect.Width / 19;
                DocCameraWidthNormal = DocCameraDefaultRect.Width;
            }
            
            Rect rect = ((DiagramNode)(((MainWindow)Application.Current.MainWindow).doCameraNode)).GetBounds();
            if (rect.Width > DocCameraWidthMin)
            {
                Point newLocation = rect.Location;
                // The node shrinks by one eighth about its centre; 800×600 at (0,0) becomes
                // 700×525 at (50,37.5).
                double newWidth = rect.Width * 0.875;
                double newHeight = rect.Height * 0.875;
                newLocation.Offset((rect.Width - newWidth) / 2, (rect.Height - newHeight) / 2);

                ((DiagramNode)(((MainWindow)Application.Current.MainWindow).doCameraNode)).SetBounds(new Rect(newLocation, new Size(newWidth, newHeight)), false, false);
            }

            // This mirrors the zoom-in test. A 900-wide node with an 800 default is shrunk to
            // 787.5, 900-100 lands inside the window, and the lock path restores the width to 800.
            if (rect.Width - dltX < DocCameraWidthNormal + 2 && rect.Width - dltX > DocCameraWidthNormal - 2)
            {
                normalSize = true;
                btnLockCamera_Click(null, null);
            }
            else
            {
                normalSize = false;
                EnablebtnLockCamera(true);
                ((MainWindow)Application.Current.MainWindow).CancelTitleSplitCheckState();
                ((MainWindow)Application.Current.MainWindow).EnableTitleSplit(false);
                if (((DiagramItem)(((MainWindow)Application.Current.MainWindow).doCameraNode)).Locked == true)
                {
                    ((DiagramItem)(((MainWindow)Application.Current.MainWindow).doCameraNode)).Locked = false;
                    ((DiagramNode)(((MainWindow)Application.Current.MainWindow).doCameraNode)).HandlesStyle = HandlesStyle.ThreeByThree;
                }
            }
        
            if (((MainWindow)Application.Current.MainWindow).diagram.PenType != (PenType)ViewType.Selector)
            {
                ((MainWindow)Application.Current.MainWindow).SetSelectorChecked();
            }
        }

        public void EnablebtnLockCamera(bool flag)
        {
            // The button is enabled and shown together, and the main window's zoom popup is
            // resized to match whether the button is visible.
            btnLockCamera.IsEnabled = flag;
            if (flag)
                btnLockCamera.Visibility = Visibility.Visible;
            else
                btnLockCamera.Visibility = Visibility.Collapsed;

            ((MainWindow)Application.Current.MainWindow).ChangeZoomPopupSize(flag);
        }

        #endregion

        public void CallZoomAction(bool zoomIn)
        {
            // Shows the restore button before zooming; the zoom handler may hide it again if the
            // step lands at normal size.
            EnablebtnLockCamera(true);
            if (zoomIn)
            {
                btnZoomIn_Click(null, null);
            }
            else
            {
                btnZoomOut_Click(null, null);
            }
        }
        #endregion
    }
}
