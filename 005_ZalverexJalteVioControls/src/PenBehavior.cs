using System.Windows.Media;
using MindFusion.Diagramming.Wpf;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// Pen, highlighter and line tool: draws a node of the canvas's CustomNodeType (PenNode,
    /// LineNode or TexturePenNode), using the colour and width last stored for the tool.
    /// </summary>
    public class PenBehavior : MindFusion.Diagramming.Wpf.Behaviors.DrawNodesBehavior
    {
        /// <summary>
        /// The fields are static, so every instance of this behaviour shares one remembered colour
        /// and width for each tool.
        /// </summary>
        private static Color lastPenColor = Colors.Black;
        private static double lastPenWidth = 5;

        private static Color lastHighLightColor = Colors.Yellow;
        private static double lastHighLightWidth = 20;

        private static Color lastLineColor = Colors.Black;
        private static double lastLineWidth = 5;

        private QCanvas diagram;

        public static Color LastPenColor
        {
            get { return lastPenColor; }
            set { lastPenColor = value; }
        }
        public static double LastPenWidth
        {
            get { return lastPenWidth; }
            set { lastPenWidth = value; }
        }

        public static Color LastHighLightColor
        {
            get { return lastHighLightColor; }
            set { lastHighLightColor = value; }
        }
        public static double LastHighLightWidth
        {
            get { return lastHighLightWidth; }
            set { lastHighLightWidth = value; }
        }

        public static Color LastLineColor
        {
            get { return lastLineColor; }
            set { lastLineColor = value; }
        }
        public static double LastLineWidth
        {
            get { return lastLineWidth; }
            set { lastLineWidth = value; }
        }

        public PenBehavior(QCanvas diagram)
            : base(diagram)
        {
            this.diagram = diagram;
        }

        /// <summary>
        /// The tool is read from the canvas when each stroke starts. Highlighter strokes are drawn
        /// at half opacity, as QCanvas does for a single highlighter dot.
        /// </summary>
        protected override DiagramNode CreateNode()
        {
            DiagramNode node = base.CreateNode();
            if (node is PenNode)
            {
                PenNode penNode = node as PenNode;
                if (diagram.PenType == PenType.Highlighter)
                {
                    penNode.PenColor = lastHighLightColor;
                    penNode.PenWidth = lastHighLightWidth;
                    penNode.Opacity = 0.5;
                }
                else
                {
                    penNode.PenColor = lastPenColor;
                    penNode.PenWidth = lastPenWidth;
                }
                penNode.HandlesStyle = HandlesStyle.Resize;
            }
            else if (node is LineNode)
            {
                LineNode lineNode = node as LineNode;
                lineNode.PenColor = lastLineColor;
                lineNode.PenWidth = lastLineWidth;
                lineNode.HandlesStyle = HandlesStyle.Resize;
            }
            return node;
        }
    }
}
