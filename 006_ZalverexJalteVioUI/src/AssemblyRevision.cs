/*
 * Version constants for the assembly, matching its file version attribute, plus the revision range
 * it was built from and flags marking those revisions as mixed and modified.
 */
using System.Reflection;

[assembly: AssemblyFileVersion("2.8.0.311")]

internal static class AssemblyRevision
{
    public const string Major = "2";
    public const string Minor = "8";
    public const string Build = "0";
    public const string Revision = "311";
    public const string MainVersion = "2.8";
    public const string FullVersion = "2.8.0.311";
    public const string BuildTime = "2026/03/24 11:32:09";
    public const string RevisionRange = "284:311";
    public const bool RevisionMixed = true;
    public const bool RevisionModified = true;
}
