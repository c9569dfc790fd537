using System.Xml;


namespace Zalverex.QClick.Logging.Configuration
{
   /// <summary>
   /// This interface is implemented by all objects where when this object is
   /// specified in the configuration file, the object is expected to first
   /// interact with the XML section as provided by the initialization_section
   /// </summary>
   public interface IConfigurationObject
   {
      /// <summary>
      /// Called with the object's own section of the configuration file before the object is used.
      /// </summary>
      void Initialize( XmlElement initialization_section );
      string Id{ get; set; }
   }
}
