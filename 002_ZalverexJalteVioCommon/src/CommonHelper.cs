/*
 * Holds the WM_COPYDATA message number and reports whether Windows is older than version 6.2; for
 * example 6.1 gives true.
 */
using System;

namespace Zalverex.JalteVio.Common
{
    public class CommonHelper
    {
        public enum Mess_WParam
        {
            WM_COPYDATA = 0x004A
        }

        public static bool IsOSBeforeWin8
        {
            get
            {
                return System.Environment.OSVersion.Version.Major < 6 || (System.Environment.OSVersion.Version.Major == 6 && System.Environment.OSVersion.Version.Minor < 2);
            }
        }
    }
}
