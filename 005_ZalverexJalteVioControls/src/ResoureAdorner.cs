/*
 * Adorner that draws a small badge over a resource node: a 35 by 35 image in a transparent border
 * near the bottom-right corner. The two-argument constructor builds the badge and adds itself to
 * the element's adorner layer. The visual-child overrides expose that border as the adorner's
 * single child.
 */
namespace Zalverex.JalteVio.Controls
{
    #region Using Directives

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    #endregion

    /// <summary>
    /// 资源节点的边框
    /// </summary>
    public class ResoureAdorner :Adorner
    {
        private Border mAdBorder;
        private ResourceType resType = ResourceType.Unknown;
        private FrameworkElement layerFrameElement;

        public ResoureAdorner(UIElement element)
            : base(element)
        {
        }
        /// <summary>
        /// The badge is built only when element is a FrameworkElement, whose actual size is later
        /// used to place it.
        /// </summary>
        public ResoureAdorner(UIElement element, ResourceType restype)
            : this(element)
        {
            this.resType = restype;
            if (element is FrameworkElement)
            {
                this.layerFrameElement = element as FrameworkElement;
                this.CreateAdornerUI();
            }
            // The adorner is added only when an adorner layer exists above the element, so the
            // badge appears only for elements already in such a tree.
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this.layerFrameElement);
            if (adornerLayer != null)
            {
                adornerLayer.Add(this);
            }
        }

        /// <summary>
        /// 创建边框
        /// </summary>
        private void CreateAdornerUI()
        {
            mAdBorder = new Border();
            Image img = new Image();
            img.Stretch = Stretch.Fill;
            img.Margin = new Thickness(0);
            BitmapImage bitmapimage=null;
            // Only video and flash load the badge image; for other types the image has no source
            // and nothing is drawn.
            if (resType == ResourceType.Flash||resType==ResourceType.Video)
            {
                bitmapimage = new BitmapImage(new Uri(@"pack://Application:,,,/Resources/Images/ResImage/videoflag.png", UriKind.RelativeOrAbsolute));
            }
            img.Width = 35;
            img.Height = 35;
            img.Source = bitmapimage;
            this.mAdBorder.BorderBrush = Brushes.Transparent;
            this.mAdBorder.Background = Brushes.Transparent;
            this.mAdBorder.Child = img;
        }

        /// <summary>
        /// 重写父类的虚拟成员
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                // Reports one child, the border, whenever a framework element was captured,
                // matching what GetVisualChild returns.
                return this.layerFrameElement == null ? 0 : 1;

            }
        }

        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            if (this.layerFrameElement != null)
                return this.mAdBorder;
            else
                return base.GetVisualChild(index);
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {

            var result = base.ArrangeOverride(finalSize);

            if (this.mAdBorder != null)
            {
                // Places the badge 40 px from the right edge and 45 px from the bottom; on a 76 by
                // 80 ResourceNode that gives a 35 by 35 rectangle at 36,35.
                this.mAdBorder.Arrange(new Rect(this.layerFrameElement.ActualWidth -40, this.layerFrameElement.ActualHeight -45, 35, 35));
            }

            return result;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
        }
    }
}
