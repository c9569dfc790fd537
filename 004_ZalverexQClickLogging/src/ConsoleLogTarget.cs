/*
 * Writes each log entry to the console as text produced by its formatter, with each write guarded
 * by m_Access. The log name also serves as the target id. Initialize takes the name from the
 * parent element's id attribute and resolves the formatter from the XPath stored in formatter_ref.
 */
using System;

using System.Xml;


using System.Configuration;

namespace Zalverex.QClick.Logging
{
	public class ConsoleLogTarget : LogTargetBase, ILogTarget, Zalverex.QClick.Logging.Configuration.IConfigurationObject
	{
		#region Members
		
		protected string	      m_sLogName;
		protected ILogFormatter   m_formatter;

		#endregion
		
		#region Constructors
		
		public ConsoleLogTarget()
		{
			m_sLogName = "Console";
			CreateMutex(m_sLogName);
		}
		
		public ConsoleLogTarget(string sLogName)
		{
			m_sLogName = sLogName;
			CreateMutex(m_sLogName);
		}
		#endregion

		#region IConfigurable

		#region IConfigObject
        public System.Xml.XmlElement GetConfigurationSection(Zalverex.QClick.Logging.Configuration.IConfigurationObjectFactory config_factory)
        {
            return null;
        }

        public Zalverex.QClick.Logging.Configuration.IConfigurationView GetView(bool bEditable)
        {
            return null;
        }

		/// <summary>
		/// A missing id attribute sets the name to empty rather than keeping the constructor's
		/// name.
		/// </summary>
		public void Initialize(XmlElement config_props_elem)
		{
		   XmlNode idAttr = config_props_elem.SelectSingleNode("parent::*/@id");
		   if (idAttr != null)
			   m_sLogName = idAttr.InnerText;
		   else
			   m_sLogName = string.Empty;

		   Zalverex.QClick.Logging.Configuration.XmlConfig cfg = new Zalverex.QClick.Logging.Configuration.XmlConfig(config_props_elem);
		   string sFormatterPath = cfg.GetString("formatter_ref/@xpath");
		   m_formatter = (ILogFormatter)cfg.GetConfigObject(sFormatterPath);
		}
		public void Release()
		{
		}
		#endregion

		#endregion

		#region Utilities
		/// <summary>
		/// A formatter must be set first, through Initialize or the Formatter property. With none
		/// set, Format is called on null and throws.
		/// </summary>
		public void Write(LogEntry le)
		{
			string sLogMsg = m_formatter.Format(le);
			WriteToLog(sLogMsg);
		}
		
		protected void WriteToLog(string sLogMsg)
		{
			m_Access.WaitOne();
            Console.Write(sLogMsg);
			m_Access.ReleaseMutex();
		}
		#endregion

		#region Accessors
        public ILogFormatter Formatter
        {
           set
		   {
              m_formatter = value;
		   }

		   get
		   {
			   return m_formatter;
		   }
        }
      public string Id
      {
         set
         {
            m_sLogName = value;
         }

         get
         {
            return m_sLogName;
         }
      }
		#endregion
	}
}
