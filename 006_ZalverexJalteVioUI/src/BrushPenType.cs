/*
 * Two brush-pen modes, Normal and Hightlight, for choosing a drawing style.
 */
namespace Zalverex.JalteVio.UI
{
    public enum BrushPenType
    {
        Normal,
        Hightlight
    }
}
