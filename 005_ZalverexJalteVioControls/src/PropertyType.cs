namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// Which bound object the property-grid editors work on (pageOpacity, objObject, penObject),
    /// and which property a Raise call reports as changed.
    /// </summary>
    public enum PropertyType
    {
        pageOpacity,
        objObject,
        penObject,
        objOpacity,
        penColor,
        DigarmBackColor,
        ImagePath
    }

    /// <summary>
    /// Lock state shown in the property grid.
    /// </summary>
    public enum LockOptions
    {
        False = 0,
        True = 1
    }

    /// <summary>
    /// Z-order step chosen in the property grid; NotSet leaves the order as it is.
    /// </summary>
    public enum Zorder
    {
        NotSet,
        Top,
        LevelUp,
        LevelDown,
        Bottom
    }
}
