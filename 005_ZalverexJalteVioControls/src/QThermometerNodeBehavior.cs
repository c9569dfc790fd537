/*
 * Drawing behavior that creates a thermometer node when the user starts drawing on an empty spot
 * of the diagram.
 */
namespace Zalverex.JalteVio.Controls
{
    using MindFusion.Diagramming.Wpf;
    using MindFusion.Diagramming.Wpf.Behaviors;
    using System.Windows;
    using System.Windows.Controls;

    public class QThermometerNodeBehavior : DrawNodesBehavior
    {
        #region Constructor

        public QThermometerNodeBehavior(Diagram diagram) : base(diagram)
        {

        }
        #endregion

        #region CreateNode

        protected override DiagramNode CreateNode()
        {
            return new QThermometerNode();
        }
        #endregion

        #region StartDraw

        /// <summary>
        /// Returning null when a node already lies under the point starts no interaction, so a new
        /// thermometer is never drawn on top of another node.
        /// </summary>
        public override InteractionState StartDraw(Point point)
        {
            if (Diagram.GetNodeAt(point) != null)
            {
                return null;
            }
            return base.StartDraw(point);
        }

        #endregion
    }
}
