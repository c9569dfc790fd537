/*
 * Draws and applies a drag selection through the adorned element's preview mouse events. A press
 * outside items and scroll bars records the start point; each move with the left button down
 * captures the mouse, updates the end point, reselects and redraws; the release clears the start
 * point and the capture. The nullable start point is the drag state that these handlers and
 * OnRender share. The adorner ignores hit tests, so presses pass through to the list below it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Zalverex.QCamera.Main
{
    /// <summary>
    /// Rubber-band selection over a list (RubberBandBehavior): dragging from an empty spot draws a
    /// rectangle, and the items it touches become the selection. A press on an item is left to
    /// the list, so clicking and dragging items work as before.
    /// </summary>
    public class RubberBandAdorner : Adorner
    {
        private readonly ListBox listBox;
        private Point? start;
        private Point end;

        public RubberBandAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            listBox = adornedElement as ListBox;
            IsHitTestVisible = false;
            adornedElement.PreviewMouseLeftButtonDown += AdornedElement_PreviewMouseLeftButtonDown;
            adornedElement.PreviewMouseMove += AdornedElement_PreviewMouseMove;
            adornedElement.PreviewMouseLeftButtonUp += AdornedElement_PreviewMouseLeftButtonUp;
        }

        private void AdornedElement_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject source = e.OriginalSource as DependencyObject;
            // Climbs from the pressed element; reaching null at the top means neither an item nor
            // a scroll bar was hit, and only then does a band start.
            while (source != null && !(source is ListBoxItem) && !(source is System.Windows.Controls.Primitives.ScrollBar))
            {
                // VisualTreeHelper.GetParent throws for elements that are not Visuals, such as
                // text content, so those climb the logical tree instead.
                source = source is Visual ? VisualTreeHelper.GetParent(source) : LogicalTreeHelper.GetParent(source);
            }
            if (source == null)
            {
                start = e.GetPosition(AdornedElement);
                end = start.Value;
            }
        }

        private void AdornedElement_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (start == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            if (!AdornedElement.IsMouseCaptured)
            {
                AdornedElement.CaptureMouse();
            }
            end = e.GetPosition(AdornedElement);
            // Rect(start, end) orders the corners, so dragging up and left works: from (100,80) to
            // (40,20) gives X 40, Y 20, width 60, height 60.
            SelectItems(new Rect(start.Value, end));
            InvalidateVisual();
        }

        private void AdornedElement_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (start == null)
            {
                return;
            }
            start = null;
            if (AdornedElement.IsMouseCaptured)
            {
                AdornedElement.ReleaseMouseCapture();
            }
            InvalidateVisual();
        }

        private void SelectItems(Rect band)
        {
            if (listBox == null || listBox.SelectionMode == SelectionMode.Single)
            {
                return;
            }
            foreach (object item in listBox.Items)
            {
                // Virtualised items that have no realised container are skipped and keep their
                // selection.
                ListBoxItem container = listBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                if (container == null || !container.IsVisible)
                {
                    continue;
                }
                Rect bounds = container.TransformToAncestor(listBox).TransformBounds(new Rect(container.RenderSize));
                // The flag is set rather than added, so items the band no longer touches are
                // deselected again.
                container.IsSelected = band.IntersectsWith(bounds);
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (start != null)
            {
                drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(0x40, 0x33, 0x99, 0xFF)),
                    new Pen(Brushes.DodgerBlue, 1), new Rect(start.Value, end));
            }
        }
    }
}
