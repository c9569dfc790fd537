namespace Zalverex.JalteVio.UI
{
    /// <summary>
    /// 控制Dialog关闭方式
    /// </summary>
    public enum Close_Type
    {
        /// <summary>
        /// 完全关闭
        /// </summary>
        Close,
        /// <summary>
        /// 隐藏
        /// </summary>
        Hide
    }
}
