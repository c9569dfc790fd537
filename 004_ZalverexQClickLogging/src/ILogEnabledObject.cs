namespace Zalverex.QClick.Logging
{
	/// <summary>
	/// Interface to be implemented by classes that write log messages
	/// </summary>
	public interface ILogEnabledObject
	{
		/// <summary>
		/// Lets a host inject the proxy the object writes through.
		/// </summary>
		ILogProxy LogProxy{ get; set; }
	}
}
