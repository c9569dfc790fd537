namespace Zalverex.QClick.Logging
{
    /// <summary>
    /// Slots of the four built-in categories in Log's category list; Log inserts them in this
    /// order, so the values must stay 0..3.
    /// </summary>
    public enum LogCategory
    {
        DEBUG = 0,
        INFO = 1,
        WARNING = 2,
        ERROR = 3
    }
}
