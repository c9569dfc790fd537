using System;
using System.IO;
using Zalverex.QClick.Logging.Configuration;


namespace Zalverex.QClick.Logging
{
	/// <summary>
	/// This interface should be implemented by all log targets.  Examples include
	/// Console target, File target, SMTP target, ...
	/// </summary>
   public interface ILogTarget : IConfigurationObject
   {
      /// <summary>
      /// Called when the target is removed, so it can free files, connections or other resources it
      /// holds.
      /// </summary>
      void Release();
      void Write( LogEntry log_entry );

      /// <summary>
      /// A target's output shape comes from its formatter and can be swapped.
      /// </summary>
      ILogFormatter Formatter{ get; set; }
   }
}
