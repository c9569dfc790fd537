/*
 * Base for formatters: keeps a header, a delimiter and an id, leaves Format to subclasses, and
 * loads those three values from an XML configuration section through Initialize.
 */
using System.Xml;
using Zalverex.QClick.Logging.Configuration;

namespace Zalverex.QClick.Logging
{
    public abstract class LogFormatterBase : ILogFormatter,
                                                IConfigurationObject
    {
        /// <summary>
        /// Element names read by Initialize.
        /// </summary>
        public abstract class tag
        {
            public const string header = "header";
            public const string delimiter = "delimiter";
        }

        protected string m_sHeader;
        protected string m_sDelimiter;
        protected string m_sId;

       /// <summary>
       /// The default header is a row of underscores and the delimiter is " | "; subclass
       /// constructors run after this one and may replace both.
       /// </summary>
       public LogFormatterBase()
        {
            m_sHeader = "_______________________________________________________________________";
            m_sDelimiter = " | ";
            m_sId = string.Empty;
        }

        public LogFormatterBase(string sId)
        {
            m_sHeader = "_______________________________________________________________________";
            m_sDelimiter = " | ";
            m_sId = string.Empty;

            m_sId = sId;
        }

        public abstract string Format(LogEntry log_entry);

        #region IConfigurationObject Members

        /// <summary>
        /// Both configuration hooks return null here; subclasses may override them.
        /// </summary>
        public virtual XmlElement GetConfigurationSection(IConfigurationObjectFactory config_factory)
        {
            return null;
        }

        public virtual IConfigurationView GetView(bool bEditable)
        {
            return null;
        }

        /// <summary>
        /// The id comes from the parent element's id attribute; header and delimiter fall back to
        /// their current values, so defaults set by a constructor survive when the elements are
        /// absent, and SingleLineLogFormatter calls this before reading its own setting.
        /// </summary>
        public virtual void Initialize(XmlElement configuration_section)
        {
            XmlConfig cmap = new XmlConfig(configuration_section);

            m_sId = cmap.GetString("parent::*/@id");

            m_sHeader = cmap.GetString("header", m_sHeader);
            m_sDelimiter = cmap.GetString("delimiter", m_sDelimiter);
        }

        #endregion

        public string Header
        {
            get { return m_sHeader; }
            set { m_sHeader = value; }
        }

        public string Delimiter
        {
            get { return m_sDelimiter; }
            set { m_sDelimiter = value; }
        }

        public virtual string Id
        {
            get { return m_sId; }

            set { m_sId = value; }
        }
    }
}
