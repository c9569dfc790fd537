/*
 * Declares a log proxy with four severity levels (error, warning, info and debug). Each level
 * takes an optional message id, a format string with arguments, and a required Location.
 */
using System;

namespace Zalverex.QClick.Logging
{
	/// <summary>
	/// Interface implemented by all log proxies.
	/// </summary>
	public interface ILogProxy
	{
		/// <summary>
		/// Only the error level has overloads that take an Exception and the bAppendStackTrace
		/// flag.
		/// </summary>
		void WriteErrorMessage( System.Exception ex, Location location, bool bAppendStackTrace );
		void WriteErrorMessage( string sMessage, Location location, params object[] message_args );
		void WriteErrorMessage( string sMsgId, System.Exception ex, Location location, bool bAppendStackTrace );
		void WriteErrorMessage( string sMsgId, string sErrorMessage, Location location, params object[] message_args );

		void WriteWarningMessage( string sMessage, Location location, params object[] message_args );
		void WriteWarningMessage( string sMsgId, string sMessage, Location location, params object[] message_args );

		void WriteInfoMessage( string sMessage, Location location, params object[] message_args );
		void WriteInfoMessage( string sMsgId, string sMessage, Location location, params object[] message_args );

		void WriteDebugMessage( string sMessage, Location location, params object[] message_args );
		void WriteDebugMessage( string sMsgId, string sMessage, Location location, params object[] message_args );
	}
}
