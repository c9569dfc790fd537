namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// Drawing tool of a QCanvas. Setting QCanvas.PenType swaps the canvas behaviour, node type
    /// and cursor. Selector is 0, the value a new canvas starts with; Select is its other name.
    /// </summary>
    public enum PenType
    {
        Selector,
        Select = Selector,
        Operator,
        Roaming,
        Pen,
        TexturePen,
        Highlighter,
        Eraser,
        ObjectEraser,
        Line,
        Circle,
        Triangle,
        Square,
        Pentagon,
        Hexagon,
        FivePointedStar,
        InsertTextBox
    }

    /// <summary>
    /// View modes that map onto the canvas tools with the same number (cast to PenType).
    /// </summary>
    public enum ViewType
    {
        Selector = PenType.Selector
    }
}
