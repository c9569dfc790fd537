using System.Collections;
using System.Windows;

namespace Zalverex.JalteVio.Common
{
    /// <summary>
    /// What an IDragSource receives when a drag starts: the items under the mouse, and the data
    /// and effects it chooses for the drag.
    /// </summary>
    public class DragInfo
    {
        public DragInfo(IEnumerable sourceItems)
        {
            SourceItems = sourceItems;
        }

        public IEnumerable SourceItems { get; private set; }

        public object Data { get; set; }

        public DragDropEffects Effects { get; set; }
    }
}
