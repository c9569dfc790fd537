namespace Zalverex.QCamera.Q100WHelper
{
    /// <summary>
    /// Picture rotation of the Q100W; the order is the -angle number (0-5) that SendRotation puts
    /// in the rotate.cgi request.
    /// </summary>
    public enum RotationAngle
    {
        RotationAngle_0,
        RotationAngle_90,
        RotationAngle_180,
        RotationAngle_270,
        FlipVert,
        FlipHorz
    }
}
