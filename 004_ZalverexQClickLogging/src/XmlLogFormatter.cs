/*
 * Renders each log entry as one <log_entry> XML fragment followed by CRLF, so a log file holds a
 * sequence of fragments with no single root element. Initialize reads an optional time_format
 * setting after the base settings.
 */
using System.Text;
using System.Xml;

using Zalverex.QClick.Logging.Configuration;

namespace Zalverex.QClick.Logging
{
    public class XmlLogFormatter : LogFormatterBase, ILogFormatter, IConfigurationObject
    {
        /// <summary>
        /// DateTime format string for the time element; G is general date with long time.
        /// </summary>
        protected string m_sTimeFormat;
        public XmlLogFormatter()
        {
            m_sTimeFormat = "G";
            Header = string.Empty;
            Delimiter = string.Empty;
        }

        public XmlLogFormatter(string sName): base(sName)
        {
            m_sTimeFormat = "G";
            Header = string.Empty;
            Delimiter = string.Empty;
        }

        /// <summary>
        /// Only message and context are wrapped in CDATA; the other fields are appended unescaped,
        /// so characters such as &lt; or &amp; in them are written as they are.
        /// </summary>
        public override string Format(LogEntry le)
        {
	        System.Text.StringBuilder sb = new System.Text.StringBuilder();

	        sb.Append("<log_entry>");

	        sb.Append("<time>");
	        sb.Append(le.Time.ToString(m_sTimeFormat));
	        sb.Append("</time>");

	        sb.Append("<category>");
	        sb.Append(le.Category);
	        sb.Append("</category>");

	        sb.Append("<location>");
	        sb.Append(le.Location);
	        sb.Append("</location>");

	        sb.Append("<machine_name>");
	        sb.Append(le.MachineName);
	        sb.Append("</machine_name>");

            // When process info is off, the process elements are still written empty, so every
            // entry has the same set of elements.
            if (Log.UseProcessInfo)
            {

                sb.Append("<process_name>");
                sb.Append(le.ProcessName);
                sb.Append("</process_name>");

                sb.Append("<process_id>");
                sb.Append(le.ProcessId.ToString());
                sb.Append("</process_id>");
            }
            else
            {
                sb.Append("<process_name>");
                sb.Append("</process_name>");

                sb.Append("<process_id>");
                sb.Append("</process_id>");
            }

	        sb.Append("<thread_id>");
	        sb.Append(le.ThreadId);
	        sb.Append("</thread_id>");

	        sb.Append("<thread_name>");
	        sb.Append(le.ThreadName);
	        sb.Append("</thread_name>");

	        sb.Append("<message_id>");
	        sb.Append(le.MessageId);
	        sb.Append("</message_id>");

            sb.Append("<message><![CDATA[");
            sb.Append(le.Message);
            sb.Append("]]></message>");

            sb.Append("<context><![CDATA[");
            sb.Append(le.Context);
            sb.Append("]]></context>");

	        sb.Append("</log_entry>");
            sb.Append("\r\n");

            return sb.ToString();
        }

        public override void Initialize(XmlElement configuration_section)
        {
            base.Initialize(configuration_section);
            XmlConfig config = new XmlConfig(configuration_section);
            m_sTimeFormat = config.GetString("time_format", m_sTimeFormat);
        }

        /// <summary>
        /// Adds time_format to the base tag names.
        /// </summary>
        public abstract class Tag : LogFormatterBase.tag
        {
            public const string time_format = "time_format";
        }
    }
}
