/*
 * A diagram node that draws one of several outline shapes chosen by PenType, with a transparent
 * fill. Each builder makes a Shape from line or arc templates in a 0–100 coordinate box and gives
 * it a fixed string id. On XML load, the saved shape's id is read back and ReSimpleGraphNode
 * reruns the matching builder, so only those fixed ids are rebuilt. LineWidth and LineColor map
 * onto the base stroke. CreatePolygon and CreateSpecialPolygonShape build regular polygons from
 * computed vertices.
 */
using MindFusion.Diagramming.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml;

namespace Zalverex.JalteVio.Controls
{
    [Serializable()]
    public class SimpleGraphNode : ShapeNode, InplaceEditable
    {
        #region InplaceEditable接口

        /// <summary>
        /// Returns a zero-size rectangle at the mouse position as the in-place editing area.
        /// </summary>
        public Rect GetEditRect(Point mousePosition)
        {
            // 设置编辑区域
            return new Rect(mousePosition, new Size(0, 0));
        }

        #endregion

        #region 成员属性

        public double LineWidth
        {
            get { return StrokeThickness; }
            set { StrokeThickness = value; }
        }
        /// <summary>
        /// The getter casts Stroke to SolidColorBrush, so a null Stroke or another brush type makes
        /// it throw; the setter always installs a new solid brush.
        /// </summary>
        public Color LineColor
        {
            get { return ((SolidColorBrush)Stroke).Color; }
            set { Stroke = new SolidColorBrush(value); }
        }

        #endregion

        #region 成员方法

        #region 构造函数

        /// <summary>
        /// Leaves Brush and Shape at the base defaults; LoadFromXml sets them when a node is read
        /// back.
        /// </summary>
        public SimpleGraphNode() { }

        /// <summary>
        /// An unlisted PenType value keeps the base node's shape and only makes the fill
        /// transparent.
        /// </summary>
        public SimpleGraphNode(PenType type)
        {
            Brush = Brushes.Transparent;
            switch (type)
            {
                case PenType.Triangle:
                    CreateTriangle();
                    break;
                case PenType.Square:
                    CreateSquare();
                    break;
                case PenType.Circle:
                    CreateCircle();
                    break;
                case PenType.Pentagon:
                    CreatePantagon();
                    break;
                case PenType.Hexagon:
                    CreateHexagon();
                    break;
                case PenType.FivePointedStar:
                    CreateFivePointedStar();
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region 创建不同形状


        /// <summary>
        /// The four lines run around the full box; the string id given to Shape is what
        /// ReSimpleGraphNode matches on reload.
        /// </summary>
        private void CreateSquare()
        {
            ElementTemplate[] templates = new ElementTemplate[]
            {
                new LineTemplate(0, 0, 100, 0),
                new LineTemplate(100, 0, 100, 100),
                new LineTemplate(100, 100, 0, 100),
                new LineTemplate(0, 100, 0, 0)
             };
            Shape shape = new Shape(templates, null, null, FillRule.Nonzero, "ZalverexSquare");
            Shape = shape;
        }
        private void CreateCircle()
        {
            // A single arc from 0 to 360 degrees over the whole box draws the circle outline.
            ElementTemplate[] templates = new ElementTemplate[]
            {
                new ArcTemplate(0, 0, 100, 100, 0, 360)
            };
            Shape shape = new Shape(templates, null, null, FillRule.EvenOdd, "ZalverexCircle");
            Shape = shape;
        }
        private void CreateTriangle()
        {
            // Apex at the top center, base along the bottom edge.
            ElementTemplate[] templates = new ElementTemplate[]
            {
                new LineTemplate(50, 0, 0, 100),
                new LineTemplate(0, 100, 100, 100),
                new LineTemplate(100, 100, 50, 0)

            };
            Shape shape = new Shape(templates, null, null, FillRule.Nonzero, "ZalverexTriangle");
            Shape = shape;
        }
        //创建五边形
        private void CreatePantagon()
        {
            // Apex at the top center, sides touching the box edges at mid-height, base inset to x
            // 15 and 85.
            ElementTemplate[] templates = new ElementTemplate[]
            {
                new LineTemplate(50, 0, 0, 50),
                new LineTemplate(0, 50, 15, 100),
                new LineTemplate(15, 100, 85, 100),
                new LineTemplate(85, 100, 100, 50),
                new LineTemplate(100, 50, 50, 0)
            };
            Shape shape = new Shape(templates, null, null, FillRule.Nonzero, "ZalverexPantagon");
            Shape = shape;

        }
        //创建六边形
        private void CreateHexagon()
        {
            // Flat top and bottom edges from x 25 to 75, with points at the left and right middle.
            ElementTemplate[] templates = new ElementTemplate[]
            {
                new LineTemplate(0, 50, 25, 100),
                new LineTemplate(25, 100, 75, 100),
                new LineTemplate(75, 100, 100, 50),
                new LineTemplate(100, 50, 75, 0),
                new LineTemplate(75, 0, 25, 0),
                new LineTemplate(25, 0, 0, 50)
            };
            Shape shape = new Shape(templates, null, null, FillRule.Nonzero, "ZalverexHexagon");
            Shape = shape;
        }

        //五角星
        private void CreateFivePointedStar()
        {
            // Ten vertices joined in order around the outline, alternating outer points and inner
            // corners; the first template starts and ends at the same point.
            ElementTemplate[] templates = new ElementTemplate[]
            {
                new LineTemplate(50, 0, 50, 0),
    new LineTemplate(50, 0, 39, 37),
new LineTemplate(39, 37, 1, 37),
new LineTemplate(1,37, 32, 59),
new LineTemplate(32, 59, 18, 100),
new LineTemplate(18, 100, 50, 73),
new LineTemplate(50, 73, 84, 100),
new LineTemplate(84, 100, 69,59),
new LineTemplate(69, 59, 99, 36),
new LineTemplate(99, 36, 62, 36),
new LineTemplate(62, 36,50, 0)
            };
            Shape shape = new Shape(templates, null, null, FillRule.Nonzero, "ZalverexFivePointedStar");

            Shape = shape;
        }

        /// <summary>
        /// Radius is half the smaller side minus 2, using integer division. Vertices start straight
        /// above the center and step clockwise on screen by 360/sideCount degrees, rounded to whole
        /// numbers. For 100×100 with four sides: radius 48, center (50,50), points (50,2), (98,50),
        /// (50,98), (2,50). A sideCount of 0 gives an empty array.
        /// </summary>
        private Point[] CreatePolygon(int ShapeWidth, int ShapeHeight, int sideCount)
        {
            //半径，arc的时候只需要传递一个半径即可，但是如果是line,那么就需要传递两个Point，通过对应的Point构造一条线
            int radius;
            if (ShapeWidth < ShapeHeight)
            {
                radius = ShapeWidth / 2 - 2;
            }
            else
            {
                radius = ShapeHeight / 2 - 2;
            }
            //圆心
            int centerX;
            int centerY;
            centerX = ShapeWidth / 2;
            centerY = ShapeHeight / 2;
            Point[] newPoint = new Point[sideCount];
            for (int i = 0; i < sideCount; i++)
            {
                //x=圆心横坐标+半径*sin(度数),y=圆心纵坐标-半径*cos(度数)
                newPoint[i].X = centerX + Convert.ToInt32(radius * Math.Sin(i * 2 * Math.PI / sideCount));
                newPoint[i].Y = centerY - Convert.ToInt32(radius * Math.Cos(i * 2 * Math.PI / sideCount));

            }
            return newPoint;

        }
        //绘制特殊形状
        private Shape CreateSpecialPolygonShape(int shapeW, int shapeH, int sideCnt)
        {
            Point[] points = CreatePolygon(shapeW, shapeH, sideCnt);
            // An empty vertex array returns null instead of a Shape.
            if (points.Length == 0)
            {
                return null;
            }
            List<LineTemplate> lineTemplates = new List<LineTemplate>();

            for (int i = 0; i < points.Length; i++)
            {
                LineTemplate lineTemplate;
                // The last vertex links back to the first to close the outline.
                if (i == points.Length - 1)
                {
                    //最后一个点和起始点重合
                    lineTemplate = new LineTemplate(points[i].X, points[i].Y, points[0].X, points[0].Y);
                }
                else
                {
                    //其他的点一个点和下一个点重合，这样就确定了每条线都有两个点
                    lineTemplate = new LineTemplate(points[i].X, points[i].Y, points[i + 1].X, points[i + 1].Y);
                }
                lineTemplates.Add(lineTemplate);
            }
            ElementTemplate[] templates = lineTemplates.ToArray();
            // ReSimpleGraphNode has no case for the id "polygon" plus the count, so it does not
            // rebuild such a shape on load.
            return new Shape(templates, null, null, FillRule.Nonzero, "polygon" + points.Length.ToString());
        }
        #endregion

        #region 还原图形

        /// <summary>
        /// Mirrors the PenType constructor, but keyed by string id; an unknown id leaves whatever
        /// shape the base load set.
        /// </summary>
        private void ReSimpleGraphNode(string shapeID)
        {
            Brush = Brushes.Transparent;
            switch (shapeID)
            {
                case "ZalverexTriangle":
                    CreateTriangle();
                    break;
                case "ZalverexSquare":
                    CreateSquare();
                    break;
                case "ZalverexCircle":
                    CreateCircle();
                    break;
                case "ZalverexPantagon":
                    CreatePantagon();
                    break;
                case "ZalverexHexagon":
                    CreateHexagon();
                    break;
                case "ZalverexFivePointedStar":
                    CreateFivePointedStar();
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Xml持久化

        protected override void LoadFromXml(XmlElement xmlElement, XmlPersistContext context)
        {
            // The base load runs first; the Shape element is then read only for its id, and the
            // shape is rebuilt from the fixed templates.
            base.LoadFromXml(xmlElement, context);
            Shape shape = context.ReadShape("Shape", xmlElement);
            ReSimpleGraphNode(shape.Id);

        }

        protected override void SaveToXml(XmlElement xmlElement, XmlPersistContext context)
        {
            // Adds no data beyond what the base class writes.
            base.SaveToXml(xmlElement, context);
        }

        #endregion

        #endregion


    }
}
