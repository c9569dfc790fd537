/*
 * Lays a bordered copy of an image file over an element and plays a two-stage animation on it: the
 * copy shrinks about its centre, then slides toward the lower left, and then the adorner removes
 * itself from the element's adorner layer. The constructor attaches the adorner and builds the
 * canvas. BeginAni runs the shrink; its Completed handler reuses the same storyboard for the
 * slide, and the slide's Completed handler removes the adorner. Both stages reach the canvas's
 * transform group by index, so the ScaleTransform must stay at index 0 and the TranslateTransform
 * at index 1. Setting Cancel to true stops the running stage and removes the adorner at once.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Zalverex.QCamera.Main.Controls
{
    public class AnimationAdorner : Adorner
    {
        /// <summary>
        /// Adorned element as a FrameworkElement; it is null when the element is not one, and then
        /// VisualChildrenCount reports no child.
        /// </summary>
        private FrameworkElement mFrameworkElement;
        private Canvas mAniCanvas;
        /// <summary>
        /// One storyboard is shared by both stages and by Cancel, and each stage clears its
        /// children before adding new animations.
        /// </summary>
        Storyboard sb = new Storyboard();

        public AnimationAdorner(UIElement pUiElement, string image)
            : base(pUiElement)
        {
            mFrameworkElement = pUiElement as FrameworkElement;

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(pUiElement);

            if (layer != null)
            {
                // When the element has no adorner layer, the adorner is never attached, but the
                // canvas is still built.
                layer.Add(this);
            }
            CreateAniControl(image);
        }

        #region Function
        private void CreateAniControl(string image)
        {
            mAniCanvas = new Canvas();
            Image imgControl = new Image();
            imgControl.Stretch = Stretch.Fill;
            // The image size is taken once from the element's current layout, so later resizing of
            // the element is not followed.
            imgControl.Width = mFrameworkElement.ActualWidth;
            imgControl.Height = mFrameworkElement.ActualHeight;

            // The file's bytes are copied into a MemoryStream before decoding, so the bitmap does
            // not depend on the file after the using block closes it.
            using (BinaryReader br = new BinaryReader(System.IO.File.Open(image, System.IO.FileMode.Open)))
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(image);
                Byte[] buff = br.ReadBytes((int)fi.Length);
                br.Close();
                BitmapImage b = new BitmapImage();
                b.BeginInit();
                b.StreamSource = new MemoryStream(buff);
                b.EndInit();
                imgControl.Source = b;
                b.CacheOption = BitmapCacheOption.OnLoad;
            }

            // Scaling about the element's midpoint makes the copy shrink toward its centre: for a
            // 400 by 300 element the centre is (200, 150), and at scale 0.1 the copy is 40 by 30
            // around that point.
            ScaleTransform st = new ScaleTransform()
            {
                CenterX = mFrameworkElement.ActualWidth / 2,
                CenterY = mFrameworkElement.ActualHeight / 2
            };

            TranslateTransform tt = new TranslateTransform();

            TransformGroup tg = new TransformGroup();
            tg.Children.Add(st);
            tg.Children.Add(tt);
            mAniCanvas.RenderTransform = tg;

            Border bd = new Border()
            {
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(2)
            };
            bd.Child = imgControl;

            mAniCanvas.Children.Add(bd);
        }

        public void BeginAni()
        {
            sb.Children.Clear();
            // With no Duration set, each animation takes the default one second; played at
            // SpeedRatio 3, the shrink lasts about a third of a second.
            DoubleAnimation doubleAnimationX = new DoubleAnimation
                                               {
                                                   From = 1,
                                                   To = 0.1,
                                                   SpeedRatio = 3
                                               };
            sb.Children.Add(doubleAnimationX);

            DoubleAnimation doubleAnimationY = new DoubleAnimation
                                               {
                                                   From = 1,
                                                   To = 0.1,
                                                   SpeedRatio = 3
                                               };
            sb.Children.Add(doubleAnimationY);

            Storyboard.SetTarget(doubleAnimationX, mAniCanvas);
            Storyboard.SetTargetProperty(doubleAnimationX, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)"));
            Storyboard.SetTarget(doubleAnimationY, mAniCanvas);
            Storyboard.SetTargetProperty(doubleAnimationY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleY)"));

            // sb_Completed detaches this handler before it reuses sb, so the shrink's completion
            // is handled only once.
            sb.Completed += sb_Completed;
            sb.Begin();
        }

        void sb_Completed(object sender, EventArgs e)
        {
            sb.Completed -= sb_Completed;
            sb.Children.Clear();

            DoubleAnimation doubleAnimationX = new DoubleAnimation();
            // The slide starts from the translate's current offset, which is zero unless something
            // else moved it.
            doubleAnimationX.From = ((mAniCanvas.RenderTransform as TransformGroup).Children[1] as TranslateTransform).X;
            // The targets are the adorner's own size: a negative X moves left and a positive Y
            // moves down, so the copy leaves toward the lower left, and SpeedRatio 4 makes this
            // take about a quarter of a second.
            doubleAnimationX.To = -this.ActualWidth;
            doubleAnimationX.SpeedRatio = 4;
            sb.Children.Add(doubleAnimationX);

            DoubleAnimation doubleAnimationY = new DoubleAnimation();
            doubleAnimationY.From = ((mAniCanvas.RenderTransform as TransformGroup).Children[1] as TranslateTransform).Y;
            doubleAnimationY.To = this.ActualHeight;
            doubleAnimationY.SpeedRatio = 4;
            sb.Children.Add(doubleAnimationY);

            Storyboard.SetTarget(doubleAnimationX, mAniCanvas);
            Storyboard.SetTargetProperty(doubleAnimationX, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(TranslateTransform.X)"));
            Storyboard.SetTarget(doubleAnimationY, mAniCanvas);
            Storyboard.SetTargetProperty(doubleAnimationY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(TranslateTransform.Y)"));
            sb.Completed += ssb_Completed;
            sb.Begin();
        }

        void ssb_Completed(object sender, EventArgs e)
        {
            AdornerLayer.GetAdornerLayer(mFrameworkElement).Remove(this);
        }
        #endregion

        protected override int VisualChildrenCount
        {
            get
            {
                if (mFrameworkElement != null)
                    return 1;
                return 0;
            }
        }

        /// <summary>
        /// The index is not checked; the canvas is the only child returned whenever the adorned
        /// element is a FrameworkElement.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (mFrameworkElement != null)
            {
                return mAniCanvas;
            }

            return base.GetVisualChild(index);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Size value = base.ArrangeOverride(finalSize);

            // The canvas is placed at the adorner's origin with the element's current size,
            // whatever finalSize is.
            if (mAniCanvas != null)
            {
                mAniCanvas.Arrange(new Rect(0, 0,
                                   mFrameworkElement.ActualWidth, mFrameworkElement.ActualHeight));
            }

            return value;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
        }

        public bool Cancel
        {
            set
            {
                // Setting false does nothing; setting true halts the running stage and removes the
                // adorner directly.
                if(value)
                {
                    if(sb != null)
                    {
                        sb.Stop();
                        sb.Children.Clear();
                    }
                    AdornerLayer.GetAdornerLayer(mFrameworkElement).Remove(this);
                }
            }
        }
    }
}
