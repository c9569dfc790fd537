namespace Zalverex.JalteVio.UI
{
    /// <summary>
    /// 对话框中被点击的按钮
    /// </summary>
    public enum WhichButtonClicked
    {
        /// <summary>
        /// Starts at 1, so the default value 0 matches no button.
        /// </summary>
        Ok = 1,
        Copy,
        Publish,
        Cancel,
        Exit,
        SaveAs,
        Clone
    }
}
