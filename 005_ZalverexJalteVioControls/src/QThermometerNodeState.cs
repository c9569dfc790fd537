/*
 * Item state carrying only the thermometer node's Value between SaveState and RestoreState.
 */
namespace Zalverex.JalteVio.Controls
{
    using MindFusion.Diagramming.Wpf;

    public class QThermometerNodeState : DiagramItemState
    {
        public double Value;
    }
}
