// Stand-in for the MindFusion diagramming library for WPF: PDF export and small helpers. The PDF is
// written with the iTextSharp.LGPLv2.Core package: one page holding the diagram image (CreateImage).
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MindFusion.Pdf
{
    public enum PageOrientation { Portrait }

    public class PageSize
    {
        private PageSize(float width, float height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>A4 in PDF points.</summary>
        public static PageSize A4 { get; } = new PageSize(595, 842);

        internal float Width { get; }
        internal float Height { get; }
    }
}

namespace MindFusion.Diagramming.Wpf.Export
{
    public class PdfExporter
    {
        private const float Margin = 36;

        public MindFusion.Pdf.PageSize PageSize { get; set; } = MindFusion.Pdf.PageSize.A4;

        public MindFusion.Pdf.PageOrientation PageOrientation { get; set; }

        /// <summary>Writes the diagram, scaled to fit and centred, on one page of a new PDF file.</summary>
        public void Export(Diagram diagram, string pdfFileName)
        {
            PngBitmapEncoder png = new PngBitmapEncoder();
            png.Frames.Add(BitmapFrame.Create(diagram.CreateImage(100)));
            byte[] bytes;
            using (MemoryStream stream = new MemoryStream())
            {
                png.Save(stream);
                bytes = stream.ToArray();
            }
            iTextSharp.text.Rectangle page = new iTextSharp.text.Rectangle(PageSize.Width, PageSize.Height);
            using (FileStream file = new FileStream(pdfFileName, FileMode.Create))
            {
                iTextSharp.text.Document document = new iTextSharp.text.Document(page, Margin, Margin, Margin, Margin);
                iTextSharp.text.pdf.PdfWriter.GetInstance(document, file);
                document.Open();
                iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(bytes);
                image.ScaleToFit(page.Width - 2 * Margin, page.Height - 2 * Margin);
                image.SetAbsolutePosition((page.Width - image.ScaledWidth) / 2, (page.Height - image.ScaledHeight) / 2);
                document.Add(image);
                document.Close();
            }
        }
    }
}

namespace MindFusion
{
    public static class Utilities
    {
        /// <summary>Rounds the rectangle to whole device pixels of the visual's screen.</summary>
        public static Rect SnapToDevicePixel(Rect rect, Visual visual)
        {
            PresentationSource source = PresentationSource.FromVisual(visual);
            Matrix toDevice = source?.CompositionTarget?.TransformToDevice ?? Matrix.Identity;
            Matrix fromDevice = toDevice;
            fromDevice.Invert();
            Point tl = toDevice.Transform(rect.TopLeft);
            Point br = toDevice.Transform(rect.BottomRight);
            return new Rect(fromDevice.Transform(new Point(Math.Round(tl.X), Math.Round(tl.Y))),
                fromDevice.Transform(new Point(Math.Round(br.X), Math.Round(br.Y))));
        }
    }
}

namespace MindFusion.Geometry2D
{
    /// <summary>Polar coordinates around a centre: angles in degrees, counter-clockwise on screen (y down).</summary>
    public static class Convert
    {
        public static void CartesianToPolar(Point center, Point point, ref double angle, ref double radius)
        {
            double dx = point.X - center.X, dy = center.Y - point.Y;
            radius = Math.Sqrt(dx * dx + dy * dy);
            angle = Math.Atan2(dy, dx) * 180 / Math.PI;
        }

        public static Point PolarToCartesian(Point center, double angle, double radius)
        {
            double a = angle * Math.PI / 180;
            return new Point(center.X + radius * Math.Cos(a), center.Y - radius * Math.Sin(a));
        }
    }
}

// Namespaces that the callers import without using a type from them.
namespace MindFusion.Diagramming { internal static class NamespaceAnchor { } }
namespace MindFusion.Diagramming.Wpf.Layout { internal static class NamespaceAnchor { } }
namespace MindFusion.Diagramming.Wpf.PdfExport { internal static class NamespaceAnchor { } }
namespace MindFusion.Diagramming.Wpf.Adapters { internal static class NamespaceAnchor { } }
namespace MindFusion.Diagramming.Wpf.Adorners { internal static class NamespaceAnchor { } }
