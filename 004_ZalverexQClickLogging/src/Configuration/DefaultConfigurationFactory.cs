/*
 * Builds configuration objects from XML and turns them back into XML. The CreateObject overloads
 * first follow an optional xpath reference to another element. They then read an assembly path and
 * a class name from attributes or child elements and choose a settings element. Finally they
 * create the instance through ObjectFactory and pass the settings element to its Initialize
 * method. CreateConfigurationObjectElement works the other way, packing an object's id, assembly,
 * class and own section into a new standalone element. Names default to the constants in the
 * nested tag class, and callers can override them.
 */
using System;
using System.IO;
using System.Xml;

using Zalverex.QClick.Common;

namespace Zalverex.QClick.Logging.Configuration
{
    public class DefaultConfigurationFactory : IConfigurationObjectFactory
    {
        /// <summary>
        /// Uses the tag defaults; since neither name starts with @, assembly and class are written
        /// as child elements.
        /// </summary>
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
            XmlDocument doc = new XmlDocument();
            XmlElement elem = doc.CreateElement(sElementName);
            doc.AppendChild(elem);

            // The id attribute is written only when Id is neither null nor empty.
            if (cobj.Id != null && cobj.Id != String.Empty)
            {
                doc.DocumentElement.SetAttribute(tag.id, cobj.Id);
            }

            if (sAssemblyElementName.StartsWith("@"))
            {
                doc.DocumentElement.SetAttribute(sAssemblyElementName.Substring(1), ObjectFactory.GetAssemblyName(cobj));
            }
            else
            {
                elem = doc.CreateElement(sAssemblyElementName);
                elem.InnerText = ObjectFactory.GetAssemblyName(cobj);
                doc.DocumentElement.AppendChild(elem);
            }

            if (sClassElementName.StartsWith("@"))
            {
                doc.DocumentElement.SetAttribute(sClassElementName.Substring(1), ObjectFactory.GetClassName(cobj));
            }
            else
            {
                elem = doc.CreateElement(sClassElementName);
                elem.InnerText = ObjectFactory.GetClassName(cobj);
                doc.DocumentElement.AppendChild(elem);
            }

            // The object's section belongs to another document, so it is deep-copied with
            // ImportNode before appending; appending it directly would throw. With no section from
            // the object, an empty configuration_section child is added instead.
            XmlElement config_section_elem = cobj.GetConfigurationSection(this);
            if (config_section_elem != null)
            {
                XmlElement result = doc.ImportNode(config_section_elem, true) as XmlElement;
                doc.DocumentElement.AppendChild(result);
            }
            else
            {
                elem = doc.CreateElement("configuration_section");
                doc.DocumentElement.AppendChild(elem);
            }

            return doc.DocumentElement;
        }

        /// <summary>
        /// With these defaults an initialization_section child is preferred over
        /// configuration_section as the settings element.
        /// </summary>
        public IConfigurationObject CreateObject(XmlElement elem)
        {
            return CreateObject(elem, tag.configuration_section, tag.initialization_section, tag.assembly_tag, tag.class_tag);
        }

        /// <summary>
        /// Here sAssembly and sClass are the assembly path and class name themselves, not element
        /// names, and go to ObjectFactory without reference resolution or the AssemblyDirectory
        /// combination.
        /// </summary>
        public IConfigurationObject CreateObject(XmlElement elem, string sAssembly, string sClass)
        {
            // The settings element is found by fixed names: initialization_section first, then
            // configuration_section, then elem itself.
            XmlElement config_element = elem.SelectSingleNode("initialization_section") as XmlElement;
            if (config_element == null)
            {
                config_element = elem.SelectSingleNode("configuration_section") as XmlElement;
                if (config_element == null)
                {
                    config_element = elem;
                }
            }
            // The as cast turns an object that is not an IConfigurationObject into null, which
            // raises the exception below.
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
            return CreateObject(elem, 
                                sConfigPropElementName,
                                tag.initialization_section, 
                                sAssemblyElementName, 
                                sClassElementName);
        }

        public IConfigurationObject CreateObject(XmlElement elem, 
                                                    string sConfigPropElementName,
                                                    string sDefaultConfigPropElementName,
                                                    string sAssemblyElementName, 
                                                    string sClassElementName)
        {
            // If elem has an xpath attribute, the referenced element replaces it for all later
            // lookups; when the XPath matches nothing, the reference is null and elem is kept.
            XmlElement ref_elem = GetReferenceElement(elem);
            if (ref_elem != null)
            {
                elem = ref_elem;
            }
            XmlNode node;

            // Both forms are accepted whichever the caller passes: assembly tries the <assembly>
            // child, then the attribute; @assembly tries the attribute, then the child.
            // ArgumentException is thrown only when both miss.
            node = elem.SelectSingleNode(sAssemblyElementName);
            if (node == null)
            {
                if (sAssemblyElementName.StartsWith("@"))
                {
                    node = elem.SelectSingleNode(sAssemblyElementName.Substring(1));
                    if (node == null)
                    {
                        throw new ArgumentException(
                            String.Format("\"{0}\" is not found in the XML element", sAssemblyElementName));
                    }
                }
                else
                {
                    node = elem.SelectSingleNode("@" + sAssemblyElementName);
                    if (node == null)
                    {
                        throw new ArgumentException(
                            String.Format("\"{0}\" is not found in the XML element", sAssemblyElementName));
                    }
                }
            }
            string sAssembly = node.InnerText;
            // A second character of ':' marks a drive path and a leading double backslash a
            // network path; any other value is mapped into the web application's bin folder during
            // a web request. The value needs at least two characters, since index 1 is read.
            if (sAssembly[1] != ':' && !sAssembly.StartsWith(@"\\") && System.Web.HttpContext.Current != null)
            {
                sAssembly = System.Web.HttpContext.Current.Server.MapPath(@"bin\"+sAssembly);
            }

            // The class name uses the same two-form fallback as the assembly.
            node = elem.SelectSingleNode(sClassElementName);
            if (node == null)
            {
                if (sClassElementName.StartsWith("@"))
                {
                    node = elem.SelectSingleNode(sClassElementName.Substring(1));
                    if (node == null)
                    {
                        throw new ArgumentException(
                            String.Format("\"{0}\" is not found in the XML element", sClassElementName));
                    }
                }
                else
                {
                    node = elem.SelectSingleNode("@" + sClassElementName);
                    if (node == null)
                    {
                        throw new ArgumentException(
                            String.Format("\"{0}\" is not found in the XML element", sClassElementName));
                    }
                }
            }
            string sClass = node.InnerText;

            // The default settings name is tried before sConfigPropElementName, so with the
            // defaults initialization_section wins over configuration_section.
            XmlElement config_element = elem.SelectSingleNode(sDefaultConfigPropElementName) as XmlElement;
            if (config_element == null)
            {
                config_element = elem.SelectSingleNode(sConfigPropElementName) as XmlElement;
                if (config_element == null)
                {
                    config_element = elem;
                }
            }

            // Path.Combine returns sAssembly unchanged when it is rooted, so only relative names
            // such as Foo.dll are resolved against this assembly's directory.
            IConfigurationObject cobj = ObjectFactory.CreateObject(Path.Combine(AssemblyDirectory, sAssembly), sClass) as IConfigurationObject;
            if (cobj == null)
            {
                throw new Exception("Configuration object was not created");
            }
            cobj.Initialize(config_element);

            return cobj;
        }

        /// <summary>
        /// CodeBase is a file URI; its escaped path is unescaped, turning %20 into a space, before
        /// the directory part is taken.
        /// </summary>
        public static string AssemblyDirectory
        {
            get
            {
                UriBuilder uri = new UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
            }
        }

        /// <summary>
        /// Returns null unless elem has an xpath attribute, even if a file attribute is present;
        /// without a file attribute ConfigurationFile stays null, which GetReferenceElement reads
        /// as the current document.
        /// </summary>
        protected ConfigurationReference GetConfigurationReference(XmlElement elem)
        {
            ConfigurationReference re = new ConfigurationReference();
            if (elem.HasAttribute(tag.file))
            {
                re.ConfigurationFile = elem.GetAttribute(tag.file);                
            }
            else
            {
                re.ConfigurationFile = null;
            }
            if (elem.HasAttribute(tag.xpath))
            {
                re.XPath = elem.GetAttribute(tag.xpath);
                return re;
            }
            return null;
        }

        /// <summary>
        /// Each call returns the root of a new document holding only that element.
        /// </summary>
        public XmlElement GetEmptyConfigurationSectionElement()
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement(tag.configuration_section));
            return doc.DocumentElement;
        }

        /// <summary>
        /// A named file is loaded into a new document with no XmlResolver, so external DTDs and
        /// entities are not fetched; otherwise the XPath runs on elem's own document. The result is
        /// cast to XmlElement, so an XPath selecting an attribute or text node throws
        /// InvalidCastException.
        /// </summary>
        protected XmlElement GetReferenceElement(XmlElement elem)
        {
            ConfigurationReference re = GetConfigurationReference(elem);
            if (re == null)
            {
                return null;
            }
            XmlDocument doc;
            if (re.ConfigurationFile == null)
            {
                doc = elem.OwnerDocument;
            }
            else
            {
                doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(re.ConfigurationFile);
            }
            elem = (XmlElement) (doc.SelectSingleNode(re.XPath));

            return elem;
        }

        public abstract class tag
        {
            public const string configuration_section = "configuration_section";
            public const string initialization_section = "initialization_section";
            public const string assembly_tag = "assembly";
            public const string class_tag = "class";
            public const string id = "id";
            public const string file = "file";
            public const string xpath = "xpath";
        }
    }
}
