/*
 * Creates configuration objects from XML with a narrower lookup than DefaultConfigurationFactory.
 * It follows no xpath references and tries attributes before child elements for the assembly and
 * class. It passes the assembly path to ObjectFactory without combining it with this assembly's
 * directory. Both methods that would produce XML return null.
 */
using System;
using System.Xml;

using Zalverex.QClick.Common;

namespace Zalverex.QClick.Logging.Configuration
{
    public class SimpleConfigurationFactory : IConfigurationObjectFactory
    {
        public XmlElement CreateConfigurationObjectElement(IWritableConfigurationObject cobj, string sElementName)
        {
            return CreateConfigurationObjectElement(
                                            cobj,
                                            sElementName,
                                            tag.assembly_tag,
                                            tag.class_tag,
                                            tag.configuration_section);
        }

        public XmlElement CreateConfigurationObjectElement(
                                            IWritableConfigurationObject cobj,
                                            string sElementName,
                                            string sAssemblyElementName,
                                            string sClassElementName,
                                            string sConfigurationSectionName)
        {
            // Returns null whatever the arguments, so no element is produced for the object.
            return null;
        }

        public IConfigurationObject CreateObject(XmlElement elem)
        {
            // With these defaults the settings element is the configuration_section child, or elem
            // itself.
            return CreateObject(elem, tag.configuration_section, tag.assembly_tag, tag.class_tag);
        }

        /// <summary>
        /// sAssembly and sClass are the values themselves; the settings element is the
        /// configuration_section child when present, else elem.
        /// </summary>
        public IConfigurationObject CreateObject(XmlElement elem, string sAssembly, string sClass)
        {
            XmlElement config_element = elem.SelectSingleNode("configuration_section") as XmlElement;
            if (config_element == null)
            {
                config_element = elem;
            }
            IConfigurationObject cobj = ObjectFactory.CreateObject(sAssembly, sClass) as IConfigurationObject;
            if (cobj == null)
            {
                throw new Exception("Configuration object was not created");
            }
            cobj.Initialize(config_element);

            return cobj;
        }

        public IConfigurationObject CreateObject(XmlElement elem,
                                                    string sConfigPropElementName,
                                                    string sAssemblyElementName,
                                                    string sClassElementName)
        {
            XmlNode node;
            // Names are passed without a leading @, since one is prepended here to try the
            // attribute first and the child element second.
            node = elem.SelectSingleNode("@" + sAssemblyElementName);
            if (node == null)
            {
                node = elem.SelectSingleNode(sAssemblyElementName);
                if (node == null)
                {
                    throw new ArgumentException(
                        String.Format("\"{0}\" is not found in the XML element", sAssemblyElementName));
                }
            }
            string sAssembly = node.InnerText;
            // Unless the value looks like a drive path (second character ':') or a network path
            // (leading double backslash), a web request maps it into the application's bin folder;
            // otherwise it reaches ObjectFactory unchanged.
            if (sAssembly[1] != ':' && !sAssembly.StartsWith(@"\\") && System.Web.HttpContext.Current != null)
            {
                sAssembly = System.Web.HttpContext.Current.Server.MapPath(@"bin\" + sAssembly);
            }

            node = elem.SelectSingleNode("@" + sClassElementName);
            if (node == null)
            {
                node = elem.SelectSingleNode(sClassElementName);
                if (node == null)
                {
                    throw new ArgumentException(
                        String.Format("\"{0}\" is not found in the XML element", sClassElementName));
                }
            }
            string sClass = node.InnerText;

            XmlElement config_element = elem.SelectSingleNode(sConfigPropElementName) as XmlElement;
            if (config_element == null)
            {
                config_element = elem;
            }

            // A created object that is not an IConfigurationObject becomes null through the cast
            // and raises the exception below.
            IConfigurationObject cobj = ObjectFactory.CreateObject(sAssembly, sClass) as IConfigurationObject;
            if (cobj == null)
            {
                throw new Exception("Configuration object was not created");
            }
            cobj.Initialize(config_element);

            return cobj;
        }

        public XmlElement GetEmptyConfigurationSectionElement()
        {
            // Returns null, where DefaultConfigurationFactory returns an empty
            // configuration_section element.
            return null;
        }

        /// <summary>
        /// Only the names this factory's defaults use; there is no initialization_section, file or
        /// xpath.
        /// </summary>
        public abstract class tag
        {
            public const string configuration_section = "configuration_section";
            public const string assembly_tag = "assembly";
            public const string class_tag = "class";
            public const string id = "id";
        }
    }
}
