/*
 * Pairs a log target with a location filter; both are public fields and either may be null.
 */
namespace Zalverex.QClick.Logging
{
	public class LogTargetReference
	{
		public ILogTarget Target;
		public ILocationFilter LocationFilter;

		public LogTargetReference()
		{
			Target = null;
			LocationFilter = null;
		}

		public LogTargetReference(ILogTarget target, ILocationFilter filter)
		{
			Target = target;
			LocationFilter = filter;
		}		
	}
}
