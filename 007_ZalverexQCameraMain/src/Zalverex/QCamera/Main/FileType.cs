namespace Zalverex.QCamera.Main
{
    /// <summary>Kind of a file to publish, chosen from its extension.</summary>
    public enum FileType
    {
        Image,
        Video
    }
}
