namespace Zalverex.JalteVio.Common
{
    /// <summary>
    /// What an IDropTarget receives while items are dragged over it and when they are dropped.
    /// </summary>
    public class DropInfo
    {
    }
}
