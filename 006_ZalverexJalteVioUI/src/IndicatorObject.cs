/*
 * A selection rectangle on a MaskCanvas that can be resized and moved, with a capture toolbar
 * shown beside it in an adorner. Resize and Move place it through Canvas attached properties, then
 * report the final region to the owning canvas through UpdateSelectionRegion. The virtual-screen
 * bounds read in the constructor are used by Move, which clamps against them, and by AddAdorner,
 * which uses them to pick where the toolbar fits. Toolbar clicks are forwarded to the owner's
 * capture commands.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Zalverex.JalteVio.Common;

namespace Zalverex.JalteVio.UI
{
    public class IndicatorObject : ContentControl
    {
        /// <summary>
        /// Every region update and toolbar command goes to this owner, so the constructor argument
        /// must not be null.
        /// </summary>
        MaskCanvas canvasOwner = null;
        System.Drawing.Rectangle rect = new System.Drawing.Rectangle();
        readonly UIElementAdorner adorner;
        UCCaptureToolBar toolbar;
        public IndicatorObject(MaskCanvas canvasOwner)
        {
            this.canvasOwner = canvasOwner;
            // Read only once. Move divides these bounds by the owner's ScaleX and ScaleY to get
            // canvas units, so screen changes after construction are not seen.
            rect = System.Windows.Forms.SystemInformation.VirtualScreen;
            toolbar = new UCCaptureToolBar();
            toolbar.ButtonClicked += new EventHandler<ClickedEventArgs>(toolbar_ButtonClicked);
            // One adorner instance is created and reused, so AddAdorner and RemoveAdorner add and
            // remove the same object.
            adorner = new UIElementAdorner(this, toolbar);
        }

        // 静态构造函数
        static IndicatorObject()
        {
            Type OwnerType = typeof(IndicatorObject);

            FocusVisualStyleProperty.OverrideMetadata(OwnerType, new FrameworkPropertyMetadata((PropertyChangedCallback)null));
            // Makes the control look up a style keyed by its own type instead of using
            // ContentControl's.
            DefaultStyleKeyProperty.OverrideMetadata(OwnerType, new FrameworkPropertyMetadata(OwnerType));
            // Keeps the selection at least 5 by 5 units during layout.
            MinWidthProperty.OverrideMetadata(OwnerType, new FrameworkPropertyMetadata((double)5));
            MinHeightProperty.OverrideMetadata(OwnerType, new FrameworkPropertyMetadata((double)5));
        }
        public void Resize(Rect region)
        {
            Canvas.SetLeft(this, region.X);
            Canvas.SetTop(this, region.Y);

            Width = region.Width;
            Height = region.Height;

            // The owner gets the region exactly as requested, after the element's own position and
            // size have been set.
            canvasOwner.UpdateSelectionRegion(region);
        }

        public void Move(Point offset)
        {
            double x = Canvas.GetLeft(this) + offset.X;
            double y = Canvas.GetTop(this) + offset.Y;
            // Edges are clamped to 0 and to the virtual screen size in canvas units; for example x 1900 with width 200
            // on a 1920-wide screen becomes 1720.
            if (x < 0 || x == 0)
            {
                x = 0;
            }
            if (x + Width > rect.Width / canvasOwner.ScaleX)
            {
                x = rect.Width / canvasOwner.ScaleX - Width;
            }
            if (y < 0 || y == 0)
            {
                y = 0;
            }
            if (y + Height > rect.Height / canvasOwner.ScaleY)
            {
                y = rect.Height / canvasOwner.ScaleY - Height;
            }
            Canvas.SetLeft(this, x);
            Canvas.SetTop(this, y);
            // Reports the clamped position, not the raw sum of position and offset.
            canvasOwner.UpdateSelectionRegion(new Rect(x, y, Width, Height));

        }

        public void AddAdorner()
        {
            // Null when there is no adorner layer above this element in the visual tree; then the
            // toolbar is not shown.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null)
            {
                layer.Add(adorner);
                double toolbarwidth;
                // Before the toolbar has been laid out, its ActualWidth and ActualHeight are 0, so
                // fixed sizes of 175 by 30 are used instead.
                if (toolbar.ActualWidth < 1)
                {
                    toolbarwidth = 175;
                }
                else
                {
                    toolbarwidth = toolbar.ActualWidth;
                }
                double toolbarheight;
                if (toolbar.ActualHeight < 1)
                {
                    toolbarheight = 30;
                }
                else
                {
                    toolbarheight = toolbar.ActualHeight;
                }
                // top and left are the selection's canvas position multiplied by the owner's
                // scale. bottom is the height of CaptrueHelper.ToRect(rect) minus the selection's
                // scaled lower edge.
                double top = Canvas.GetTop(this) * canvasOwner.ScaleY;
                double bottom = CaptrueHelper.ToRect(rect).Height - ((Canvas.GetTop(this) + Height) * canvasOwner.ScaleY);
                double left = Canvas.GetLeft(this) * canvasOwner.ScaleX;
                double leftOffset;
                // Right-aligns the toolbar with the selection when there is room. Width 300 with a
                // 175-wide toolbar gives offset 125. Width 100 at scaled left 20 sums to 120,
                // which is not above 175, so the offset is 0.
                if (Width + left > toolbarwidth)
                {
                    leftOffset = Width - toolbarwidth;
                }
                else
                {
                    leftOffset = 0;
                }
                // Placement order: below the selection at Height + 3 when the space below fits the
                // toolbar. Otherwise above it at -height - 3 when the space above fits. Otherwise
                // 3 units inside the selection's top edge.
                if (bottom < toolbarheight)
                {
                    if (top > toolbarheight)
                    {
                        adorner.SetOffsets(leftOffset, -toolbarheight - 3);
                    }
                    else
                    {
                        adorner.SetOffsets(leftOffset, 3);
                    }
                }
                else
                {
                    adorner.SetOffsets(leftOffset, Height + 3);
                }
            }
        }

        public void RemoveAdorner()
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null)
            {
                // Removes the same instance that AddAdorner added; does nothing when no layer is
                // found.
                layer.Remove(adorner);
            }
        }

        /// <summary>
        /// Maps each toolbar button to one owner call; values not listed are ignored.
        /// </summary>
        protected void toolbar_ButtonClicked(object sender, ClickedEventArgs e)
        {
            switch (e.WhichButton)
            {
                case WhichButtonClicked.Exit:
                    canvasOwner.ExitCapture();
                    break;
                case WhichButtonClicked.Cancel:
                    canvasOwner.CancelIndicator();
                    break;
                case WhichButtonClicked.Copy:
                    canvasOwner.CopyCapture();
                    break;
                case WhichButtonClicked.Publish:
                    canvasOwner.PublishCapture();
                    break;
                case WhichButtonClicked.Ok:
                    canvasOwner.SaveCapture();
                    break;
                case WhichButtonClicked.SaveAs:
                    // SaveAs and Clone use SaveCapture overloads, passing the toolbar's static
                    // defaultPath or the click arguments themselves.
                    canvasOwner.SaveCapture(UCCaptureToolBar.defaultPath);
                    break;
                case WhichButtonClicked.Clone:
                    canvasOwner.SaveCapture(e);
                    break;
                default:
                    break;
            }
        }
    }
}
