// Stand-in for the MindFusion diagramming library for WPF: shape nodes. A Shape is an outline made
// of line and arc templates in a 100 x 100 box; ShapeNode scales it to its bounds and draws it with
// its Brush and Stroke, and its Text in the middle.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Xml;

namespace MindFusion.Diagramming.Wpf
{
    public abstract class ElementTemplate
    {
        /// <summary>Adds the element to the path, joining it to the current figure where they meet.</summary>
        internal abstract void AddTo(PathGeometry geometry, Rect rect);

        internal static Point Map(Rect rect, double x, double y)
        {
            return new Point(rect.X + x * rect.Width / 100, rect.Y + y * rect.Height / 100);
        }

        internal static PathFigure FigureFrom(PathGeometry geometry, Point start)
        {
            PathFigure last = geometry.Figures.Count > 0 ? geometry.Figures[geometry.Figures.Count - 1] : null;
            if (last != null && (EndOf(last) - start).Length < 0.01)
            {
                return last;
            }
            PathFigure figure = new PathFigure { StartPoint = start };
            geometry.Figures.Add(figure);
            return figure;
        }

        internal static Point EndOf(PathFigure figure)
        {
            if (figure.Segments.Count == 0)
            {
                return figure.StartPoint;
            }
            PathSegment s = figure.Segments[figure.Segments.Count - 1];
            return s is LineSegment line ? line.Point : ((ArcSegment)s).Point;
        }
    }

    public class LineTemplate : ElementTemplate
    {
        private readonly double _x1, _y1, _x2, _y2;

        public LineTemplate(double x1, double y1, double x2, double y2)
        {
            _x1 = x1; _y1 = y1; _x2 = x2; _y2 = y2;
        }

        internal override void AddTo(PathGeometry geometry, Rect rect)
        {
            FigureFrom(geometry, Map(rect, _x1, _y1)).Segments.Add(new LineSegment(Map(rect, _x2, _y2), true));
        }
    }

    public class ArcTemplate : ElementTemplate
    {
        private readonly double _x, _y, _width, _height, _startAngle, _sweepAngle;

        /// <summary>An arc of the ellipse in the given box; angles in degrees, clockwise from 3 o'clock.</summary>
        public ArcTemplate(double x, double y, double width, double height, double startAngle, double sweepAngle)
        {
            _x = x; _y = y; _width = width; _height = height; _startAngle = startAngle; _sweepAngle = sweepAngle;
        }

        internal override void AddTo(PathGeometry geometry, Rect rect)
        {
            Point tl = Map(rect, _x, _y);
            Point br = Map(rect, _x + _width, _y + _height);
            Size radius = new Size(Math.Abs(br.X - tl.X) / 2, Math.Abs(br.Y - tl.Y) / 2);
            Point c = new Point((tl.X + br.X) / 2, (tl.Y + br.Y) / 2);
            Func<double, Point> at = a => new Point(c.X + radius.Width * Math.Cos(a * Math.PI / 180), c.Y + radius.Height * Math.Sin(a * Math.PI / 180));
            double sweep = Math.Max(-360, Math.Min(360, _sweepAngle));
            SweepDirection dir = sweep >= 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
            PathFigure figure = FigureFrom(geometry, at(_startAngle));
            // A full turn is drawn as two halves, since one arc segment cannot close on itself.
            if (Math.Abs(sweep) >= 360)
            {
                figure.Segments.Add(new ArcSegment(at(_startAngle + sweep / 2), radius, 0, false, dir, true));
                figure.Segments.Add(new ArcSegment(at(_startAngle), radius, 0, false, dir, true));
            }
            else
            {
                figure.Segments.Add(new ArcSegment(at(_startAngle + sweep), radius, 0, Math.Abs(sweep) > 180, dir, true));
            }
        }
    }

    public class Shape
    {
        private static readonly Dictionary<string, Shape> ById = new Dictionary<string, Shape>();
        private readonly ElementTemplate[] _outline;
        private readonly FillRule _fillRule;

        /// <summary>
        /// The decorations and textArea arguments are ignored in this stub, so only the outline is
        /// drawn and text is centred across the whole node, whereas the library's Shape also draws
        /// its decoration elements and lays text out inside the given text area.
        /// </summary>
        public Shape(ElementTemplate[] outline, ElementTemplate[] decorations, ElementTemplate[] textArea, FillRule fillRule, string id)
        {
            _outline = outline ?? new ElementTemplate[0];
            _fillRule = fillRule;
            Id = id;
            if (id != null)
            {
                ById[id] = this;
            }
        }

        public string Id { get; }

        internal static Shape FromId(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            Shape shape;
            return ById.TryGetValue(id, out shape) ? shape : new Shape(null, null, null, FillRule.Nonzero, id);
        }

        internal Geometry CreateGeometry(Rect rect)
        {
            PathGeometry geometry = new PathGeometry { FillRule = _fillRule };
            foreach (ElementTemplate t in _outline)
            {
                t.AddTo(geometry, rect);
            }
            foreach (PathFigure f in geometry.Figures)
            {
                f.IsClosed = (ElementTemplate.EndOf(f) - f.StartPoint).Length < 0.01;
            }
            return geometry;
        }
    }

    public static class Shapes
    {
        /// <summary>An arrow pointing right.</summary>
        public static Shape Arrow3 { get; } = new Shape(Lines(0, 30, 60, 30, 60, 0, 100, 50, 60, 100, 60, 70, 0, 70, 0, 30), null, null, FillRule.Nonzero, "Arrow3");

        /// <summary>A triangle pointing right onto a bar.</summary>
        public static Shape Interrupt { get; } = new Shape(Lines(0, 0, 75, 50, 75, 0, 100, 0, 100, 100, 75, 100, 75, 50, 0, 100, 0, 0), null, null, FillRule.Nonzero, "Interrupt");

        private static ElementTemplate[] Lines(params double[] xy)
        {
            ElementTemplate[] lines = new ElementTemplate[xy.Length / 2 - 1];
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = new LineTemplate(xy[2 * i], xy[2 * i + 1], xy[2 * i + 2], xy[2 * i + 3]);
            }
            return lines;
        }
    }

    public class ShapeNode : DiagramNode
    {
        private Shape _shape;
        private Brush _brush = Brushes.White;
        private bool _transparent;

        public Shape Shape
        {
            get { return _shape; }
            set { _shape = value; InvalidateVisual(); }
        }

        public Brush Brush
        {
            get { return _brush; }
            set { _brush = value; InvalidateVisual(); }
        }

        /// <summary>A transparent node draws nothing (used as a group master).</summary>
        public bool Transparent
        {
            get { return _transparent; }
            set { _transparent = value; InvalidateVisual(); }
        }

        /// <summary>
        /// This value is stored but has no effect in this stub, which draws no image; in the
        /// library it decides whether the node's image turns with the node.
        /// </summary>
        public bool RotateImage { get; set; } = true;

        public bool RotateText { get; set; } = true;

        public void SetRect(Rect rect, bool updateGroups) => SetBounds(rect, false, updateGroups);

        public override void Draw(DrawingContext graphics, RenderOptions options)
        {
            if (Transparent)
            {
                return;
            }
            Rect rect = new Rect(0, 0, GetWidth(), GetHeight());
            Pen pen = Stroke == null ? null : new Pen(Stroke, StrokeThickness) { LineJoin = StrokeLineJoin };
            if (Shape == null)
            {
                graphics.DrawRectangle(Brush, pen, rect);
            }
            else
            {
                graphics.DrawGeometry(Brush, pen, Shape.CreateGeometry(rect));
            }
            if (!string.IsNullOrEmpty(Text))
            {
                FormattedText text = new FormattedText(Text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                    new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Foreground ?? Brushes.Black)
                {
                    MaxTextWidth = Math.Max(1, rect.Width),
                    TextAlignment = TextAlignment.Center
                };
                if (!RotateText && RotationAngle != 0)
                {
                    graphics.PushTransform(new RotateTransform(-RotationAngle, rect.Width / 2, rect.Height / 2));
                }
                graphics.DrawText(text, new Point(0, (rect.Height - text.Height) / 2));
                if (!RotateText && RotationAngle != 0)
                {
                    graphics.Pop();
                }
            }
        }

        protected internal override void SaveToXml(XmlElement xmlElement, XmlPersistContext context)
        {
            base.SaveToXml(xmlElement, context);
            context.WriteString(Shape?.Id, "Shape", xmlElement);
            if (Brush is SolidColorBrush brush)
            {
                context.WriteColor(brush.Color, "Brush", xmlElement);
            }
            context.WriteBool(Transparent, "Transparent", xmlElement);
        }

        protected internal override void LoadFromXml(XmlElement xmlElement, XmlPersistContext context)
        {
            base.LoadFromXml(xmlElement, context);
            Shape = context.ReadShape("Shape", xmlElement);
            if (xmlElement["Brush"] != null)
            {
                Brush = new SolidColorBrush(context.ReadColor("Brush", xmlElement));
            }
            Transparent = context.ReadBool("Transparent", xmlElement);
        }
    }
}
