/*
 * Turns a LogEntry into multi-line text. A leading delimiter and the header come first. They are
 * followed by the time and location, an optional process and thread line, the category, an
 * optional message id, the message and an optional context. Each part is separated by Delimiter,
 * which defaults to CRLF. Initialize can replace the default time format.
 */
using System.Text;

using System.Xml;

namespace Zalverex.QClick.Logging
{
	public class DefaultLogFormatter : LogFormatterBase
	{
		#region Member Variables
		protected string m_sTimeFormat;
		#endregion

		#region Constructors

		public DefaultLogFormatter()
		{
			// "G" is the general date with long time, in the current culture.
			m_sTimeFormat = "G";
			Delimiter = "\r\n";
		}

		public DefaultLogFormatter(string sName) : base(sName)
		{
			m_sTimeFormat = "G";
			Delimiter = "\r\n";
		}

		#endregion

		#region ILogFormatter Members

		public override string Format(LogEntry le)
		{
			StringBuilder sb = new StringBuilder();			

            sb.Append(this.Delimiter);
			sb.Append(this.Header);
			sb.Append(this.Delimiter);

			sb.Append(le.Time.ToString(m_sTimeFormat));
			sb.Append(",Function: ");
			sb.Append(le.Location);
			// Whether the process line appears depends on the Log.UseProcessInfo setting, not on
			// whether the entry holds process data.
			if (Log.UseProcessInfo)
			{
				sb.Append(Delimiter);
				sb.Append("Process: ");
				sb.Append(le.ProcessName);
				sb.Append(" (");
				sb.Append(le.ProcessId.ToString());
				sb.Append(")");
				sb.Append(", ");
				sb.Append(le.ThreadTag);
			}
			sb.Append(this.Delimiter);

			sb.Append("Level: ");
			sb.Append(le.Category);

			// An empty or null message id adds no line at all, and the same holds for the context
			// below.
			if (le.MessageId != null && le.MessageId != string.Empty)
			{
				sb.Append(this.Delimiter);
				sb.Append("MsgID: ");
				sb.Append(le.MessageId);
			}

			sb.Append(this.Delimiter);
			sb.Append("Msg: ");
			sb.Append(le.Message);

			if (le.Context != null && le.Context != string.Empty)
			{
				sb.Append(this.Delimiter);
				sb.Append("Context:\r\n");
				sb.Append(le.Context);
			}
			sb.Append(this.Delimiter);

			return sb.ToString();
		}

		public override void Initialize(XmlElement configuration_section)
		{
			base.Initialize (configuration_section);
			
			Zalverex.QClick.Logging.Configuration.XmlConfig cfg = new Zalverex.QClick.Logging.Configuration.XmlConfig(configuration_section);
			m_sTimeFormat = cfg.GetString(Tag.time_format, m_sTimeFormat);
		}

		#endregion
        public abstract class Tag : LogFormatterBase.tag
        {
            public const string time_format = "time_format";
        }
	}
}
