/*
 * A dialog window with its own title bar, whose content grid holds one replaceable element.
 * Dragging the title border moves the window, and the close button either closes or hides it
 * according to WhenCloseOperatorType. BeforeClosed is raised from the Closing event, so it fires
 * for a real close but not for Hide. The title properties pass straight through to the title
 * label. A keyboard button starts an on-screen keyboard process chosen by Windows version.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Zalverex.JalteVio.Common;

namespace Zalverex.JalteVio.UI
{
    /// <summary>
    /// QDialog.xaml 的交互逻辑
    /// </summary>
    public partial class QDialog : Window, IDialog
    {
        /// <summary>
        /// Holds the zero value of Close_Type until WhenCloseOperatorType sets it; only
        /// btnClosed_Click reads it.
        /// </summary>
        private Close_Type _type;

        /// <summary>
        /// 关闭事件的回调.
        /// </summary>
        public event Action BeforeClosed;

        /// <summary>
        /// 初始化一个 QDialog 类的新实例.
        /// </summary>
        public QDialog()
        {
            InitializeComponent();
            // Hooked in the constructor so that any Close call raises BeforeClosed, not only the
            // close button.
            Closing += QDialog_Closing;
            
        }

        /// <summary> 
        /// 关闭前操作
        /// </summary>
        /// <param name="sender">消息源</param>
        /// <param name="e">消息</param>
        void QDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

            // Subscribers get no CancelEventArgs, so they cannot stop the close. The null check
            // covers the case of no subscribers.
            if (BeforeClosed != null)
            {
                BeforeClosed();
            }
        }

        #region 自定义窗体 操作事件

        /// <summary>
        /// 响应鼠标按下事件
        /// </summary>
        /// <param name="sender"> 消息源</param>
        /// <param name="e">事件</param>
        private void titleBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove throws unless the left button is down, which this check ensures.
                this.DragMove();
            }
        }

        /// <summary>
        /// 响应关闭按钮点击事件
        /// </summary>
        /// <param name="sender">消息源</param>
        /// <param name="e">事件</param>
        private void btnClosed_Click(object sender, RoutedEventArgs e)
        {
            // Any Close_Type value other than Close or Hide leaves the window open.
            if (_type == Close_Type.Close)
            {
                this.Close();
                return;
            }
            if (_type == Close_Type.Hide)
            {
                // Hide raises no Closing event, so BeforeClosed does not fire and the window can
                // be shown again.
                this.Hide();
            }
        }

        #endregion

        #region 公开属性
        /// <summary>
        /// 标题
        /// </summary>
        public string DisplayTitle
        {
            get
            {
                // Throws when the label's Content is null, for example after DisplayTitle was set
                // to null.
                return this.lblTitle.Content.ToString();
            }
            set
            {
                this.lblTitle.Content = value;
            }
        }

        /// <summary>
        /// 标题字体种类
        /// </summary>
        public FontFamily TitleFontFamily
        {
            get
            {
                return this.lblTitle.FontFamily;
            }
            set
            {
                this.lblTitle.FontFamily = value;
            }
        }

        /// <summary>
        /// 标题大小
        /// </summary>
        public double TitleFontSize
        {
            get
            {
                return this.lblTitle.FontSize;
            }
            set
            {
                this.lblTitle.FontSize = value;
            }
        }

        /// <summary>
        /// 背景
        /// </summary>
        public Brush ContentBackground
        {
            get
            {
                return this.GridContent.Background;
            }
            set
            {
                this.GridContent.Background = value;
            }
        }

        /// <summary>
        /// 内容
        /// </summary>
        /// <param name="pUIElement"> UIElement</param>
        public void SetContent(UIElement pUIElement)
        {
            // Clearing first keeps at most one child, which GetContent relies on when it reads
            // index 0.
            GridContent.Children.Clear();
            GridContent.Children.Add(pUIElement);
        }

        /// <summary>
        /// 获取子元素集
        /// </summary>
        /// <returns>子元素</returns>
        public UIElement GetContent()
        {
            if (GridContent.Children.Count == 0)
            {
                // Null when the grid has no child.
                return null;
            }
            return GridContent.Children[0];
        }

        /// <summary>
        /// 关闭操作类型.
        /// </summary>
        public Close_Type WhenCloseOperatorType
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
            }
        }

        #endregion

        /// <summary>
        /// 启动系统键盘.
        /// </summary>
        /// <param name="sender">组建.</param>
        /// <param name="e">事件.</param>
        private void btnKey_Click(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            Version ver = Environment.OSVersion.Version;
            string OSKPath;

            Version win8 = new Version("6.2");
            // Version 6.2 and later use osk.exe from the system folder. Earlier versions use a
            // copy under OSK64 or OSK32 in the application directory, picked by OS bitness.
            if (ver.CompareTo(win8) >= 0)
            {
                OSKPath = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\osk.exe";
            }
            else if (Environment.Is64BitOperatingSystem)
            {
                OSKPath = AppDomain.CurrentDomain.BaseDirectory + "OSK64\\osk.exe";
            }
            else
            {
                OSKPath = AppDomain.CurrentDomain.BaseDirectory + "OSK32\\osk.exe";
            }
            startInfo.FileName = OSKPath;

            try
            {
                // A missing or failing executable is only logged, not rethrown, so the click has
                // no other visible effect.
                Process.Start(startInfo);
            }
            catch (Exception ee)
            {
                LogService.Error(ee.ToString());
            }
        }
    }

}
