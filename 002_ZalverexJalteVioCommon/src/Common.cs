namespace Zalverex.JalteVio.Common
{
    public interface IAdorner<TElement>
    {
        double OffsetLeft { get; set; }
        double OffsetTop { get; set; }
        /// <summary>
        /// UpdateLocation has no parameters, so callers set OffsetLeft and OffsetTop or call
        /// SetOffsets first.
        /// </summary>
        void UpdateLocation();
        void SetOffsets(double left, double top);
        TElement Child { get; set; }
    }

    /// <summary>
    /// Descending is declared first, so it is the default value of an unset SortOrder.
    /// </summary>
    public enum SortOrder
    {
        Descending,
        Ascending
    }

    public interface IDragSource
    {
        void StartDrag(DragInfo dragInfo);
    }

    public interface IDropTarget
    {
        void DragOver(DropInfo dropInfo);

        void Drop(DropInfo dropInfo);
    }
}
