/*
 * Toolbar for the capture window that reports which of its buttons was clicked. The constructor
 * loads each button's tooltip from ResService by key. A single click handler maps the clicked
 * button's Name to a WhichButtonClicked value and raises ButtonClicked with a ClickedEventArgs
 * carrying it. Save As first shows a file dialog; only on OK does it store the chosen file name in
 * the static defaultPath and raise the event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zalverex.JalteVio.Common;

namespace Zalverex.JalteVio.UI
{
    /// <summary>
    /// UCCaptureToolBar.xaml 的交互逻辑
    /// </summary>
    public partial class UCCaptureToolBar : UserControl
    {
        /// <summary>
        /// 文件保存路径
        /// </summary>
        public static string defaultPath = Environment.GetEnvironmentVariable("TEMP");

        /// <summary>
        /// 构造工具条实例
        /// </summary>
        public UCCaptureToolBar()
        {
            // The named buttons exist only after InitializeComponent, so InitText must run after
            // it.
            InitializeComponent();
            InitText();
        }

        /// <summary>
        /// 文字显示
        /// </summary>
        private void InitText()
        {
            btnExit.ToolTip = ResService.GetString("EXIT");
            btnCancel.ToolTip = ResService.GetString("CANCLE");
            btnCopy.ToolTip = ResService.GetString("CLIPBOARD");
            btnPublish.ToolTip = ResService.GetString("PUBLISH");
            btnSaveAs.ToolTip = ResService.GetString("SAVE_AS");
            btnClone.ToolTip = ResService.GetString("CLONE");
            btnOK.ToolTip = ResService.GetString("OK");
        }

        /// <summary>
        /// 单击工具条按钮事件
        /// </summary>
        public event EventHandler<ClickedEventArgs> ButtonClicked; 

        /// <summary>
        /// 单击按钮事件处理
        /// </summary>
        private void Button_OnClick(object sender, RoutedEventArgs e)
        {
            // With no subscribers nothing happens, and Save As does not even open its dialog.
            if (this.ButtonClicked != null)
            {
                // Dispatch goes by the Name set in XAML. A button whose name matches no case
                // raises nothing.
                string button = (sender as Button).Name;
                switch (button)
                {
                    case "btnExit":
                        this.ButtonClicked(sender, new ClickedEventArgs(WhichButtonClicked.Exit));
                        break;
                    case "btnCancel":
                        this.ButtonClicked(sender, new ClickedEventArgs(WhichButtonClicked.Cancel));
                        break;
                    case "btnCopy":
                        this.ButtonClicked(sender, new ClickedEventArgs(WhichButtonClicked.Copy));
                        break;
                    case "btnPublish":
                        this.ButtonClicked(sender, new ClickedEventArgs(WhichButtonClicked.Publish));
                        break;
                    case "btnOK":
                        this.ButtonClicked(sender, new ClickedEventArgs(WhichButtonClicked.Ok));
                        break;
                    case "btnSaveAs":
                        // Each filter entry is a label and a pattern separated by '|'. The five
                        // entries offer png, jpeg, jpg, gif and bmp, with png as the default
                        // extension.
                        System.Windows.Forms.SaveFileDialog sfDialog = new System.Windows.Forms.SaveFileDialog();
                        sfDialog.DefaultExt = "png";
                        string str = "png files(*.png)|*.png|";
                        str += "jpeg files(*.jpeg)|*.jpeg|";
                        str += "jpg files(*.jpg)|*.jpg|";
                        str += "gif files(*.gif)|*.gif|";
                        str += "bmp files(*.bmp)|*.bmp";
                        sfDialog.Filter = str;
                        // Cancelling the dialog leaves defaultPath unchanged and raises no event.
                        if (sfDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // The event args carry only the button, so subscribers get the chosen
                            // file name from this static field. It is shared by every toolbar
                            // instance, and the last Save As overwrites it.
                            UCCaptureToolBar.defaultPath = sfDialog.FileName;
                            this.ButtonClicked(sender, new ClickedEventArgs(WhichButtonClicked.SaveAs));
                        }
                        break;
                    case "btnClone":
                        this.ButtonClicked(sender, new ClickedEventArgs(WhichButtonClicked.Clone));
                        break;
                }
            }
        }
    }

    /// <summary>
    /// 定义一个自定义事件参数类
    /// </summary>
    public class ClickedEventArgs : EventArgs
    {
        /// <summary>
        /// 标记点击是哪一个按钮
        /// </summary>
        public WhichButtonClicked WhichButton { get; set; }

        /// <summary>
        /// 构造一个事件参数的实例
        /// </summary>
        public ClickedEventArgs(WhichButtonClicked button)
        {
            this.WhichButton = button;
        }
    } 
}
