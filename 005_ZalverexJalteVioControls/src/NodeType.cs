namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// Kind of a resource-panel entry: a folder that can hold children, or a single resource file.
    /// </summary>
    public enum NodeType
    {
        Unknown,
        Folder,
        Element
    }
}
