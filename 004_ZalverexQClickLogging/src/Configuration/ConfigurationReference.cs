/*
 * Holds a file path and an XPath expression, read from an element's file and xpath attributes,
 * that point to a referenced configuration element.
 */
namespace Zalverex.QClick.Logging.Configuration
{
    public class ConfigurationReference
    {
        private string configFile;

        public string ConfigurationFile
        {
            get { return configFile; }
            set { configFile = value; }
        }
        private string xPath;

        public string XPath
        {
            get { return xPath; }
            set { xPath = value; }
        }
    }
}
