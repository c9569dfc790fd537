using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// Ruler scale drawn along the top edge: a long tick and a number at every whole unit and short
    /// ticks between, at the real size of a WPF unit (1/96 inch) times Zoom.
    /// </summary>
    public class QRuler : FrameworkElement
    {
        public static readonly DependencyProperty UnitProperty = DependencyProperty.Register("Unit", typeof(Unit), typeof(QRuler),
            new FrameworkPropertyMetadata(Unit.Cm, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register("Zoom", typeof(double), typeof(QRuler),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public Unit Unit
        {
            get { return (Unit)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }

        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(Brushes.White, new Pen(Brushes.Gray, 1), new Rect(RenderSize));
            // A millimetre is 96 / 25.4 units. Cm and inch rulers put 10 and 8 ticks into each
            // numbered unit; the mm ruler numbers every tenth millimetre.
            double mm = 96 / 25.4 * Zoom;
            double step = Unit == Unit.Inch ? 96 * Zoom / 8 : mm;
            int perLabel = Unit == Unit.Inch ? 8 : 10;
            Pen pen = new Pen(Brushes.Black, 1);
            for (int i = 0; i * step <= RenderSize.Width; i++)
            {
                double x = i * step;
                bool major = i % perLabel == 0;
                dc.DrawLine(pen, new Point(x, 0), new Point(x, RenderSize.Height * (major ? 0.4 : i % (perLabel / 2) == 0 ? 0.3 : 0.2)));
                if (major)
                {
                    int label = Unit == Unit.Mm ? i : i / perLabel;
                    FormattedText text = new FormattedText(label.ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture,
                        FlowDirection.LeftToRight, new Typeface("Segoe UI"), 10, Brushes.Black);
                    dc.DrawText(text, new Point(x + 2, RenderSize.Height * 0.4));
                }
            }
        }
    }
}
