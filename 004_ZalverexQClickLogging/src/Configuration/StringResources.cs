using System;
using System.IO;

namespace Zalverex.QClick.Logging.Configuration
{
    /// <summary>
    /// Manages access to application string resources.
    /// 
    /// This class allows application to retrive text string definitions from XML file. String
    /// definitions include support for parameters replacement.
    /// 
    /// In addition this class provides support for two string definitions per string tag.
    /// This fuction allows the application to distinguish between different user settings or user 
    /// preferences. For example, two versions of "Help" string definitions for novice user 
    /// ("verbose") and for experienced user ("concise"). Depending on the resource version, 
    /// this class automaticaly choses the appropriate string defintion to retrieve.
    /// 
    /// 
    /// Sample XML file with resources
    /// 
    /// <messages>
    ///	    <message tag="label_triggering_canceled">
    ///	    <verbose>Canceled reading data from instrument # {0}.(Warehouse # {1}) </verbose>
    ///	    <concise>Canceled reading data. Instr # {0} in warehouse # {1}</concise>
    ///	    </message>
    ///	    <message tag="bad_iteration_id">
    ///		    <verbose>Iteration monitoring for id {0} in instrument {1} has stopped</verbose>
    ///		    <concise>Iteration {0} stopped for instr {1}</concise>
    ///	    </message>
    /// </messages>
    /// 
    /// 
    /// </summary>
    public class StringResources
    {
        protected XmlConfig m_defs;
        protected string m_sResourceVersion;
        protected ILogProxy m_LogProxy;

        public StringResources(XmlConfig config)
        {
            // Ends up the same as the assignment below; the version always falls back to "default"
            // unless a caller passes one.
            m_sResourceVersion = "default";
            m_LogProxy = new ZeroLogProxy();
            m_sResourceVersion = "default";
            m_defs = config;
        }

        public StringResources(string sXmlDefinitionsFile)
        {
            m_sResourceVersion = "default";
            m_LogProxy = new ZeroLogProxy();

            m_sResourceVersion = "default";
            // A missing file is not an error here; it makes the indexers throw when they are first
            // used.
            if (sXmlDefinitionsFile != null && File.Exists(sXmlDefinitionsFile))
            {
                m_defs = new XmlConfig(sXmlDefinitionsFile);
            }
            else
            {
                m_defs = null;
            }
        }

        public StringResources(XmlConfig config, string sResourceVersion)
        {
            m_sResourceVersion = "default";
            m_LogProxy = new ZeroLogProxy();
            m_sResourceVersion = sResourceVersion;
            m_defs = config;
        }

        public StringResources(string sXmlDefinitionsFile, string sResourceVersion)
        {
            m_sResourceVersion = "default";
            m_LogProxy = new ZeroLogProxy();
            m_sResourceVersion = sResourceVersion;
            if (sXmlDefinitionsFile != null && File.Exists(sXmlDefinitionsFile))
            {
                m_defs = new XmlConfig(sXmlDefinitionsFile);
            }
            else
            {
                m_defs = null;
            }
        }

        public ILogProxy LogProxy
        {
            get
            {
                return m_LogProxy;
            }
            set
            {
                // Null is replaced with the no-op proxy so m_LogProxy is never null; the proxy is
                // also passed to the loaded definitions.
                if (value == null)
                {
                    m_LogProxy = new ZeroLogProxy();
                }
                else
                {
                    m_LogProxy = value;
                }
                if (m_defs != null)
                {
                    m_defs.LogProxy = m_LogProxy;
                }
            }
        }

        public string this[string sTag]
        {
            get
            {
                // Thrown when no definitions were loaded, whether the file was missing or a null
                // config was passed.
                if (m_defs == null)
                {
                    throw new Exception("No XML definition file was specified");
                }
                return m_defs.GetStringResource(sTag, m_sResourceVersion);
            }
        }

        public string this[string sTag, Object[] args]
        {
            get
            {
                if (m_defs == null)
                {
                    throw new Exception("No XML definition file was specified");
                }
                // args fill the numbered placeholders in the chosen text, such as {0} and {1} in
                // the sample.
                return m_defs.GetStringResource(sTag, m_sResourceVersion, args);
            }
        }
    }
}
