using System;
using System.Windows;
using System.Windows.Media;

namespace Zalverex.JalteVio.UI
{
    /// <summary>
    /// Contract for a dialog that has a title and a body whose content can be replaced.
    /// </summary>
    public interface IDialog
    {
        /// <summary>
        /// Raised before the dialog closes. Handlers should not assume the dialog is already gone.
        /// </summary>
        event Action BeforeClosed;
        
        /// <summary>
        /// 对话框的标题
        /// </summary>
        string DisplayTitle { get; set; }

        /// <summary>
        /// 对话框标题字体
        /// </summary>
        FontFamily TitleFontFamily { get; set; }

        /// <summary>
        /// 对话框标题字体大小
        /// </summary>
        double TitleFontSize { get; set; }

        /// <summary>
        /// 对话框Body域内容的背景
        /// </summary>
        Brush ContentBackground { get; set; }

        /// <summary>
        /// 设置Body域的内容
        /// </summary>
        void SetContent(UIElement pUIElement);

        /// <summary>
        /// 获取Body域的内容
        /// </summary>
        UIElement GetContent();

        /// <summary>
        /// 关闭Dialog对话框
        /// </summary>
        void Close();
        
        /// <summary>
        /// 指示对话框的关闭原因
        /// </summary>
        Nullable<bool> DialogResult { get; set; }
        
    }
}
