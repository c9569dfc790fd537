/*
 * Declares a factory contract that works in both directions: building XmlElements from
 * IWritableConfigurationObject instances, and creating IConfigurationObject instances from
 * XmlElements.
 */
using System.Xml;


namespace Zalverex.QClick.Logging.Configuration
{
   /// <summary>
   /// This provides a generic interface for over all instantiation model
   /// for all Zalverex.QClick configurable objects
	/// </summary>
	public interface IConfigurationObjectFactory
	{
      XmlElement CreateConfigurationObjectElement( IWritableConfigurationObject cobj, string sElementName );
      /// <summary>
      /// Same as the overload above, but the caller also names the assembly, class and
      /// configuration section elements.
      /// </summary>
      XmlElement CreateConfigurationObjectElement( IWritableConfigurationObject cobj, string sElementName, string sAssemblyElementName, 
         string sClassElementName, string sConfigurationSectionName );
      XmlElement GetEmptyConfigurationSectionElement();

      IConfigurationObject CreateObject( XmlElement elem );
      IConfigurationObject CreateObject( XmlElement elem, string sAssembly, string sClass );
      IConfigurationObject CreateObject( XmlElement elem, string sConfigPropElementName, string sAssemblyElementName, 
         string sClassElementName );
   }
}
