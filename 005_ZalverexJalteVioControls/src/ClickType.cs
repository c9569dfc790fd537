namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// Press on the camera's hardware button, as CameraDeviceManager reads it.
    /// </summary>
    public enum ClickType
    {
        OneClick,
        DoubleClick,
        LongPress
    }

    /// <summary>
    /// Step of the hardware-button polling that failed.
    /// </summary>
    public enum ErrorType
    {
        InitError,
        UninitError,
        ReadValueError,
        ReadValueException
    }

    public delegate void SpClickEventHandle(ClickType type);

    public delegate void SpErrorEventHandle(ErrorType type);
}
