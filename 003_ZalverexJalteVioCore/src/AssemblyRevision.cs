/// <summary>
/// Version constants filled in at build time. MainVersion and FullVersion must stay consistent with
/// Major, Minor, Build and Revision.
/// </summary>
internal static class AssemblyRevision
{
    ///<summary>主版本号</summary>
    public const string Major = "2";
    ///<summary>次版本号</summary>
    public const string Minor = "2";
    ///<summary>构建版本号</summary>
    public const string Build = "0";
    ///<summary>修订版本号</summary>
    public const string Revision = "223";

    /// <summary>
    /// 主版本（主版本+"."+次版本）
    /// </summary>
    public const string MainVersion = "2.2";

    /// <summary>
    /// 完整版本号（主版本+"."+次版本+"."+构建版本+"."+修订版本）
    /// </summary>
    public const string FullVersion = "2.2.0.223";

    /// <summary>
    /// 构建时间
    /// </summary>
    public const string BuildTime = "2021/05/18 13:49:25";

    /// <summary>
    /// 修订版本范围（工程当前所包含的最低和最高修订版本）
    /// </summary>
    public const string RevisionRange = "215:223";

    /// <summary>
    /// 修订版本混合情况（工程是否包含不同的修订版本）
    /// </summary>
    public const bool RevisionMixed = true;

    /// <summary>
    /// 修订情况（工作副本中，自上次构建版本后，代码差异情况）
    /// </summary>
    public const bool RevisionModified = true;
}
