/*
 * Implements ILogProxy with methods that do nothing, so code can log without checking for a proxy;
 * StringResources uses it by default and whenever its LogProxy is set to null.
 */
using System;

namespace Zalverex.QClick.Logging
{
	public class ZeroLogProxy : ILogProxy
	{
		public ZeroLogProxy()
		{
		}

        #region ILogProxy Members

        /// <summary>
        /// Every overload ignores all its arguments, including exceptions and format arguments, and
        /// returns without formatting anything.
        /// </summary>
        public void WriteDebugMessage(string sMessage, Location location, params object[] message_args)
        {
        }

        public void WriteDebugMessage(string sMsgId, string sMessage, Location location, params object[] message_args)
        {
        }

        public void WriteErrorMessage(Exception ex, Location location, bool bAppendStackTrace)
        {
        }

        public void WriteErrorMessage(string sMessage, Location location, params object[] message_args)
        {
        }

        public void WriteErrorMessage(string sMsgId, Exception ex, Location location, bool bAppendStackTrace)
        {
        }

        public void WriteErrorMessage(string sMsgId, string sMessage, Location location, params object[] message_args)
        {
        }

        public void WriteInfoMessage(string sMessage, Location location, params object[] message_args)
        {
        }

        public void WriteInfoMessage(string sMsgId, string sMessage, Location location, params object[] message_args)
        {
        }

        public void WriteWarningMessage(string sMessage, Location location, params object[] message_args)
        {
        }

        public void WriteWarningMessage(string sMsgId, string sMessage, Location location, params object[] message_args)
        {
        }

        #endregion
    }
}
