using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Zalverex.JalteVio.UI
{
    /// <summary>
    /// Canvas of the MaskWindow. Dragging outside a selection draws a new IndicatorObject,
    /// dragging inside it moves it, and the screen outside the selection stays masked. The
    /// toolbar's buttons come back here and end the capture through the ScreenCapture.
    /// </summary>
    public class MaskCanvas : Canvas
    {
        /// <summary>
        /// Screen pixels per canvas unit.
        /// </summary>
        public double ScaleX = 1;
        public double ScaleY = 1;

        internal MaskWindow MaskWindowOwner;

        private readonly Path mask = new Path { Fill = Config.MaskWindowBackground, IsHitTestVisible = false };
        private IndicatorObject indicator;
        private Rect selectionRegion = Rect.Empty;
        private Point? selectionStart;
        private Point? moveLast;

        public MaskCanvas()
        {
            // Transparent rather than null, so the mouse is caught over the whole screen.
            Background = Brushes.Transparent;
            Children.Add(mask);
        }

        /// <summary>
        /// Masks everything except the region; an empty region masks the whole screen.
        /// </summary>
        public void UpdateSelectionRegion(Rect region)
        {
            selectionRegion = region;
            Geometry screen = new RectangleGeometry(new Rect(0, 0, SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight));
            mask.Data = region.IsEmpty ? screen : new CombinedGeometry(GeometryCombineMode.Exclude, screen, new RectangleGeometry(region));
        }

        internal void ShowIndicator(Rect region)
        {
            if (indicator == null)
            {
                indicator = new IndicatorObject(this);
                Children.Add(indicator);
            }
            indicator.Resize(region);
            indicator.AddAdorner();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Point p = e.GetPosition(this);
            if (indicator == null)
            {
                selectionStart = p;
                indicator = new IndicatorObject(this);
                Children.Add(indicator);
                indicator.Resize(new Rect(p, p));
            }
            else if (indicator.IsAncestorOf(e.OriginalSource as DependencyObject))
            {
                moveLast = p;
                indicator.RemoveAdorner();
            }
            else
            {
                return;
            }
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point p = e.GetPosition(this);
            if (selectionStart.HasValue)
            {
                indicator.Resize(new Rect(selectionStart.Value, p));
            }
            else if (moveLast.HasValue)
            {
                indicator.Move(new Point(p.X - moveLast.Value.X, p.Y - moveLast.Value.Y));
                moveLast = p;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (selectionStart.HasValue || moveLast.HasValue)
            {
                selectionStart = null;
                moveLast = null;
                ReleaseMouseCapture();
                indicator.AddAdorner();
            }
        }

        /// <summary>
        /// Right click drops the selection, or ends the capture when there is none.
        /// </summary>
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            if (indicator != null)
                CancelIndicator();
            else
                ExitCapture();
        }

        public void ExitCapture()
        {
            MaskWindowOwner.ScreenCaptureOwner.OnScreenCaptureCancelled(this);
        }

        /// <summary>
        /// Drops the selection and its toolbar; the user can drag out a new one.
        /// </summary>
        public void CancelIndicator()
        {
            if (indicator != null)
            {
                indicator.RemoveAdorner();
                Children.Remove(indicator);
                indicator = null;
            }
            selectionStart = null;
            moveLast = null;
            ReleaseMouseCapture();
            UpdateSelectionRegion(Rect.Empty);
        }

        public void CopyCapture()
        {
            MaskWindowOwner.ScreenCaptureOwner.OnScreenCaptureCopied(this, MaskWindowOwner.GetCapture(selectionRegion));
        }

        public void PublishCapture()
        {
            MaskWindowOwner.ScreenCaptureOwner.OnScreenCaptruePublished(this, MaskWindowOwner.GetCapture(selectionRegion));
        }

        /// <summary>
        /// The Completed handlers read a non-null sender as the ClickedEventArgs of the button, so
        /// the plain save and the save to a path pass null.
        /// </summary>
        public void SaveCapture()
        {
            MaskWindowOwner.ScreenCaptureOwner.OnScreenCaptureCompleted(null, MaskWindowOwner.GetCapture(selectionRegion));
        }

        public void SaveCapture(string path)
        {
            // Save As after the time-out ended the capture (dialog left open) finds no selection and does nothing.
            if (selectionRegion.IsEmpty)
                return;
            MaskWindowOwner.ScreenCaptureOwner.OnScreenCaptureCompleted(null, MaskWindowOwner.GetCapture(selectionRegion), path);
        }

        public void SaveCapture(ClickedEventArgs e)
        {
            MaskWindowOwner.ScreenCaptureOwner.OnScreenCaptureCompleted(e, MaskWindowOwner.GetCapture(selectionRegion));
        }
    }
}
