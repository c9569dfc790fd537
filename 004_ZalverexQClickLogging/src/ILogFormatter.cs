using Zalverex.QClick.Logging.Configuration;


namespace Zalverex.QClick.Logging
{
	/// <summary>
	/// This interface should be implemented by all formatters, such as
	/// XML formatting, TAB delimited, and more.
	/// </summary>
   public interface ILogFormatter : IConfigurationObject
   {
      /// <summary>
      /// Turns one entry into a single output string, using Header and Delimiter as configured.
      /// </summary>
      string Format( LogEntry log_entry );
      string Id{ get; }

      string Header{ get; set; }
      string Delimiter{ get; set; }
   }
}
