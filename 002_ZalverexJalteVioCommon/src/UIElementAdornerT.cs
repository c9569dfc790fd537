using System.Collections;
using System.Windows;

namespace Zalverex.JalteVio.Common
{
    /// <summary>
    /// Adorner that hosts one element of type T, given later through Child, over the adorned
    /// element.
    /// </summary>
    public class UIElementAdorner<T> : AdornerBase<T> where T : UIElement
    {
        public UIElementAdorner(UIElement adornedElement) : base(adornedElement)
        {
        }

        /// <summary>
        /// Setting Child replaces the hosted element as logical and visual child.
        /// </summary>
        public override T Child
        {
            get { return child; }
            set
            {
                if (child != null)
                {
                    RemoveLogicalChild(child);
                    RemoveVisualChild(child);
                }
                child = value;
                if (child != null)
                {
                    AddLogicalChild(child);
                    AddVisualChild(child);
                }
                InvalidateMeasure();
            }
        }

        protected override IEnumerator LogicalChildren { get { return (child == null ? new ArrayList() : new ArrayList { child }).GetEnumerator(); } }

        protected override int VisualChildrenCount
        {
            get { return child == null ? 0 : 1; }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            return child == null ? new Size() : base.MeasureOverride(constraint);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            return child == null ? finalSize : base.ArrangeOverride(finalSize);
        }
    }
}
