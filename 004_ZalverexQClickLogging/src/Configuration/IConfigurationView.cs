/*
 * Contract for a configuration view initialized from an XML node.
 */
using System.Xml;

namespace Zalverex.QClick.Logging.Configuration
{
	public interface IConfigurationView
	{
		void Init( XmlNode n );
		void OnClose();
		void OnShow();
	}
}
