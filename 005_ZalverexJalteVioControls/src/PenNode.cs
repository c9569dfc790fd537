/*
 * Keeps a freehand pen stroke as a diagram node, built point by point while the user drags and
 * snapped to the top edge of a ruler node if the canvas holds one. Three strokes share the work:
 * PenStrokeOrigin holds canvas positions turned by the node's rotation and serves hit testing and
 * erasing, PenStroke holds the same points offset from the bounds' top-left corner and is what
 * Draw renders, and OrginStroke holds unrotated canvas positions used as the reference when
 * resizing. The create overrides grow all three strokes and keep the node bounds equal to the
 * canvas stroke's bounds. The modify overrides rescale PenStroke from OrginStroke during a resize
 * and, when an edit completes, rebuild PenStrokeOrigin from PenStroke, the bounds and the
 * rotation. XML persistence saves only the relative points and the pen settings, and rebuilds the
 * canvas-space strokes from the loaded bounds.
 */
using MindFusion.Diagramming.Wpf;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Media;
using System.Xml;

namespace Zalverex.JalteVio.Controls 
{
    [Serializable]
    public class PenNode : DiagramNode
    {
        /// <summary>
        /// 手写笔宽度
        /// </summary>
        private double _penWidth = 5.0;

        /// <summary>
        /// Setting this also replaces PenStroke with a copy whose points are offset from this
        /// stroke's bounds. For example, if the bounds start at (10,20), the point (30,50) becomes
        /// (20,30) in PenStroke.
        /// </summary>
        public Stroke PenStrokeOrigin
        {
            get
            {
                return _penStrokeOrigin;
            }
            set
            {
                _penStrokeOrigin = value;
                // The copy starts with the same point count, so each index below has a matching
                // point in the origin stroke.
                PenStroke = _penStrokeOrigin.Clone();
                for (int i = 0; i < PenStroke.StylusPoints.Count; i++)
                {
                    PenStroke.StylusPoints[i] =
                                new StylusPoint(PenStrokeOrigin.StylusPoints[i].X - PenStrokeOrigin.GetBounds().X, PenStrokeOrigin.StylusPoints[i].Y - PenStrokeOrigin.GetBounds().Y);
                }
            }
        }

        /// <summary>
        /// Points here are relative to the node's top-left corner, so drawing them inside the node
        /// places the ink correctly whatever the node's position.
        /// </summary>
        public Stroke PenStroke
        {
            get { return _penStroke; }
            set
            {
                _penStroke = value;
            }
        }

        /// <summary>
        /// The setter also copies the width into the node's StrokeThickness, so the two stay equal.
        /// </summary>
        public double PenWidth
        {
            get
            {
                return _penWidth;
            }
            set
            {
                _penWidth = value;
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
        /// Read-only view of the node's Opacity; LoadFromXml restores it through Opacity directly.
        /// </summary>
        public double PenOpacity
        {
            get
            {
                return this.Opacity;
            }
        }
        
        #region Private Member
        private Stroke _penStroke;
        private Stroke _penStrokeOrigin;
        /// <summary>
        /// Seed collections for StartCreate; only the parameterless constructor creates them.
        /// </summary>
        private StylusPointCollection _points;
        private StylusPointCollection _pointsOrigin;
        
        /// <summary>
        /// 用于保存手写笔颜色
        /// </summary>
        private Color _penColor = Colors.Black;
        #endregion

        #region Scale
        /// <summary>
        /// Ratio of the current size to the size recorded at the first resize, updated while a
        /// resize handle is dragged.
        /// </summary>
        private double _scalex = 1;
        private double _scaley = 1;
        private double _orgiscalex = 1.0;
        private double _orgiscaley = 1.0;

        //用于动态计算图形的宽高比
        private Stroke _orginStroke;
        /// <summary>
        /// Filled once by the first resize and never reset, so every later scale is measured
        /// against that size and the unscaled OrginStroke.
        /// </summary>
        private double? _origWidth;
        private double? _origHeight;
        #endregion

        #region Constructor
        /// <summary>
        /// Used when the diagram creates the node interactively; StartCreate adds the first point
        /// to these collections.
        /// </summary>
        public PenNode()
        {
            _points = new StylusPointCollection();
            _pointsOrigin = new StylusPointCollection();
        }
        
        /// <summary>
        /// test method
        /// </summary>
        /// <param name="stroke"></param>
        public PenNode(Stroke stroke)
        {
            // The setter also derives PenStroke from this stroke.
            PenStrokeOrigin = stroke;
            // A clone, so later changes to PenStrokeOrigin do not move the resize reference.
            OrginStroke = stroke.Clone();
        }
        /// <summary>
        /// test method
        /// </summary>
        /// <param name="stroke"></param>
        /// <param name="penwidth"></param>
        /// <param name="pencolor"></param>
        public PenNode(Stroke stroke, double penwidth, Color pencolor)
        {
            // PenWidth goes through its setter so StrokeThickness follows; the color is written to
            // the field.
            PenWidth = penwidth;
            this._penColor = pencolor;
            PenStrokeOrigin = stroke;
            OrginStroke = stroke.Clone();
        }
        #endregion

        #region For Create
        private QCanvas qCanvas;
        private bool isRuler = false;
        /// <summary>
        /// First ruler node found on the canvas, set by GetRulerRect together with isRuler.
        /// </summary>
        private QRulerNode rulerNode;
        private double angle;
        /// <summary>
        /// Points along the ruler's top edge, built once per stroke in StartCreate and reused by
        /// every snapping test.
        /// </summary>
        private StylusPointCollection rulerPoints;

        protected override void StartCreate(Point org)
        {
            base.StartCreate(org);
            qCanvas = Parent as QCanvas;
            GetRulerRect();
            Point originP = org;
            if (isRuler)
            {

                // The ruler captures the mouse while the stroke snaps to it. CompleteCreate releases
                // the capture, or it is released here when snapping is turned off.
                rulerNode.CaptureMouse();

                angle = rulerNode.RotationAngle;

                rulerPoints = GetRulerPoints();

                // The start point is projected onto the line through the ruler's first edge point
                // at the ruler's angle.
                org = ConvertToRulerPoint(rulerPoints[0].ToPoint(), org);
                // A projection that falls outside the edge's extent turns snapping off for this
                // whole stroke, and the raw start point is used instead.
                if (!IsOnRulerPoints(org))
                {
                    isRuler = false;
                    rulerNode.ReleaseMouseCapture();
                    org = originP;
                }
            }
            // Both seed collections receive the same first point in canvas coordinates.
            this._points.Add(new StylusPoint(org.X, org.Y));
            this._pointsOrigin.Add(new StylusPoint(org.X, org.Y));
            PenStroke = new Stroke(_points);
            // The setter replaces the PenStroke just assigned with a copy of this one-point
            // stroke, offset to its own bounds.
            PenStrokeOrigin = new Stroke(_pointsOrigin);

            StylusPointCollection strokePoints = new StylusPointCollection();
            strokePoints.Add(new StylusPoint(org.X, org.Y));
            // A separate collection, so OrginStroke grows independently of the other two strokes.
            OrginStroke = new Stroke(strokePoints);
        }

        /// <summary>
        /// Each new point goes into the canvas strokes first, because the relative points depend on
        /// the canvas stroke's bounds after it grows.
        /// </summary>
        protected override void UpdateCreate(Point current)
        {
            base.UpdateCreate(current);
            if (isRuler)
            {
                current = ConvertToRulerPoint(rulerPoints[0].ToPoint(), current);
                // With snapping on, points whose projection falls off the edge are dropped and the
                // stroke does not grow.
                if (IsOnRulerPoints(current))
                {
                    PenStrokeOrigin.StylusPoints.Add(new StylusPoint(current.X, current.Y));
                    OrginStroke.StylusPoints.Add(new StylusPoint(current.X, current.Y));
                    // Adding a point to the left of or above the stroke moves the bounds, so every
                    // earlier relative point is recomputed. For example, if the bounds' X moves
                    // from 10 to 5, a point at canvas X 10 changes from relative 0 to 5.
                    for (int i = 0; i < PenStroke.StylusPoints.Count; i++)
                    {
                        PenStroke.StylusPoints[i] =
                            new StylusPoint(PenStrokeOrigin.StylusPoints[i].X - PenStrokeOrigin.GetBounds().X, PenStrokeOrigin.StylusPoints[i].Y - PenStrokeOrigin.GetBounds().Y);

                    }
                    // The new point is converted only after it joined PenStrokeOrigin, so the
                    // bounds used already include it.
                    PenStroke.StylusPoints.Add(ConvertCoordinatesToNodeCoordinates(current));
                }
            }
            else
            {
                PenStrokeOrigin.StylusPoints.Add(new StylusPoint(current.X, current.Y));
                OrginStroke.StylusPoints.Add(new StylusPoint(current.X, current.Y));
                for (int i = 0; i < PenStroke.StylusPoints.Count; i++)
                {
                    PenStroke.StylusPoints[i] =
                        new StylusPoint(PenStrokeOrigin.StylusPoints[i].X - PenStrokeOrigin.GetBounds().X, PenStrokeOrigin.StylusPoints[i].Y - PenStrokeOrigin.GetBounds().Y);

                }
                PenStroke.StylusPoints.Add(ConvertCoordinatesToNodeCoordinates(current));
            }
            // The node's bounds follow the canvas stroke on every move, so the relative points and
            // the node stay aligned.
            SetBounds(PenStrokeOrigin.GetBounds(), false, false);
        }

        /// <summary>
        /// Adds the release point the same way as UpdateCreate, then gives up the ruler's mouse
        /// capture taken in StartCreate.
        /// </summary>
        protected override void CompleteCreate(Point end)
        {
            base.CompleteCreate(end);
            if (isRuler)
            {

                end = ConvertToRulerPoint(rulerPoints[0].ToPoint(), end);
                if (IsOnRulerPoints(end))
                {
                    PenStrokeOrigin.StylusPoints.Add(new StylusPoint(end.X, end.Y));
                    OrginStroke.StylusPoints.Add(new StylusPoint(end.X, end.Y));
                    PenStroke.StylusPoints.Add(ConvertCoordinatesToNodeCoordinates(end));
                }
                rulerNode.ReleaseMouseCapture();
            }
            else
            {
                PenStrokeOrigin.StylusPoints.Add(new StylusPoint(end.X, end.Y));
                OrginStroke.StylusPoints.Add(new StylusPoint(end.X, end.Y));
                PenStroke.StylusPoints.Add(ConvertCoordinatesToNodeCoordinates(end));
            }
            SetBounds(PenStrokeOrigin.GetBounds(), false, false);
            // Links are turned off so a finished pen stroke cannot be connected to other nodes.
            AllowIncomingLinks = false;
            AllowOutgoingLinks = false;
        }

        /// <summary>
        /// Creation is accepted at any point and in any interaction state.
        /// </summary>
        protected override bool AllowCreate(Point current, InteractionState ist)
        {
            return true;
            
        }
        #endregion

        #region Scale

        public double ScaleX
        {
            get
            {
                return _scalex;
            }
        }

        public double ScaleY
        {
            get
            {
                return _scaley;
            }
        }

        /// <summary>
        /// Canvas points without rotation or scaling; UpdateModify takes each point's offset from
        /// this stroke's bounds as the unscaled shape.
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

            // Check whether the user grabbed one of the middle handles
            if ((ist.AdjustmentHandle >= 0) && (ist.AdjustmentHandle <= 3))
            {
                // Only the first resize records the size; later resizes keep scaling against it.
                if (!_origHeight.HasValue)
                    _origHeight = GetHeight();

                if (!_origWidth.HasValue)
                    _origWidth = GetWidth();
            }
        }

        /// <summary>
        /// 编辑时双指变化红框大小
        /// </summary>
        /// <param name="current"></param>
        /// <param name="ist"></param>
        protected override void UpdateModify(Point current, InteractionState ist)
        {
            base.UpdateModify(current, ist);

            // Check whether the user grabbed one of the middle handles
            if ((ist.AdjustmentHandle >= 0) && (ist.AdjustmentHandle <= 3))
            {
                // Compute the new scale factors according to the middle handle's position
                //实时动态改变画笔大小
                double width = GetWidth();
                double height = GetHeight();
                // For example, an original width of 100 dragged to 150 gives a horizontal scale of
                // 1.5.
                _scalex = width / _origWidth.Value;
                _scaley = height / _origHeight.Value;

                // Debug has an empty body, so these calls only format strings.
                var type = UIElement == null ? "empty" : UIElement.GetType().ToString();

                Debug(string.Format("UIElement is null :{0}", type));
                Debug(string.Format("Diagram X/Y:{0}", StrokeThickness));
                Debug(string.Format("ScaleXY:{0}/{1}", _scalex, _scaley));
                Matrix matrix;
                matrix = new Matrix();
                matrix.Scale(_scalex, _scaley);
                Debug(string.Format("W/H:{0}/{1}", width, height));

                // Each relative point is rebuilt from the unscaled reference rather than from its
                // current value, so repeated updates do not compound. With a scale of 1.5 by 1, an
                // offset of (40,10) becomes (60,15). The loop relies on PenStroke and OrginStroke
                // having the same point count.
                for (int i = 0; i < PenStroke.StylusPoints.Count; i++)
                {
                    Point newp = matrix.Transform(new Point(OrginStroke.StylusPoints[i].X - OrginStroke.GetBounds().X, OrginStroke.StylusPoints[i].Y - OrginStroke.GetBounds().Y));
                    PenStroke.StylusPoints[i] = new StylusPoint(newp.X, newp.Y);
                }
            }
        }
        /// <summary>
        /// 编辑后更新整个diagramnode的数据在这里进行
        /// 定制diagramnode 编辑结果放在这里
        /// </summary>
        /// <param name="end"></param>
        /// <param name="ist"></param>
        protected override void CompleteModify(Point end, InteractionState ist)
        {
            base.CompleteModify(end, ist);

            // Check whether the user grabbed one of the middle handles
            if ((ist.AdjustmentHandle >= 0) && (ist.AdjustmentHandle <= 3))
            {
                //此结果直接影响鼠标缩放后笔迹大小
                Rect bounds = GetBounds();
                // PenStrokeOrigin must be kept in sync here because hit testing and erasing read
                // it, not the drawn PenStroke.
                for (int i = 0; i < PenStrokeOrigin.StylusPoints.Count; i++)
                {
                    // Rebuilds the canvas points from the scaled relative points and the node
                    // bounds, so the stroke stays where it is drawn.
                    Point newp = RotatePointAt(new Point(PenStroke.StylusPoints[i].X + bounds.X, PenStroke.StylusPoints[i].Y + bounds.Y), GetCenter(), RotationAngle);
                    PenStrokeOrigin.StylusPoints[i] =
                        new StylusPoint(newp.X, newp.Y);
                }
                // Records the scale reached by this resize.
                _orgiscaley = _scaley;
                _orgiscalex = _scalex;
            }
            //当收入合编辑旋转操作，就更新图型的点的位置，可以解决手写体在旋转时位置不正确bug
            if (ist.AdjustmentHandle == 9)
            {
                
                // After a rotation the canvas points are rebuilt from the unrotated relative
                // points, the bounds and the new angle.
                for (int j=0;j< PenStrokeOrigin.StylusPoints.Count;j++)
                {
                    Matrix matrix;
                    matrix = new Matrix();
                    double angle = 0.0;
                    // A negative angle is turned into its positive equivalent: -30 becomes 330,
                    // which gives the same rotation.
                    if (RotationAngle < 0)
                    {
                         angle = 360 + RotationAngle;
                    }
                    else
                    {
                         angle = RotationAngle;
                    }
                    matrix.RotateAt(angle, GetCenter().X, GetCenter().Y);
                    // Relative point plus the bounds' top-left gives the unrotated canvas
                    // position, which is then turned about the node's center.
                    Point newp = matrix.Transform(new Point(PenStroke.StylusPoints[j].X + GetBounds().X, PenStroke.StylusPoints[j].Y + GetBounds().Y));
                    PenStrokeOrigin.StylusPoints[j] = new StylusPoint(newp.X, newp.Y);
                    Debug(string.Format("RotateAngle:{0}",RotationAngle));
                }
            }
            //当收入合编辑移动操作，就更新图型的点的位置，可以解决手写体在位置时位置不正确bug
            if (ist.AdjustmentHandle == 8)
            {
                // After a move each canvas point is shifted by the node's VisualOffset.
                for (int j = 0; j < PenStrokeOrigin.StylusPoints.Count; j++)
                {
                    Matrix matrix;
                    matrix = new Matrix();
                    matrix.Translate(VisualOffset.X, VisualOffset.Y);
                    Point newp = matrix.Transform(new Point(PenStrokeOrigin.StylusPoints[j].X, PenStrokeOrigin.StylusPoints[j].Y));
                    PenStrokeOrigin.StylusPoints[j] = new StylusPoint(newp.X, newp.Y);
                }
            }
        }

        /// <summary>
        /// Must be called after the point joined PenStrokeOrigin, so the subtracted bounds already
        /// include it.
        /// </summary>
        private StylusPoint ConvertCoordinatesToNodeCoordinates(Point pt)
        {
            return new StylusPoint(pt.X - PenStrokeOrigin.GetBounds().X, pt.Y - PenStrokeOrigin.GetBounds().Y);
        }
        #endregion

        /// <summary>
        /// Intentionally empty; the diagnostic calls in this class produce no output.
        /// </summary>
        private void Debug(string str)
        {
        }

        /// <summary>
        /// 在diagram上画出笔迹
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="options"></param>
        public override void Draw(DrawingContext graphics, MindFusion.Diagramming.Wpf.RenderOptions options)
        {
           
            if (PenStroke == null)
            {
                return;
            }
            // A clone, so overriding width, color and pressure for drawing leaves the stroke's own
            // attributes unchanged.
            DrawingAttributes penAttributes = PenStroke.DrawingAttributes.Clone();
            // Ignoring pressure keeps the line at PenWidth even where stylus pressure varies.
            penAttributes.IgnorePressure = true;
            penAttributes.Height = PenWidth;
            penAttributes.Width = PenWidth;
            penAttributes.Color = PenColor;

            PenStroke.Draw(graphics, penAttributes);

            Rect rect = GetBounds();
            Point start = rect.Location;
            // Keeps the node at least PenWidth plus 7 in each dimension, so a straight horizontal
            // or vertical stroke still has a selectable box. With PenWidth 5, a height of 0
            // becomes 12.
            if (rect.Height < PenWidth + 7)
            {
                SetBounds(new Rect(start, new Size(rect.Width, PenWidth + 7)), false, false);
            }
            if (rect.Width < PenWidth + 7)
            {
                SetBounds(new Rect(start, new Size(PenWidth + 7, rect.Height)), false, false);
            }
        }

        /// <summary>
        /// 获得外界传进来的节点数据
        /// </summary>
        /// <returns></returns>
        private string GetPenPath()
        {
            // Builds "x,y,x,y" from the relative points; points (1.5,2) and (3,4) give
            // "1.5,2,3,4".
            StringBuilder sb = new StringBuilder();

            if (PenStroke != null)
            {
                foreach (var item in PenStroke.StylusPoints)
                {

                    // Invariant culture keeps the decimal point a period, matching the parsing in
                    // UpdateStroke.
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0},{1},",
                        item.X, item.Y);
                }
            }
            if (sb.Length > 0)
            {
                // Removes the comma after the last value; an empty or missing stroke yields an
                // empty string.
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }
        /// <summary>
        /// 手写笔迹路径关联属性
        /// </summary>
        public string PenPath
        {
            get
            {
                return GetPenPath();
            }
        }

        /// <summary>
        /// Parses the text written by GetPenPath back into PenStroke, two values per point. It
        /// expects an even count of values.
        /// </summary>
        public void UpdateStroke(string data)
        {
            StylusPointCollection points = new StylusPointCollection();
            // Empty entries are dropped, so doubled or trailing commas do not shift the pairing.
            string[] strPoints = data.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < strPoints.Length; i += 2)
            {
                points.Add(new StylusPoint(double.Parse(strPoints[i],CultureInfo.InvariantCulture), double.Parse(strPoints[i + 1],CultureInfo.InvariantCulture)));
            }
            // Text without any points leaves the current PenStroke in place.
            if (points.Count>0)
            {
                PenStroke = new Stroke(points);
            }
        }

        #region Erase
        /// <summary>
        /// 点中涂抹测试
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        public bool HitTest(Rect rect)
        {
            //注意，测试时要使用原始点集
            return PenStrokeOrigin.HitTest(rect, 1);
        }

        /// <summary>
        /// Stroke.HitTest treats the second value as the diameter of the area around the point.
        /// </summary>
        public bool HitTest(Point point, double r)
        {
            return PenStrokeOrigin.HitTest(point, r);
        }

        /// <summary>
        /// Returns what remains of the canvas stroke after removing the part inside the rectangle;
        /// without a stroke the result is empty.
        /// </summary>
        public StrokeCollection GetEraseResult(Rect rc)
        {
            if (PenStrokeOrigin != null)
                return PenStrokeOrigin.GetEraseResult(rc);
            else
                return new StrokeCollection();
        }
        #endregion

        #region XML
        /// <summary>
        /// Base loading runs first because the rebuild below uses the restored bounds and rotation.
        /// </summary>
        protected override void LoadFromXml(XmlElement xmlElement, XmlPersistContext context)
        {
            base.LoadFromXml(xmlElement, context);
            // PenWidth goes through its setter, so StrokeThickness is restored as well.
            PenColor = context.ReadColor("PenColor", xmlElement);
            PenWidth = context.ReadDouble("PenWidth", xmlElement);
            string data = context.ReadString("PenPath", xmlElement);
            // PenStroke is restored from the saved relative points, and the canvas-space strokes
            // are rebuilt from it and the node bounds.
            UpdateStroke(data);
            // Each saved relative point is moved back to canvas space, and kept both without
            // rotation and turned about the node's center.
            if (PenStroke != null)
            {
                Rect bounds = GetBounds();
                StylusPointCollection canvasPoints = new StylusPointCollection();
                StylusPointCollection rotatedPoints = new StylusPointCollection();
                foreach (StylusPoint item in PenStroke.StylusPoints)
                {
                    Point p = new Point(item.X + bounds.X, item.Y + bounds.Y);
                    canvasPoints.Add(new StylusPoint(p.X, p.Y));
                    Point r = RotatePointAt(p, GetCenter(), RotationAngle);
                    rotatedPoints.Add(new StylusPoint(r.X, r.Y));
                }
                // The unrotated points become the resize reference.
                OrginStroke = new Stroke(canvasPoints);
                // Written to the field instead of the property, because the property's setter
                // would replace the loaded PenStroke with a copy derived from the rotated points.
                _penStrokeOrigin = new Stroke(rotatedPoints);
            }
            Opacity = context.ReadDouble("PenOpacity", xmlElement);
        }

        /// <summary>
        /// The key names must match those read in LoadFromXml.
        /// </summary>
        protected override void SaveToXml(XmlElement xmlElement, XmlPersistContext context)
        {
            base.SaveToXml(xmlElement, context);
            context.WriteColor(PenColor, "PenColor", xmlElement);
            context.WriteDouble(PenWidth, "PenWidth", xmlElement);
            context.WriteDouble(PenOpacity, "PenOpacity", xmlElement);
            // PenPath holds only points relative to the node, so positions depend on the bounds
            // saved by the base class.
            context.WriteString(PenPath, "PenPath", xmlElement);
        }
        #endregion

        #region Ruler
        /// <summary>
        /// Takes the first ruler node on the canvas and returns its bounds; without one it clears
        /// isRuler and returns an empty rectangle.
        /// </summary>
        private Rect GetRulerRect()
        {
            Rect rect = new Rect(new Size(0, 0));
            foreach (DiagramNode node in qCanvas.Nodes)
            {
                if (node is QRulerNode)
                {
                    rulerNode = node as QRulerNode;
                    rect = node.GetBounds();
                    isRuler = true;
                    return rect;

                }
            }
            isRuler = false;
            return rect;
        }

        /// <summary>
        /// Samples the ruler's top edge once per unit from left to right, then turns each sample
        /// about the ruler's center by the ruler's angle. A top-left of (100,50) and width 300
        /// gives 300 points with X from 100 to 399 before rotation.
        /// </summary>
        private StylusPointCollection GetRulerPoints()
        {
            StylusPointCollection points = new StylusPointCollection();
            // Calls GetRulerRect again, which sets rulerNode and isRuler once more.
            Rect rulerRect = GetRulerRect();
            Point topleft = rulerRect.TopLeft;
            Point topright = rulerRect.TopRight;
            for (double i = topleft.X; i < topright.X; i++)
            {
                Point newLine = RotatePointAt(new Point(i, topleft.Y), rulerNode.GetCenter(), angle);
                points.Add(new StylusPoint(newLine.X, newLine.Y));

            }
            return points;
        }
        /// <summary>
        /// 将触摸点转换为直线上垂点
        /// </summary>
        /// <param name="startP"></param>
        /// <param name="currentP"></param>
        /// <returns></returns>
        private Point ConvertToRulerPoint(Point startP, Point currentP)
        {

            // Returns the foot of the perpendicular from the touch point onto the line through
            // startP at the ruler's angle.
            double radian = (angle * Math.PI) / 180;
            // This is the angle of the touch point as seen from the ruler's first edge point.
            // Screen Y grows downward, so the Y difference is taken as start minus current. Atan2
            // keeps the quadrant of the touch point.
            double gamma = Math.Atan2(startP.Y - currentP.Y, currentP.X - startP.X);
            Point endP;
            endP = new Point();
            // At 0 or 180 degrees the line is horizontal and the tangent below would be zero, so
            // the projection keeps the touch X and the start Y. From (100,50), a touch at (130,70)
            // gives (130,50).
            if (angle == 0 || angle == 180)
            {
                endP.Y = startP.Y;
                endP.X = currentP.X;
            }
            else
            {
                // The distance from start to touch times the cosine of the angle between them is
                // the length along the line; times the sine of the ruler's angle it gives the
                // vertical offset.
                endP.Y = startP.Y + Math.Sin(radian) * Math.Sqrt((currentP.Y - startP.Y) * (currentP.Y - startP.Y) + (currentP.X - startP.X) * (currentP.X - startP.X)) * (Math.Cos(radian + gamma));
                // The horizontal offset follows from the vertical one through the line's slope.
                endP.X = startP.X + (endP.Y - startP.Y) / Math.Tan(radian);
            }
            return endP;
        }
        /// <summary>
        /// 围绕一点画直线
        /// </summary>
        /// <param name="point"></param>
        /// <param name="pivot"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        private Point RotatePointAt(Point point, Point pivot, double angle)
        {
            // A positive angle turns clockwise on screen: (10,0) about (0,0) by 90 becomes (0,10).
            Matrix matrix;
            matrix = new Matrix();
            matrix.RotateAt(angle, pivot.X, pivot.Y);
            return matrix.Transform(point);
        }
        /// <summary>
        /// 判断点是否在直线上
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private bool IsOnRulerPoints(Point point)
        {
            Stroke stroke = new Stroke(rulerPoints);
            // The point was already projected onto the edge line, so containment in this
            // axis-aligned box in effect checks whether it lies within the edge's length.
            return stroke.GetBounds().Contains(point);
        }
        #endregion
    }
}
