namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// What QDoCameraNode.CaptureImage does with the title and split overlays: show one with a
    /// freshly captured frame, or hide it.
    /// </summary>
    public enum CaptureImageType
    {
        ShowTitle,
        HideTitle,
        ShowSplit,
        HideSplit
    }
}
