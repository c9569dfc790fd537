/// <summary>
/// Holds version constants for the assembly. FullVersion joins Major, Minor, Build and Revision
/// with dots, and MainVersion joins Major and Minor.
/// </summary>
internal static class AssemblyRevision
{
    public const string Major = "7";
    public const string Minor = "0";
    public const string Build = "3";
    public const string Revision = "1647";
    public const string MainVersion = "7.0";
    public const string FullVersion = "7.0.3.1647";
    public const string BuildTime = "2012/04/17 15:04:01";
    public const string RevisionRange = "1647";
    public const bool RevisionMixed = false;
    public const bool RevisionModified = true;
}
