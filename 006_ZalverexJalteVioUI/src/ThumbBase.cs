/*
 * A draggable thumb whose constructor wires its three drag events to virtual handlers that do
 * nothing here, so derived thumbs override only the stages they need. Each time it moves to a new
 * visual parent, it looks up its nearest IndicatorObject ancestor and stores it as Target.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Zalverex.JalteVio.UI
{
    public class ThumbBase : Thumb
    {
        public IndicatorObject Target { get; private set; }

        public ThumbBase()
        {
            // Removes the keyboard focus rectangle drawn around the thumb.
            this.FocusVisualStyle = null;
            DragStarted += new DragStartedEventHandler(ThumbBase_DragStarted);
            DragDelta += new DragDeltaEventHandler(ThumbBase_DragDelta);
            DragCompleted += new DragCompletedEventHandler(ThumbBase_DragCompleted);
        }

        protected virtual void ThumbBase_DragStarted(object sender, DragStartedEventArgs e)
        {}

        protected virtual void ThumbBase_DragDelta(object sender, DragDeltaEventArgs e)
        { }

        protected virtual void ThumbBase_DragCompleted(object sender, DragCompletedEventArgs e)
        { }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            // Recomputed on every reparent, so Target follows the thumb when it moves into another
            // tree.
            Target = CaptrueHelper.GetAncestor<IndicatorObject>(this);
        }
    }
}
