/*
 * Formats an entry as its message text plus a newline, ignoring header and delimiter, so a null
 * message gives just the newline.
 */
namespace Zalverex.QClick.Logging
{
	public class NullLogFormatter : LogFormatterBase
	{
		public NullLogFormatter()
		{
			Header = string.Empty;
			Delimiter = " ";
		}

		public NullLogFormatter(string sName) : base(sName) 
		{
			Header = string.Empty;
			Delimiter = " ";
		}
		
		public override string Format(LogEntry le)
		{
			return le.Message + "\n";
		}
	}
}
