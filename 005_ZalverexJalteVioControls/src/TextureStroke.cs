/*
 * A stroke that paints its shape with an image instead of a color, at a fixed width and height set
 * when it is built. TexturePenNode uses one of these per dab, each holding a single point.
 */
using System;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Zalverex.JalteVio.Controls
{
    public class TextureStroke : Stroke
    {        
        public double StrokeWidth
        {
            get;
            set;
        }
        public double StrokeHeight
        {
            get;
            set;
        }
        public string StrokeImage
        {
            get;
            set;
        }
        public TextureStroke(StylusPointCollection spc, string imagefile, double w) : base(spc)
        {
            StrokeHeight = w;
            StrokeWidth = w;
            StrokeImage = imagefile;
        }
        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            base.DrawCore(drawingContext, drawingAttributes);
            if (drawingAttributes == null)
            {
                throw new ArgumentNullException("drawingAttributes");
            }
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }

            // Cloning leaves the caller's attributes unchanged while the size is replaced; for a
            // one-point stroke, the geometry is the tip shape of that size around the point.
            DrawingAttributes newda = drawingAttributes.Clone();
            newda.Width = StrokeWidth;
            newda.Height = StrokeHeight;
            // The image is loaded from StrokeImage, as a relative or absolute URI, on every draw;
            // freezing makes the brush read-only.
            ImageBrush imagebrush = new ImageBrush(new BitmapImage(new Uri(StrokeImage, UriKind.RelativeOrAbsolute)));
            imagebrush.Freeze();

             drawingContext.DrawGeometry(imagebrush, null, GetGeometry(newda));
        }
    }
}
