using System.Windows;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// Base of the drop targets: the element that accepts drops, the dragged element taken from
    /// the data object, the drag feedback and the drop itself.
    /// </summary>
    public abstract class DropTargetBase
    {
        /// <summary>
        /// The element that receives the drops.
        /// </summary>
        public UIElement TargetUI { get; set; }

        /// <summary>
        /// The first UIElement held by the data object under any of its formats; null when there
        /// is none.
        /// </summary>
        protected UIElement ExtractElement(IDataObject obj)
        {
            foreach (string format in obj.GetFormats())
            {
                UIElement element = obj.GetData(format) as UIElement;
                if (element != null)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// What is shown under the pointer while dragging; by default the dragged element itself.
        /// </summary>
        public virtual UIElement GetVisualFeedback(IDataObject obj)
        {
            return ExtractElement(obj);
        }

        public abstract void OnDropCompleted(IDataObject obj, Point dropPoint);
    }
}
