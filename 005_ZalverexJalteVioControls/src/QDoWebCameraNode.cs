namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// The camera node MainWindow adds for a web camera: a QDoCameraNode that the board tells
    /// apart from the document camera's node.
    /// </summary>
    public class QDoWebCameraNodeEx : QDoCameraNode
    {
    }

    /// <summary>
    /// A WebCamNode under the name the erasers and undo check for.
    /// </summary>
    public class QDoWebCameraNode : WebCamNode
    {
    }
}
