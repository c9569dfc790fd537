namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>Which tool a toolbar button stands for; it picks the button's images.</summary>
    public enum PenCanvasButtonType
    {
        Normal,
        Highlight,
        Shape,
        Earse,
        ManualCapture,
        Bright,
        Contrast,
        Focus,
        Record,
        Title_Split,
        Zoom
    }
}
