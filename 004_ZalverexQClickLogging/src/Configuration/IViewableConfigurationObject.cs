using System;

namespace Zalverex.QClick.Logging.Configuration
{
	/// <summary>
	/// This is the base interface implemented by all configurable Zalverex.Logging objects
	/// that allow display of their editing forms - such as Exchange, SMTP, Email, File, EventViewer, Console
	/// log targets and others.
	/// </summary>
	public interface IViewableConfigurationObject
	{
		/// <summary>
		/// When bEditable is false, the returned view is meant for display only.
		/// </summary>
		IConfigurationView GetView( bool bEditable );
	}
}
