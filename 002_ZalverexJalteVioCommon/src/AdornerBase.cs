/*
 * Shows a single child element as an adorner and lets callers shift it by an offset. The offsets
 * are folded into the transform the adorner layer requests, and each change asks the parent layer
 * to refresh.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Zalverex.JalteVio.Common
{
    public abstract partial class AdornerBase<TElement> : Adorner, IAdorner<TElement> where TElement : UIElement
    {
        private double _offsetleft;
        private double _offsetop;
        protected TElement child;

        public AdornerBase(UIElement adornerElement) : base(adornerElement)
        {
            
        }

        public double OffsetLeft
        {
            get { return _offsetleft; }
            set
            {
                _offsetleft = value;
                UpdateLocation();
            }
        }

        public double OffsetTop
        {
            get { return _offsetop; }
            set
            {
                _offsetop = value;
                UpdateLocation();
            }
        }

        /// <summary>
        /// Does nothing until the adorner is in an AdornerLayer; offsets set earlier still apply
        /// when the layer next asks for the transform.
        /// </summary>
        public void UpdateLocation()
        {
            var adornerLayer = Parent as AdornerLayer;
            if (adornerLayer != null)
                adornerLayer.Update(AdornedElement);
        }

        /// <summary>
        /// Sets both offsets and refreshes once, rather than twice as setting the two properties
        /// would.
        /// </summary>
        public void SetOffsets(double left, double top)
        {
            _offsetleft = left;
            _offsetop = top;
            UpdateLocation();
        }

        public virtual TElement Child
        {
            get { return child; }
            set{}
        }

        /// <summary>
        /// The shift is applied after the base transform: with OffsetLeft 10 and OffsetTop -5 the
        /// child is drawn 10 units right of and 5 units above where the layer would put it.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(new TranslateTransform(_offsetleft, _offsetop));
            return result;
        }

        /// <summary>
        /// A derived class must assign child before the first layout pass.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            child.Measure(constraint);
            return child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            child.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return child;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }
    }
}
