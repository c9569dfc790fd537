/*
 * Declares a log category that reports whether it is enabled, accepts messages through many
 * WriteMessage forms, and holds log targets, each added with a location filter and looked up by
 * Id.
 */
using System;


namespace Zalverex.QClick.Logging
{
	/// <summary>
	/// This interface is implemented by any class that wants to receive
	/// messages from ZalverexLogging services.
	/// </summary>
	public interface ILogCategory
	{
		bool IsEnabled{ get; }
		string CategoryName{ get; }
		void WriteMessage( System.Exception ex );
		void WriteMessage( System.Exception ex, Location location );
		void WriteMessage( System.Exception ex, bool bAppendStackTrace );
		void WriteMessage( string sMessage, params object[] message_args );
		void WriteMessage( string sMsgId, System.Exception ex );
		void WriteMessage( System.Exception ex, Location location, bool bAppendStackTrace );
		void WriteMessage( string sMessage, Location location, params object[] message_args );
		void WriteMessage( string sMsgId, System.Exception ex, Location location );
		void WriteMessage( string sMsgId, System.Exception ex, bool bAppendStackTrace );
		/// <summary>
		/// A call with exactly two strings binds here, not to the (sMessage, message_args)
		/// overload, because C# prefers the string-to-string conversion for the second argument
		/// over passing it as an object in message_args.
		/// </summary>
		void WriteMessage( string sMsgId, string sMessage, params object[] message_args );
		void WriteMessage( string sMsgId, System.Exception ex, Location location, bool bAppendStackTrace );
		void WriteMessage( string sMsgId, string sMessage, Location location, params object[] message_args );

      int AddTarget( ILogTarget trg, ILocationFilter filter );
      void ReleaseTargets();
      void ClearTargets();

      ILogTarget FindTarget( string sId );
   }
}
