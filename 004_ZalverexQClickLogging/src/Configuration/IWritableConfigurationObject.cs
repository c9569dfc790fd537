using System.Xml;


namespace Zalverex.QClick.Logging.Configuration
{
   /// <summary>
   /// This interface is implemented by all configurable Zalverex.Logging objects that allow a
   /// configuration section to be written out
   /// that we later want to configure
   /// </summary>
   public interface IWritableConfigurationObject : IConfigurationObject
   {
      /// <summary>
      /// The factory is supplied so nested objects can write their own sections in the same format.
      /// </summary>
      XmlElement GetConfigurationSection( IConfigurationObjectFactory config_factory );
   }
}
