/*
 * Defines a diagram node drawn as a straight line between the first and last points of a freehand
 * ink stroke. The stroke is kept in three forms: PenStrokeOrigin in diagram coordinates for hit
 * testing and erasing, PenStroke with points relative to the stroke's bounding corner for drawing
 * and saving, and OrginStroke, the unscaled shape that resizing scales from. Creation callbacks
 * append pointer points to the diagram-space strokes and rebuild PenStroke on each move. Corner
 * resizing rescales PenStroke from OrginStroke and, when it completes, writes the result back into
 * PenStrokeOrigin. Saving stores PenStroke as text, and loading rebuilds PenStrokeOrigin by adding
 * the node position.
 */
using System.Text;
using System.Globalization;
using System.Xml;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using MindFusion.Diagramming.Wpf.Adapters;  
using MindFusion.Diagramming.Wpf;
using System.Windows.Ink;
using System;
namespace Zalverex.JalteVio.Controls
{
    [Serializable]
    public class LineNode : DiagramNode
    {
        private Stroke _penStroke;

        private double _penWidth = 5;

        private Color _penColor = Colors.Black;

        private StylusPointCollection points;

        private Stroke _penStrokeOrigin;

        private StylusPointCollection pointsOrigin;


        /// <summary>
        /// Current resize factors: the current width and height divided by the size recorded at the
        /// first corner resize.
        /// </summary>
        private double _scalex = 1;
        private double _scaley = 1;
        /// <summary>
        /// Node size captured once, at the first corner resize; every later resize scales against
        /// it, not against the previous size.
        /// </summary>
        private double? _origWidth;
        private double? _origHeight;
        private double _orgiscalex = 1;
        private double _orgiscaley = 1;

        private Stroke _orginStroke;

        public Stroke PenStroke
        {
            get
            {
                return _penStroke;
            }
            set
            {
                _penStroke = value;
            }
        }

        public Stroke PenStrokeOrigin
        {
            get
            {
                return _penStrokeOrigin;
            }
            set
            {
                _penStrokeOrigin = value;
                // Replacing the origin also replaces PenStroke with a clone whose points are
                // shifted by minus the origin's bounds corner; a point at (150,90) with bounds
                // starting at (140,85) becomes (10,5). The value must not be null, since it is
                // cloned.
                PenStroke = _penStrokeOrigin.Clone();
 
                for (int i = 0; i < PenStroke.StylusPoints.Count; i++)
                {
                    PenStroke.StylusPoints[i] = new StylusPoint(PenStrokeOrigin.StylusPoints[i].X - PenStrokeOrigin.GetBounds().X, PenStrokeOrigin.StylusPoints[i].Y - PenStrokeOrigin.GetBounds().Y);
                }    
            }
        }

        public double PenWidth
        {
            get
            {
                return _penWidth;
            }
            set
            {
                _penWidth = value;
                // Also sets the base node's StrokeThickness, so the two widths stay equal.
                StrokeThickness = value;
            }
        }

        public Color PenColor
        {
            get
            {
                return _penColor;
            }
            set
            {
                _penColor = value;
            }

        }

        /// <summary>
        /// Read-only text form of PenStroke's points that SaveToXml writes.
        /// </summary>
        public string PenPath
        {
            get
            {
                return GetPenPath();
            }
        }

        /// <summary>
        /// Only this constructor creates the point collections that StartCreate appends to.
        /// </summary>
        public LineNode()
        {
            points = new StylusPointCollection();
            pointsOrigin = new StylusPointCollection();
        }

        public LineNode(Stroke s)
        {
            PenStrokeOrigin = s; 
        }

        public LineNode(Stroke stroke, double width, Color color)
        {
            // PenWidth is set first and also sets StrokeThickness; PenStrokeOrigin then derives
            // PenStroke from the given stroke.
            PenWidth = width;
            PenStrokeOrigin = stroke;
            PenColor = color;
        }

        protected override void StartCreate(Point org)
        {
            base.StartCreate(org);
            points.Add(new StylusPoint(org.X, org.Y));
            pointsOrigin.Add(new StylusPoint(org.X, org.Y));

            // This PenStroke is replaced at once by the PenStrokeOrigin setter on the next line,
            // which rebases a clone of the new origin stroke.
            PenStroke = new Stroke(points);
            PenStrokeOrigin = new Stroke(pointsOrigin);
            // OrginStroke gets its own one-point collection and collects unshifted pointer points
            // for later resizing.
            StylusPointCollection pp = new StylusPointCollection();
            pp.Add(new StylusPoint(org.X, org.Y));
            OrginStroke = new Stroke(pp);

        }

        protected override void UpdateCreate(Point current)
        {
            base.UpdateCreate(current);
            // The new point can move the bounds corner, so every existing PenStroke point is
            // rebased against the new bounds before the point itself is appended. This keeps one
            // PenStroke point for each PenStrokeOrigin point.
            PenStrokeOrigin.StylusPoints.Add(new StylusPoint(current.X, current.Y));

            OrginStroke.StylusPoints.Add(new StylusPoint(current.X, current.Y));

            for (int i = 0; i < PenStroke.StylusPoints.Count; i++)
            {
                PenStroke.StylusPoints[i] = new StylusPoint(PenStrokeOrigin.StylusPoints[i].X - PenStrokeOrigin.GetBounds().X, PenStrokeOrigin.StylusPoints[i].Y - PenStrokeOrigin.GetBounds().Y);

            }

            PenStroke.StylusPoints.Add(new StylusPoint(current.X - PenStrokeOrigin.GetBounds().X, current.Y - PenStrokeOrigin.GetBounds().Y));

            // Node bounds follow the stroke's diagram-space bounds, so the node covers the stroke
            // drawn so far.
            SetBounds(PenStrokeOrigin.GetBounds(), false, false); 

        }

        protected override void CompleteCreate(Point end)
        {
            base.CompleteCreate(end);
            PenStrokeOrigin.StylusPoints.Add(new StylusPoint(end.X, end.Y));
            OrginStroke.StylusPoints.Add(new StylusPoint(end.X, end.Y));

            PenStroke.StylusPoints.Add(new StylusPoint(end.X - PenStrokeOrigin.GetBounds().X, end.Y - PenStrokeOrigin.GetBounds().Y));
            SetBounds(PenStrokeOrigin.GetBounds(), false, false);

            // Links to or from the finished line are disallowed.
            AllowIncomingLinks = false;
            AllowOutgoingLinks = false; 
        }


        protected override void UpdateModify(Point current, InteractionState ist)
        {
            base.UpdateModify(current, ist);

            // Only adjustment handles 0 to 3 rescale the stroke; any other handle is left to the
            // base class.
            if (ist.AdjustmentHandle >= 0 && ist.AdjustmentHandle <= 3)
            {
                double wid = GetWidth();
                double hei = GetHeight();
                // A recorded width of 200 and a current width of 300 give _scalex 1.5. This needs
                // StartModify to have stored the sizes first.
                _scalex = wid / _origWidth.Value;
                _scaley = hei / _origHeight.Value;
                Matrix matrix = new Matrix();
                matrix.Scale(_scalex , _scaley );

                for (int i = 0; i < PenStroke.StylusPoints.Count; i++)
                {
                    // Each OrginStroke point is measured from OrginStroke's bounds corner and then
                    // scaled, so a point 40 units right of that corner lands 60 units right at
                    // scale 1.5. The loop expects OrginStroke to hold at least as many points as
                    // PenStroke.
                    Point newP = matrix.Transform(
                        new Point(OrginStroke.StylusPoints[i].X - OrginStroke.GetBounds().X, OrginStroke.StylusPoints[i].Y - OrginStroke.GetBounds().Y));
                    PenStroke.StylusPoints[i] = new StylusPoint(newP.X, newP.Y);

                }  
            }
 
        }

        protected override bool AllowCreate(Point current,  InteractionState ist)
        {
            return true; 
        }

        /// <summary>
        /// Draws one segment from the first to the last PenStroke point, using PenWidth as the pen
        /// size and PenColor. It then grows the node to at least PenWidth + 7 in each dimension, so
        /// width 5 gives 12. A null stroke draws nothing, and a non-null stroke needs at least one
        /// point.
        /// </summary>
        public override void Draw(DrawingContext graphics,  MindFusion.Diagramming.Wpf.RenderOptions options)
        {
            if (PenStroke == null)
                return;

            StylusPointCollection ppoints = new StylusPointCollection(); 
            ppoints.Add(PenStroke.StylusPoints[0]);
            ppoints.Add(PenStroke.StylusPoints[PenStroke.StylusPoints.Count - 1]);
            Stroke line = new Stroke(ppoints); 
            DrawingAttributes drawingAttributes = new DrawingAttributes();
            drawingAttributes.Height = PenWidth;
            drawingAttributes.Width = PenWidth;
            drawingAttributes.Color = PenColor;
            line.Draw(graphics, drawingAttributes); 

            Rect bounds = GetBounds();
            Point origin = bounds.Location;
            if (bounds.Height < PenWidth+7)
                SetBounds(new Rect(origin, new Size(bounds.Width, PenWidth + 7)), false, false); 
            // The width check uses the bounds read before the height change, while the new size
            // reads the current height, so that the height change is kept.
            if (bounds.Width < PenWidth + 7)
                SetBounds(new Rect(origin, new Size(PenWidth + 7, GetBounds().Height)), false, false);
        }

        /// <summary>
        /// Joins the X and Y of each PenStroke point with commas in invariant culture and drops the
        /// trailing comma, giving text such as 0,0,12.5,3. Without a stroke the result is empty
        /// text.
        /// </summary>
        private string GetPenPath()
        {
            StringBuilder sb = new StringBuilder();
            if (PenStroke != null)
            {
                foreach (StylusPoint p in PenStroke.StylusPoints)
                {
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0},{1},", p.X, p.Y);
                }
            }
            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads the text written by GetPenPath as X,Y pairs in invariant culture and skips empty
        /// entries. An odd number of values makes the last pair read past the array. Text with no
        /// values leaves PenStroke unchanged.
        /// </summary>
        public void UpdateStroke(string data)
        {
            StylusPointCollection ps = new StylusPointCollection();
            string[] pts = data.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < pts.Length; i += 2)
            {
                ps.Add(new StylusPoint(double.Parse(pts[i], CultureInfo.InvariantCulture), double.Parse(pts[i + 1], CultureInfo.InvariantCulture)));
            }
            if (ps.Count > 0)
                PenStroke = new Stroke(ps); 
        }

        /// <summary>
        /// True when at least 1 percent of PenStrokeOrigin lies inside rect, so rect must be given
        /// in diagram coordinates.
        /// </summary>
        public bool HitTest(Rect rect)
        {
            return PenStrokeOrigin.HitTest(rect, 1);
        }

        /// <summary>
        /// Tests against PenStrokeOrigin, passing r as the hit diameter.
        /// </summary>
        public bool HitTest(Point p, double r)
        {
            return PenStrokeOrigin.HitTest(p, r);
        }

        /// <summary>
        /// Returns the parts of PenStrokeOrigin left outside rect, in the same diagram coordinates,
        /// or an empty collection when there is no origin stroke.
        /// </summary>
        public StrokeCollection GetEraseResult(Rect rect)
        {
            if (PenStrokeOrigin != null)
            {
                return PenStrokeOrigin.GetEraseResult(rect); 
            }
            return new StrokeCollection(); 
        }

        protected override void LoadFromXml(XmlElement xmlElement, XmlPersistContext context)
        {
            base.LoadFromXml(xmlElement, context);
            PenColor = context.ReadColor("PenColor", xmlElement);
            PenWidth = context.ReadDouble("PenWidth", xmlElement);
            string pp = context.ReadString("PenPath", xmlElement);
            // PenStroke is restored from the file and PenStrokeOrigin is rebuilt from it and the
            // node position; OrginStroke is not set.
            UpdateStroke(pp);
            if (PenStroke != null)
            {
                // A saved point (10,5) on a node whose bounds start at (140,85) becomes (150,90).
                Stroke restored = PenStroke.Clone();
                for (int i = 0; i < restored.StylusPoints.Count; i++)
                {
                    restored.StylusPoints[i] = new StylusPoint(PenStroke.StylusPoints[i].X + GetBounds().X, PenStroke.StylusPoints[i].Y + GetBounds().Y);
                }
                _penStrokeOrigin = restored;
            }
        }


        /// <summary>
        /// Stores the color, the width and the node-relative PenPath; LoadFromXml adds the node
        /// position read by the base class back to each point.
        /// </summary>
        protected override void SaveToXml(XmlElement xmlElement, XmlPersistContext context)
        {
            base.SaveToXml(xmlElement, context);
            context.WriteColor(PenColor, "PenColor", xmlElement);
            context.WriteDouble(PenWidth, "PenWidth", xmlElement);
            context.WriteString(PenPath, "PenPath", xmlElement); 
        }

        /// <summary>
        /// Unscaled reference shape that UpdateModify scales into PenStroke.
        /// </summary>
        public Stroke OrginStroke
        {
            get
            {
                return _orginStroke;
            }
            set
            {
                _orginStroke = value;
            }
        }

        protected override void StartModify(Point org, int handle, InteractionState ist)
        {
            base.StartModify(org, handle, ist);

            // Sizes and OrginStroke are captured only when not yet set, so every resize is
            // measured from the first one.
            if (ist.AdjustmentHandle >= 0 && ist.AdjustmentHandle <= 3)
            {
                if (!_origHeight.HasValue)
                    _origHeight = GetHeight();

                if (!_origWidth.HasValue)
                    _origWidth = GetWidth();

                // A node without a reference shape, such as one just loaded, takes a copy of its
                // current PenStroke.
                if (OrginStroke == null)
                    OrginStroke = PenStroke.Clone();
            }
        }

        protected override void CompleteModify(Point end,  InteractionState ist)
        {
            base.CompleteModify(end, ist);
 
            if (ist.AdjustmentHandle >= 0 && ist.AdjustmentHandle <= 3)
            {
                for (int i = 0; i < PenStrokeOrigin.StylusPoints.Count; i++)
                {
                    // Writes the resized points back into diagram space so hit testing and erasing
                    // match the resized line.
                    PenStrokeOrigin.StylusPoints[i] = new StylusPoint(PenStroke.StylusPoints[i].X + GetBounds().X, PenStroke.StylusPoints[i].Y + GetBounds().Y);
                }
 
                _orgiscaley = _scaley;
                _orgiscalex = _scalex; 
            }
 
        }
    }
}
