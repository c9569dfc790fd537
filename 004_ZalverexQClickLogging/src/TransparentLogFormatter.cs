/*
 * Formats a log entry as plain text with no time or header, writing only the fields that have a
 * value.
 */
using System;
using System.Text;

using Zalverex.QClick.Logging.Configuration;

namespace Zalverex.QClick.Logging
{
    public class TransparentLogFormatter: LogFormatterBase
    {
        public TransparentLogFormatter() 
        {
            Header = String.Empty;
            Delimiter = " ";
        }

        public TransparentLogFormatter(string sName): base(sName)
        {
            Header = String.Empty;
            Delimiter = " ";
        }

        /// <summary>
        /// Null or empty fields are skipped. Category and location end with the space delimiter;
        /// message id, message and context each end with CRLF. For example, category Error,
        /// location Main and message Failed give "Error Main Failed" plus CRLF.
        /// </summary>
        public override string Format(LogEntry le)
        {
            StringBuilder sb = new StringBuilder();

            if (le.Category != null && le.Category != String.Empty)
            {
                sb.Append(le.Category);
                sb.Append(Delimiter);
            }

            if (le.Location != null && le.Location != String.Empty)
            {
                sb.Append(le.Location);
                sb.Append(Delimiter);
            }

            if (le.MessageId != null && le.MessageId != String.Empty)
            {
                sb.Append(le.MessageId);
                sb.Append("\r\n");
            }

            if (le.Message != null && le.Message != String.Empty)
            {
                sb.Append(le.Message);
                sb.Append("\r\n");
            }

            if (le.Context != null && le.Context != String.Empty)
            {
                sb.Append(le.Context);
                sb.Append("\r\n");
            }

            return sb.ToString();
        }
    }
}
