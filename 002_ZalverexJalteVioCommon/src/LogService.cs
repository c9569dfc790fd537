/*
 * Sends messages to the logging library's category writers, one method per severity. Trace goes to
 * the debug category and both Error overloads go to the error category.
 */
using System;
using System.IO;
using Zalverex.QClick.Logging;

namespace Zalverex.JalteVio.Common
{
    /// <summary>
    /// Every call catches any failure from the logging library and appends one line to Common.log
    /// under JalteVioCommon.ConfigRootPath. The time stamp is short time only, with no date. The
    /// append itself sits outside the try, so an I/O failure there reaches the caller.
    /// </summary>
    public static class LogService
    {
        /// <summary>
        /// The path is passed straight to the logging library. If that fails, the fallback line
        /// starts with a fixed source tag, then the time and the error message, and ends with the
        /// path.
        /// </summary>
        public static void Configure(String configFile)
        {
            try
            {
                Log.Configure(configFile);
            }
            catch (Exception ex)
            {

                // ToShortTimeString follows the current culture, so the time format differs from
                // one machine to another.
                File.AppendAllText(JalteVioCommon.ConfigRootPath + "\\Common.log",
                   "logservice.cs--" + System.DateTime.Now.ToShortTimeString() + ex.Message + "----Configure File:---" + configFile + "\r\n");
            }
        }

        public static void Trace(String data)
        {
            try
            {
                Log.DebugCategory.WriteMessage(data);
            }
            catch (Exception ex)
            {
                // Trace, Info, Warning and Error(string) all write the same shape of fallback
                // line: the time, a fixed label, the library's error message, the method's marker
                // and then the original data, all on one line.
                File.AppendAllText(JalteVioCommon.ConfigRootPath + "\\Common.log",
                    System.DateTime.Now.ToShortTimeString() + "--Log.InfoCategory.WriteMessage:---" + ex.Message + "----Trace:---" + data + "\r\n");
            }

        }

        public static void Info(String data)
        {
            try
            {
                Log.InfoCategory.WriteMessage(data);
            }
            catch (Exception ex)
            {
                File.AppendAllText(JalteVioCommon.ConfigRootPath + "\\Common.log",
                    System.DateTime.Now.ToShortTimeString() + "--Log.InfoCategory.WriteMessage:---" + ex.Message + "----Info:---" + data + "\r\n");
            }
        }

        public static void Warning(String data)
        {
            try
            {
                Log.WarningCategory.WriteMessage(data);
            }
            catch (Exception ex)
            {
                File.AppendAllText(JalteVioCommon.ConfigRootPath + "\\Common.log",
                    System.DateTime.Now.ToShortTimeString() + "--Log.InfoCategory.WriteMessage:---" + ex.Message + "----Warning:---" + data + "\r\n");
            }
        }

        public static void Error(String data)
        {
            try
            {
                Log.ErrorCategory.WriteMessage(data);
            }
            catch (Exception ex)
            {
                File.AppendAllText(JalteVioCommon.ConfigRootPath + "\\Common.log",
                    System.DateTime.Now.ToShortTimeString() + "--Log.InfoCategory.WriteMessage:---" + ex.Message + "----Error:---" + data + "\r\n");
            }
        }

        /// <summary>
        /// On failure only the library's error message is appended; the exception that was being
        /// logged does not reach the fallback file.
        /// </summary>
        public static void Error(Exception ex)
        {
            try
            {
                Log.ErrorCategory.WriteMessage(ex);
            }
            catch (Exception ex1)
            {
                File.AppendAllText(JalteVioCommon.ConfigRootPath + "\\Common.log",
                    System.DateTime.Now.ToShortTimeString() + "--Log.InfoCategory.WriteMessage:---" + ex1.Message + "\r\n");
            }
        }
    }
}
