/*
 * Draws a freehand pen line as a row of image-textured dabs, spaced one pen width apart.
 * StartCreate seeds the path, and UpdateCreate and CompleteCreate walk from the last dab toward
 * the pointer, adding a dab every PenWidth units. Each dab is kept twice: once in diagram
 * coordinates (_originalStroke, _originalPenStrokes) and once as an offset from the top-left of
 * the path's bounds (_penStroke, _penStrokes). Draw paints the offset copies, and SetBounds places
 * the node over the path. Only the offset path is saved, as comma-separated pairs, and
 * UpdateStroke rebuilds the dabs from it on load.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Text;
using MindFusion.Diagramming;
using MindFusion.Diagramming.Wpf;
using System.Xml;
using System.Windows;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows.Input;
using System.Globalization;
using System.Windows.Controls;

namespace Zalverex.JalteVio.Controls
{
    public class TexturePenNode : DiagramNode
    {
        StylusPointCollection _point;
        StylusPointCollection _penstrokepoints;
        DrawingAttributes _drawingAttributes;
        /// <summary>
        /// previewPoint is the last dab placed, or the start point. Distance is measured from it on
        /// each call, so a leftover shorter than PenWidth carries over to the next move.
        /// </summary>
        private Point previewPoint;
        private Point currentPoint;
        private Stroke _originalStroke;
        private Stroke _penStroke;
        private double distance;
        StrokeCollection _penStrokes;
        StrokeCollection _originalPenStrokes;
        public StrokeCollection PenOriginalStrokes
        {
            get { return _originalPenStrokes; }
        }
        public Stroke PenOriginPointStroke
        {
            get { return _originalStroke; }
        }
        public Stroke PenPointStroke
        {
            get { return _penStroke; }
            set { _penStroke = value; }
        }
        public StrokeCollection PenStrokes
        {
            get { return _penStrokes; }
            set { _penStrokes = value; }
        }
        public double PenWidth { get; set; }
        public string FillStrokeImage { get; set; }
        #region Constructors
        /// <summary>
        /// PenWidth sets both the dab size and the spacing between dabs; the shorter constructors
        /// default to 20 and a null image.
        /// </summary>
        public TexturePenNode(string image, double penwidth)
        {
            PenWidth = penwidth;
            FillStrokeImage = image;
            _point = new StylusPointCollection();
            _penstrokepoints = new StylusPointCollection();
            _drawingAttributes = new DrawingAttributes 
            { 
                IgnorePressure = true, Width = PenWidth, Height = PenWidth                
            };
        }
        public TexturePenNode(string image)
            : this(image, 20.0)
        {
        }
        public TexturePenNode() : this(null)
        {
        }
        #endregion
        protected override void StartCreate(Point org)
        {
            base.StartCreate(org);
            previewPoint = org;
             _penStrokes = new StrokeCollection();
            _originalPenStrokes = new StrokeCollection( );
            // The offset path starts at 0,0 and the diagram path starts at org, so index j in one
            // always matches index j in the other.
            _penstrokepoints.Add((new StylusPoint(0, 0)));
            _point.Add((new StylusPoint(org.X, org.Y)));
            _penStroke = new TextureStroke(_penstrokepoints,FillStrokeImage,PenWidth); 
            _originalStroke = new TextureStroke(_point,FillStrokeImage,PenWidth);  
        }

        protected override void UpdateCreate(Point current)
        {
            base.UpdateCreate(current);
            currentPoint = current;
            
            // Inside the loop, distance is decremented rather than recomputed; each step lies on
            // the line toward current, so the two stay equal.
            distance = Math.Sqrt(Math.Pow(currentPoint.X - previewPoint.X, 2) + Math.Pow(currentPoint.Y - previewPoint.Y, 2));
            while (distance >= PenWidth)
            {
                // Steps PenWidth along the line toward current. The angle from the vertical is
                // atan(|dx|/|dy|); sin gives the x part, cos gives the y part, and each is signed
                // by direction. For previewPoint 0,0, current 30,40 and PenWidth 20: distance is
                // 50, sin is 0.6 and cos is 0.8, so dabs land at 12,16 and then 24,32, leaving 10
                // for the next call. When dy is 0 the division gives infinity, atan gives a right
                // angle, and the step is purely horizontal.
                double pointx = PenWidth * Math.Sin(Math.Atan(Math.Abs(currentPoint.X - previewPoint.X) / Math.Abs(currentPoint.Y - previewPoint.Y))) * (currentPoint.X > previewPoint.X ? 1 : -1) + previewPoint.X;
                double pointy = PenWidth * Math.Cos(Math.Atan(Math.Abs(currentPoint.X - previewPoint.X) / Math.Abs(currentPoint.Y - previewPoint.Y))) * (currentPoint.Y > previewPoint.Y ? 1 : -1) + previewPoint.Y;
                distance -= PenWidth;
                previewPoint = new Point(pointx, pointy);

                // Each new dab goes into both diagram-space collections before the offsets are
                // redone, because adding it can move the bounds' top-left.
                _originalStroke.StylusPoints.Add(new StylusPoint(pointx, pointy));
                StylusPointCollection stroke = new StylusPointCollection();
                stroke.Add(new StylusPoint(pointx, pointy));
                _originalPenStrokes.Add(new TextureStroke(stroke, FillStrokeImage, PenWidth));
                // A dab to the left of or above the path moves the bounds, so each earlier offset
                // dab is recomputed from its diagram-space twin at the same index. This relies on
                // _penStrokes and _originalPenStrokes having equal counts.
                for (int i = 0; i < _penStrokes.Count; i++)
                {
                    for (int j = 0; j < _penStrokes[i].StylusPoints.Count; j++)
                    {
                        _penStrokes[i].StylusPoints[j] = new StylusPoint(
                            _originalPenStrokes[i].StylusPoints[j].X - _originalStroke.GetBounds().X,
                             _originalPenStrokes[i].StylusPoints[j].Y - _originalStroke.GetBounds().Y
                            );
                    }
                }
                StylusPointCollection stroke1 = new StylusPointCollection();
                stroke1.Add(new StylusPoint(pointx - _originalStroke.GetBounds().X, pointy- _originalStroke.GetBounds().Y));
                // The point is appended first so that both paths have the same count; then every
                // offset point is rewritten from _originalStroke.
                _penStroke.StylusPoints.Add(new StylusPoint(pointx, pointy));
                for (int j = 0; j < _penStroke.StylusPoints.Count; j++)
                {
                    _penStroke.StylusPoints[j] = new StylusPoint(
                        _originalStroke.StylusPoints[j].X - _originalStroke.GetBounds().X,
                        _originalStroke.StylusPoints[j].Y - _originalStroke.GetBounds().Y
                        );
                }

                 // Added after the loop above, because stroke1 was already computed against the
                 // current bounds.
                 _penStrokes.Add(new TextureStroke(stroke1, FillStrokeImage, PenWidth));              
            }
            
            // The node's box is the bounds of the diagram-space path, which is what all the
            // offsets above are measured from.
            SetBounds(_originalStroke.GetBounds(), false, false);
           

        }

        /// <summary>
        /// Runs the same stepping as UpdateCreate once more for the release point, so the path ends
        /// within one PenWidth of it.
        /// </summary>
        protected override void CompleteCreate(Point end)
        {
            base.CompleteCreate(end);
            currentPoint = end;
            distance = Math.Sqrt(Math.Pow(currentPoint.X - previewPoint.X, 2) + Math.Pow(currentPoint.Y - previewPoint.Y, 2));
            while (distance >= PenWidth)
            {
                double pointx = PenWidth*Math.Sin(Math.Atan(Math.Abs(currentPoint.X - previewPoint.X) / Math.Abs(currentPoint.Y - previewPoint.Y))) * (currentPoint.X > previewPoint.X ? 1 : -1) + previewPoint.X;
                double pointy =  PenWidth*Math.Cos(Math.Atan(Math.Abs(currentPoint.X - previewPoint.X) / Math.Abs(currentPoint.Y - previewPoint.Y))) * (currentPoint.Y > previewPoint.Y ? 1 : -1) + previewPoint.Y;
                distance -= PenWidth;
                previewPoint = new Point(pointx, pointy);

                _originalStroke.StylusPoints.Add(new StylusPoint(pointx, pointy));
                StylusPointCollection stroke = new StylusPointCollection();
                stroke.Add(new StylusPoint(pointx, pointy));
                _originalPenStrokes.Add(new TextureStroke(stroke, FillStrokeImage, PenWidth));


                for (int i = 0; i < _penStrokes.Count; i++)
                {
                    for (int j = 0; j < _penStrokes[i].StylusPoints.Count; j++)
                    {
                        _penStrokes[i].StylusPoints[j] = new StylusPoint(
                            _originalPenStrokes[i].StylusPoints[j].X -_originalStroke.GetBounds().X ,
                             _originalPenStrokes[i].StylusPoints[j].Y - _originalStroke.GetBounds().Y
                            );
                    }
                }
                StylusPointCollection stroke1 = new StylusPointCollection();
                stroke1.Add(new StylusPoint(pointx - _originalStroke.GetBounds().X, pointy - _originalStroke.GetBounds().Y));
                _penStroke.StylusPoints.Add(new StylusPoint(pointx, pointy));
                for (int j = 0; j < _penStroke.StylusPoints.Count; j++)
                {
                    _penStroke.StylusPoints[j] = new StylusPoint(
                        _originalStroke.StylusPoints[j].X - _originalStroke.GetBounds().X,
                        _originalStroke.StylusPoints[j].Y - _originalStroke.GetBounds().Y
                        );
                }
                _penStrokes.Add(new TextureStroke(stroke1, FillStrokeImage, PenWidth));

            }
            
            SetBounds(_originalStroke.GetBounds(), false, false);
            
        }

        /// <summary>
        /// Creation is permitted at any point and in any interaction state.
        /// </summary>
        protected override bool AllowCreate(System.Windows.Point current, InteractionState ist)
        {
            return true;
        }

        public override void Draw(DrawingContext graphics, MindFusion.Diagramming.Wpf.RenderOptions options)
        {
            // _penStrokes stays null until StartCreate or UpdateStroke runs; each TextureStroke in
            // it paints itself through its DrawCore.
            if (_penStrokes != null && _penStrokes.Count != 0)
            {
                _penStrokes.Draw(graphics);
            }            
        }
        public StrokeCollection GetEraseResult(Rect rc)
        {
            // Erasing works on the diagram-space path. UpdateStroke does not set _originalStroke,
            // so a node that was only loaded from XML returns an empty collection.
            if (PenOriginPointStroke != null)
            {
                return PenOriginPointStroke.GetEraseResult(rc);
            }
            else
            {
                return new StrokeCollection();
            }
        }
        public string GetPenPath()
        {
            StringBuilder pathstr = new StringBuilder();
            if (_penStroke != null)
            {
                // Points are written with invariant culture so the decimal separator is always a
                // dot: 0,0 and 12,16 give "0,0,12,16" once the trailing comma is cut. No stroke,
                // or no points, gives an empty string.
                foreach (StylusPoint sp in _penStroke.StylusPoints)
                {
                    pathstr.AppendFormat(CultureInfo.InvariantCulture, "{0},{1},", sp.X, sp.Y);
                }
                if (pathstr.Length > 0)
                {
                    pathstr.Remove(pathstr.Length - 1, 1);
                }
            }
            return pathstr.ToString();
        }
        public string PenPath
        {
            get
            {
                return GetPenPath();
            }
        }

        protected override void LoadFromXml(System.Xml.XmlElement xmlElement, XmlPersistContext context)
        {
            base.LoadFromXml(xmlElement, context);
            // PenWidth and FillStrokeImage must be read before UpdateStroke, which builds the dabs
            // from them.
            PenWidth = context.ReadDouble("PenWidth", xmlElement);
            FillStrokeImage = context.ReadString("FillStrokeImage", xmlElement);
            string strData = context.ReadString("PenPath", xmlElement);
            UpdateStroke(strData);
        }

        protected override void SaveToXml(System.Xml.XmlElement xmlElement, XmlPersistContext context)
        {
            base.SaveToXml(xmlElement, context);
            context.WriteDouble(PenWidth, "PenWidth", xmlElement);
            context.WriteString(FillStrokeImage, "FillStrokeImage", xmlElement);
            context.WriteString(PenPath, "PenPath", xmlElement);
        }

        public void UpdateStroke(string strData)
        {
            StylusPointCollection pointCollection = new StylusPointCollection();
            // Entries are read as x,y pairs. An odd count throws IndexOutOfRangeException at i +
            // 1, a non-number throws FormatException, and a null string throws on Split.
            string[] pathElements = strData.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < pathElements.Length; i += 2)
            {
                pointCollection.Add(new StylusPoint(Double.Parse(pathElements[i],CultureInfo.InvariantCulture), Double.Parse(pathElements[i + 1], CultureInfo.InvariantCulture)));
            }
            // An empty path leaves the existing strokes untouched. Otherwise the points become a
            // plain Stroke plus one single-point TextureStroke per point; they are already
            // offsets, so no bounds shift is applied.
            if (pointCollection.Count > 0)
            {
                PenPointStroke = new Stroke(pointCollection);
                PenStrokes = new StrokeCollection();
                foreach (StylusPoint sp in PenPointStroke.StylusPoints)
                {
                    StylusPointCollection penstroke = new StylusPointCollection();
                    penstroke.Add(sp);
                    PenStrokes.Add(new TextureStroke(penstroke, FillStrokeImage, PenWidth));
                }

            }
        }
    }
}
