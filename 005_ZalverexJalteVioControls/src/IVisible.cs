namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// An item that a virtualizing list tells whether it is currently in view.
    /// </summary>
    public interface IVisible
    {
        bool IsVisible { get; set; }
    }
}
