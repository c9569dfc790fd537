/*
 * Item state carrying only the resource monitor node's Value between SaveState and RestoreState.
 */
namespace Zalverex.JalteVio.Controls
{
    using MindFusion.Diagramming.Wpf;

    public class QResourceMonitorNodeState : DiagramItemState
    {
        public double Value;
    }
}
