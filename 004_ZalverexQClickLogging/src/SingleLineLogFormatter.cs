/*
 * Formats an entry as one line of labelled fields joined by the delimiter, after the header and
 * ending with a delimiter and CRLF. The fields are time, level, location, optional process and
 * thread details, optional message id, message and optional context. The time format comes from
 * the constructor or from the time_format element read in Initialize.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Text;
using System.Xml;

using Zalverex.QClick.Logging.Configuration;

namespace Zalverex.QClick.Logging
{
	public class SingleLineLogFormatter : LogFormatterBase
	{
		#region Tag

		/// <summary>
		/// Adds the time_format element name to the inherited header and delimiter names.
		/// </summary>
		public abstract class Tag : LogFormatterBase.tag
		{
			public const string time_format = "time_format";
		}

		#endregion

		public SingleLineLogFormatter()
		{
			// "G" is the general date and long time pattern of the current culture.
			m_sTimeFormat = "G";
			Header = "### ";
			Delimiter = " | ";
		}
		
		public SingleLineLogFormatter(string sName) : base(sName) 
		{
			m_sTimeFormat = "G";
			Header = "### ";
			Delimiter = " | ";
		}

        public override string Format(LogEntry le)
        {
            StringBuilder sb = new StringBuilder();
            
            // log prefix
            if (Header != string.Empty)
                sb.Append(Header);

            // The printed time is when Format runs, read from DateTime.Now, not the entry's Time
            // property.
            sb.Append(DateTime.Now.ToString(m_sTimeFormat));
            sb.Append(Delimiter);
            
            sb.Append("Level: ");
            sb.Append(le.Category);
            sb.Append(Delimiter);

            sb.Append("Function: ");
            sb.Append(le.Location);
            sb.Append(Delimiter);
            
            // Process and thread fields appear only while Log.UseProcessInfo is on at formatting
            // time, whatever the entry holds.
            if (Log.UseProcessInfo)
            {
                // process info
                sb.Append("Process Name: ");
                sb.Append(le.ProcessName);
                sb.Append(Delimiter);

                sb.Append("Process ID: ");
                sb.Append(le.ProcessId.ToString());
                sb.Append(Delimiter);

                sb.Append("Thread ID: ");
                sb.Append(le.ThreadId);
                sb.Append(Delimiter);

                sb.Append("Thread Name: ");
                sb.Append(le.ThreadName);
                sb.Append(Delimiter);
		    }
        
            // message info
            if (le.MessageId!= null && le.MessageId != string.Empty)
            {
                sb.Append("MsgID: ");
                sb.Append(le.MessageId);
                sb.Append(Delimiter);
            }

            sb.Append("Msg: ");
            sb.Append(le.Message);

            // write context only if it is non-null
            if (le.Context != null && le.Context != string.Empty)
            {
                sb.Append(Delimiter);
                sb.Append("Context: ");
                sb.Append(le.Context);
            }

            // With header "### ", level Error, location Main and message x the result is "###
            // <time> | Level: Error | Function: Main | Msg: x | " followed by CRLF.
            sb.Append(Delimiter);
            sb.Append("\r\n");

            return sb.ToString();
        }
        
        public override void Initialize(XmlElement configuration_section)
        {
            // Base settings are read first, and time_format then falls back to the current
            // pattern, "G" unless changed.
            base.Initialize(configuration_section);

            XmlConfig map = new XmlConfig(configuration_section);
            
            m_sTimeFormat = map.GetString("time_format", m_sTimeFormat);
        }

		protected string m_sTimeFormat;
	}
}
