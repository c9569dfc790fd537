namespace Zalverex.QCamera.Main
{
    /// <summary>
    /// Model of a network camera. The Connection/LastDeviceModel setting stores the number, and a
    /// missing setting reads as 0, the Q300C with its rtsp://ip/video0 stream; the Q100W streams at
    /// rtsp://ip:554/video1.sdp.
    /// </summary>
    public enum ZalverexDeviceModel
    {
        Q300C = 0,
        Q100W = 1
    }
}
