namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// Measuring unit of a QRuler.
    /// </summary>
    public enum Unit
    {
        Mm,
        Cm,
        Inch
    }
}
