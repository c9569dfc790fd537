namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// An entry of the resource panel: a file or folder with its display name and kinds.
    /// </summary>
    public interface IResourceNode
    {
        string ResourceFile { get; set; }

        string ResourceName { get; set; }

        ResourceType RelResourceType { get; set; }

        NodeType RelNodeType { get; set; }
    }
}
