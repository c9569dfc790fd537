namespace Zalverex.JalteVio.Common
{
    public enum TimerType
    {
        /// <summary>
        /// ServerTimer starts at 1, so a zero TimerType matches no named member.
        /// </summary>
        ServerTimer = 1,
        DispatchTimer,
        /// <summary>
        /// Periodic and MultimediaTimer repeat on thread-pool threads like ServerTimer; Once fires a
        /// single time per Start.
        /// </summary>
        Periodic,
        Once,
        MultimediaTimer
    }
}
