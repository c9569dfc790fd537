namespace Zalverex.QClick.Logging
{
	/// <summary>
	/// Interface implemented by filters that decide whether a location passes.
	/// </summary>
	public interface ILocationFilter
	{
		/// <summary>
		/// Returns true when a message at the given location should reach the target it is paired
		/// with.
		/// </summary>
		bool Passed( string sLocation );
	}
}
