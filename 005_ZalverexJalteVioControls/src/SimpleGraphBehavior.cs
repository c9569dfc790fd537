/*
 * Lets the user drag out SimpleGraphNode shapes whose kind comes from the canvas PenType. The
 * behavior copies pen color, type and width from the canvas at construction and again on each
 * canvas property change. CreateNode then builds a node of the current type but styles it from
 * static per-shape color and width values. These values are shared by every instance of the
 * behavior and can be set through the public static properties. After each mouse release,
 * selection of newly created nodes is turned off on the diagram.
 */
using System.Windows;
using System.Windows.Input;
using MindFusion.Diagramming.Wpf;
using System.Windows.Ink;
using System.Windows.Media;

namespace Zalverex.JalteVio.Controls
{
    public class SimpleGraphBehavior : MindFusion.Diagramming.Wpf.Behaviors.DrawNodesBehavior
    {
        /// <summary>
        /// Per-shape line styles shared across all instances. Each starts as black with width 5 and
        /// is read when a node of that shape is created.
        /// </summary>
        private static Color lastTriangleColor = Colors.Black; 
        private static double lastTriangleWidth = 5; 

        
        private static Color lastSquareColor = Colors.Black;
        private static double lastSquareWidth = 5;

        
        private static Color lastPentagonColor = Colors.Black;
        private static double lastPentagonWidth = 5;

        
        private static Color lastHexagonColor = Colors.Black; 
        private static double lastHexagonWidth = 5;

        
        private static Color lastStarColor = Colors.Black; 
        private static double lastStarWidth = 5;

        
        private static Color lastCircleColor = Colors.Black; 
        private static double lastCircleWidth = 5;
        /// <summary>
        /// Canvas this behavior was built for; the handlers read the canvas from the event sender
        /// instead.
        /// </summary>
        private QCanvas diagram;
        /// <summary>
        /// Mirrors of the canvas pen color, type and width; of these, CreateNode reads only type.
        /// </summary>
        private Color color = Colors.Black;

        private PenType type = PenType.Triangle;
        private double width = 5;

        public static Color LastTriangleColor
        {
            get { return lastTriangleColor; }
            set { lastTriangleColor = value; }
        }
        public static double LastTriangleWidth
        {
            get { return lastTriangleWidth; }
            set { lastTriangleWidth = value; }
        }

        public static Color LastSquareColor
        {
            get { return lastSquareColor; }
            set { lastSquareColor = value; }
        }
        public static double LastSquareWidth
        {
            get { return lastSquareWidth; }
            set { lastSquareWidth = value; }
        }

        public static Color LastPentagonColor
        {
            get { return lastPentagonColor; }
            set { lastPentagonColor = value; }
        }
        public static double LastPentagonWidth
        {
            get { return lastPentagonWidth; }
            set { lastPentagonWidth = value; }
        }

        public static Color LastHexagonColor
        {
            get { return lastHexagonColor; }
            set { lastHexagonColor = value; }
        }
        public static double LastHexagonWidth
        {
            get { return lastHexagonWidth; }
            set { lastHexagonWidth = value; }
        }

        public static Color LastStarColor
        {
            get { return lastStarColor; }
            set { lastStarColor = value; }
        }
        public static double LastStarWidth
        {
            get { return lastStarWidth; }
            set { lastStarWidth = value; }
        }

        public static Color LastCircleColor
        {
            get { return lastCircleColor; }
            set { lastCircleColor = value; }
        }
        public static double LastCircleWidth
        {
            get { return lastCircleWidth; }
            set { lastCircleWidth = value; }
        }


        public SimpleGraphBehavior(QCanvas diagram)
            : base(diagram)
        {
            
            // The handler refreshes all three mirrored fields from the sending canvas on every
            // property change, and it expects the sender to be a QCanvas.
            diagram.PropertyChangedEvent += new RoutedEventHandler(diagram_PropertyChangedEvent);
            this.diagram = diagram;
            color = diagram.PenColor;
            type = diagram.PenType;
            width = diagram.PenWidth;
        }
        /// <summary>
        /// Refreshes type and width from the sending canvas; the width argument is not read.
        /// </summary>
        private void diagram_PenWidthChanged(object arg1, double arg2)
        {
            QCanvas canvas = arg1 as QCanvas;
            type = canvas.PenType;
            width = canvas.PenWidth;
        }

        /// <summary>
        /// Refreshes color and type from the sending canvas; the color argument is not read.
        /// </summary>
        private void diagram_PenColorChanged(object arg1, System.Windows.Media.Color arg2)
        {
            QCanvas canvas = arg1 as QCanvas;
            color = canvas.PenColor;
            type = canvas.PenType;
        }

        /// <summary>
        /// Builds a node for the shape in type and applies that shape's static color and width.
        /// With type Square and LastSquareWidth set to 8, the new square gets line width 8,
        /// whatever the canvas PenWidth is. Any other PenType keeps the values SimpleGraphNode set
        /// itself.
        /// </summary>
        protected override DiagramNode CreateNode()
        {
            SimpleGraphNode node = new SimpleGraphNode(type);
            switch (type)
            {
                case PenType.Triangle:
                    node.LineColor = lastTriangleColor;
                    node.LineWidth = lastTriangleWidth;
                    break;
                case PenType.Square:
                    node.LineColor = lastSquareColor;
                    node.LineWidth = lastSquareWidth;
                    break;
                case PenType.Pentagon:
                    node.LineColor = lastPentagonColor;
                    node.LineWidth = lastPentagonWidth;
                    break;
                case PenType.Hexagon:
                    node.LineColor = lastHexagonColor;
                    node.LineWidth = lastHexagonWidth;
                    break;
                case PenType.FivePointedStar:
                    node.LineColor = lastStarColor;
                    node.LineWidth = lastStarWidth;
                    break;
                case PenType.Circle:
                    node.LineColor = lastCircleColor;
                    node.LineWidth = lastCircleWidth;
                    break;
                default:; break;
            }
            return node;
        }

        /// <summary>
        /// The base handler runs first; SelectAfterCreate is then set false on the diagram and
        /// stays false for later creations.
        /// </summary>
        protected override void OnMouseUp(Point mousePosition, MindFusion.Diagramming.Wpf.MouseButton mouseButton)
        {
            base.OnMouseUp(mousePosition, mouseButton);
            Diagram.SelectAfterCreate = false;
        }

        private void diagram_PropertyChangedEvent(object sender, RoutedEventArgs e)
        {
            QCanvas canvas = sender as QCanvas;
            color = canvas.PenColor;
            type = canvas.PenType;
            width = canvas.PenWidth;
        }
    }
}
