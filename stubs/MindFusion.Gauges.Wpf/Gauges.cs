// Stand-in for the MindFusion gauges library for WPF, written from the calls that part 005 makes.
// A gauge is a Grid whose Items (children) are scales or panels holding scales; a scale maps values
// from MinValue to MaxValue (linear, logarithmic, or through CustomFunction) onto an arc or a bar,
// draws its ticks and labels (QueryLabelValue may replace a label) and draws its pointers.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace MindFusion.Gauges.Wpf
{
    public enum FunctionType { Linear, Logarithmic, Quadratic }

    /// <summary>Maps a value; the argument is the scale that asks.</summary>
    public delegate double FunctionDelegate(double value, object argument);

    public class QueryLabelValueEventArgs : EventArgs
    {
        internal QueryLabelValueEventArgs(double calculatedLabelValue, string newValue)
        {
            CalculatedLabelValue = calculatedLabelValue;
            NewValue = newValue;
        }

        /// <summary>The scale value at the tick.</summary>
        public double CalculatedLabelValue { get; }

        /// <summary>The label text; starts as the formatted value.</summary>
        public string NewValue { get; set; }
    }

    public class BaseGauge : Grid
    {
        public UIElementCollection Items => Children;
    }

    public class OvalGauge : BaseGauge
    {
    }

    public class LinearGauge : BaseGauge
    {
    }

    /// <summary>A pointer shows its Value on the scale that holds it.</summary>
    public class Pointer : FrameworkElement
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double), typeof(Pointer), new PropertyMetadata(0.0, (d, e) => ((Pointer)d).Scale?.InvalidateVisual()));

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        internal BaseScale Scale { get; set; }
    }

    public class PointerCollection : Collection<Pointer>
    {
        private readonly BaseScale _scale;

        internal PointerCollection(BaseScale scale)
        {
            _scale = scale;
        }

        protected override void InsertItem(int index, Pointer item)
        {
            base.InsertItem(index, item);
            item.Scale = _scale;
            _scale.InvalidateVisual();
        }
    }

    [ContentProperty("Pointers")]
    public abstract class BaseScale : FrameworkElement
    {
        /// <summary>Number of tick intervals from MinValue to MaxValue.</summary>
        internal const int TickCount = 8;

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            "MinValue", typeof(double), typeof(BaseScale), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            "MaxValue", typeof(double), typeof(BaseScale), new FrameworkPropertyMetadata(100.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty FunctionTypeProperty = DependencyProperty.Register(
            "FunctionType", typeof(FunctionType), typeof(BaseScale), new FrameworkPropertyMetadata(FunctionType.Linear, FrameworkPropertyMetadataOptions.AffectsRender));

        protected BaseScale()
        {
            Pointers = new PointerCollection(this);
        }

        public PointerCollection Pointers { get; }

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public FunctionType FunctionType
        {
            get { return (FunctionType)GetValue(FunctionTypeProperty); }
            set { SetValue(FunctionTypeProperty, value); }
        }

        /// <summary>With FunctionType.Quadratic: maps a value onto the linear MinValue..MaxValue range.</summary>
        public FunctionDelegate CustomFunction { get; set; }

        /// <summary>The inverse of CustomFunction, used for the tick labels.</summary>
        public FunctionDelegate ReversedCustomFunction { get; set; }

        public event EventHandler<QueryLabelValueEventArgs> QueryLabelValue;

        /// <summary>Position of a value along the scale, from 0 at MinValue to 1 at MaxValue.</summary>
        protected double ToFraction(double value)
        {
            double min = MinValue, range = MaxValue - MinValue;
            if (range == 0) return 0;
            double mapped;
            switch (FunctionType)
            {
                case FunctionType.Logarithmic:
                    mapped = min + range * Math.Log(1 + Math.Max(0, value - min)) / Math.Log(1 + range);
                    break;
                case FunctionType.Quadratic:
                    mapped = CustomFunction != null ? CustomFunction(value, this) : value;
                    break;
                default:
                    mapped = value;
                    break;
            }
            return Math.Max(0, Math.Min(1, (mapped - min) / range));
        }

        /// <summary>The value shown at the given tick, from the inverse mapping.</summary>
        private double TickValue(int tick)
        {
            double min = MinValue, range = MaxValue - MinValue;
            double position = min + tick * range / TickCount;
            switch (FunctionType)
            {
                case FunctionType.Logarithmic:
                    return min + Math.Exp((position - min) / range * Math.Log(1 + range)) - 1;
                case FunctionType.Quadratic:
                    return ReversedCustomFunction != null ? ReversedCustomFunction(position, this) : position;
                default:
                    return position;
            }
        }

        /// <summary>Label text of a tick, after QueryLabelValue.</summary>
        protected string LabelText(int tick, out double fraction)
        {
            double value = TickValue(tick);
            fraction = (double)tick / TickCount;
            QueryLabelValueEventArgs e = new QueryLabelValueEventArgs(value, Math.Round(value, 2).ToString(CultureInfo.CurrentCulture));
            QueryLabelValue?.Invoke(this, e);
            return e.NewValue;
        }

        protected FormattedText Format(string text, double size)
        {
            return new FormattedText(text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), Math.Max(1, size), Brushes.Black);
        }
    }

    /// <summary>A scale round the whole circle, clockwise from 12 o'clock.</summary>
    public class OvalScale : BaseScale
    {
        protected override void OnRender(DrawingContext dc)
        {
            Point c = new Point(RenderSize.Width / 2, RenderSize.Height / 2);
            double r = Math.Min(RenderSize.Width, RenderSize.Height) / 2;
            if (r <= 0) return;
            Func<double, double, Point> at = (fraction, radius) =>
            {
                double a = fraction * 2 * Math.PI;
                return new Point(c.X + radius * Math.Sin(a), c.Y - radius * Math.Cos(a));
            };
            Pen tick = new Pen(Brushes.Black, 1.5);
            for (int i = 0; i <= TickCount; i++)
            {
                double fraction;
                string label = LabelText(i, out fraction);
                dc.DrawLine(tick, at(fraction, r * 0.85), at(fraction, r));
                FormattedText text = Format(label, r * 0.12);
                Point p = at(fraction, r * 0.68);
                dc.DrawText(text, new Point(p.X - text.Width / 2, p.Y - text.Height / 2));
            }
            // Later pointers are longer, so clock hands (hour, minute, second) read as such.
            for (int i = 0; i < Pointers.Count; i++)
            {
                Pen needle = new Pen(Brushes.DarkRed, Math.Max(1, 4 - i)) { StartLineCap = PenLineCap.Round, EndLineCap = PenLineCap.Round };
                dc.DrawLine(needle, c, at(ToFraction(Pointers[i].Value), r * Math.Min(0.85, 0.55 + 0.15 * i)));
            }
            dc.DrawEllipse(Brushes.DarkRed, null, c, r * 0.05, r * 0.05);
        }
    }

    /// <summary>A vertical scale from MinValue at the bottom to MaxValue at the top; pointers are bars.</summary>
    public class LinearScale : BaseScale
    {
        protected override void OnRender(DrawingContext dc)
        {
            double w = RenderSize.Width, h = RenderSize.Height;
            if (w <= 0 || h <= 0) return;
            double x = w / 2;
            Pen tick = new Pen(Brushes.Black, 1);
            for (int i = 0; i <= TickCount; i++)
            {
                double fraction;
                string label = LabelText(i, out fraction);
                double y = h - fraction * h;
                dc.DrawLine(tick, new Point(x, y), new Point(x + w * 0.15, y));
                FormattedText text = Format(label, Math.Min(w * 0.15, h / (TickCount + 2)));
                dc.DrawText(text, new Point(x + w * 0.2, y - text.Height / 2));
            }
            foreach (Pointer pointer in Pointers)
            {
                double top = h - ToFraction(pointer.Value) * h;
                dc.DrawRectangle(Brushes.Red, null, new Rect(x - w * 0.1, top, w * 0.1, h - top));
            }
        }
    }
}
