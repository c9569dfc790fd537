using System.Linq;
using System.Windows;
using Zalverex.JalteVio.Common.Utilities;

namespace Zalverex.JalteVio.Common.DragDropHelper
{
    /// <summary>
    /// Represents a default implementation of a <see cref="IDragSource"/>.
    /// </summary>
    public class DefaultDragHandler : IDragSource
    {
        /// <summary>
        /// Called when starting a drag.
        /// </summary>
        /// <param name="dragInfo">The drag info.</param>
        public virtual void StartDrag(DragInfo dragInfo)
        {
            // Enumerates SourceItems twice when there is one item, so it must be re-enumerable.
            // One item is dragged as itself; several go through CreateDynamicallyTypedList.
            int count = dragInfo.SourceItems.Cast<object>().Count();
            if( count == 1 )
            {
                dragInfo.Data = dragInfo.SourceItems.Cast<object>().First();
            }
            else if( count > 1 )
            {
                dragInfo.Data = dragInfo.SourceItems.CreateDynamicallyTypedList();
            }

            // Zero items leave Data as it was, so a Data set earlier still allows Copy and Move.
            dragInfo.Effects = dragInfo.Data != null ? DragDropEffects.Copy | DragDropEffects.Move : DragDropEffects.None;
        }
    }
}
