/*
 * Asks the user for a folder name, prefilled with the current time, and creates that folder under
 * a given parent directory. The constructor puts the control into the supplied IDialog and wires
 * both buttons. OK checks the name, builds the path, tries to create the directory and reports the
 * outcome through the NewFolder event, but leaves the dialog open; a subscriber can call Close.
 * Cancel reports Unknown with an empty name and closes the dialog. Just before the dialog closes,
 * the main window's UnAutoScreenCheck is called.
 */
using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.UI;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Zalverex.QCamera.Main
{
    /// <summary>
    /// SameToFolder means a directory already existed at the path. Unknown is what Cancel reports.
    /// </summary>
    public enum NewFolderResult
    {
        Unknown = 0,
        Failure = 1,
        Successful = 2,
        SameToFolder = 3
    }
    /// <summary>
    /// After OK, NewFolderName is the full path built from the root and the typed name. After
    /// Cancel, it is empty.
    /// </summary>
    public class NewFolderEventArgs : EventArgs
    {
        public NewFolderEventArgs(string newfoldername, NewFolderResult result)
        {
            _result = result;
            _newFolderName = newfoldername;
        }
        public string NewFolderName
        {
            get
            {
                return _newFolderName;
            }
        }

        public NewFolderResult OPResult
        {
            get
            {
                return _result;
            }
        }

        private string _newFolderName = string.Empty;
        private NewFolderResult _result = NewFolderResult.Unknown;
    }
    
    /// <summary>
    /// NewFlolderUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class NewFlolderUserControl : UserControl
    {
        public delegate void NewFolderDelegate(object sender, NewFolderEventArgs e);
        public event NewFolderDelegate NewFolder;

        Zalverex.JalteVio.UI.IDialog _dialog;
        NewFolderResult newfolderResult_ = NewFolderResult.Unknown;
        string strNewFolder_ = string.Empty;
        string strRoot_ = string.Empty;

        /// <summary>
        /// Being private, this constructor forces callers to supply a dialog and a parent
        /// directory.
        /// </summary>
        private NewFlolderUserControl() { }// 非法调用
        
        private void InitText()
        {
            lblFolderName.Content = ResService.GetString("FOLDER_NAME");
            txtName.WatermarkContent = ResService.GetString("INPUT_A_FOLDER_NAME");
            okbtn.Content = ResService.GetString("OK");
            canelbtn.Content = ResService.GetString("CANCLE");
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dlg">JalteVio.UI自定义对话框</param>
        /// <param name="parentDirectory">父目录</param>
        public NewFlolderUserControl(Zalverex.JalteVio.UI.IDialog dlg, string parentDirectory)
        {
            InitializeComponent();
            InitText();

            _dialog = dlg;
            _dialog.DisplayTitle = ResService.GetString("CREATE_NEW_FOLDER");
            _dialog.SetContent(this);
            strRoot_ = parentDirectory;

            // 为了提示信息能够切实周知，默认使用文本提示
            // 获得当前时间字符串
            txtName.Text =  DateTime.Now.ToString("yyyyMMddhh");
            canelbtn.Click += canelbtn_Click;
            okbtn.Click += okbtn_Click;

            // close前恢复自动屏保运行
            _dialog.BeforeClosed += _dialog_BeforeClosed;
        }

        void _dialog_BeforeClosed()
        {
            (System.Windows.Application.Current.MainWindow as MainWindow).UnAutoScreenCheck();
        }

        void okbtn_Click(object sender, RoutedEventArgs e)
        {
            // 确定按钮，创建文件夹
            // 用户输入的文件夹名称不能全是空格
            if (string.IsNullOrWhiteSpace(txtName.Text.Trim()))
            {
                // The warning leaves the dialog open so the user can correct the name.
                Zalverex.JalteVio.UI.MessageBox.Show(ResService.GetString("FOLDER_NAME_CANNOT_BE_EMPTY"), ResService.GetString("WARNING"), MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            // This overwrites strRoot_ with a version ending in a separator, so the name can be
            // appended directly: "D:\\Photos" plus "trip" gives "D:\\Photos\\trip".
            SetRootFolder(strRoot_);
            strNewFolder_ = strRoot_ + txtName.Text.Trim();
            newfolderResult_ = CreateFolder(strNewFolder_);


            // Every outcome is raised here, including Failure and SameToFolder.
            RaiseNewFolder(strNewFolder_, newfolderResult_);
        }

        void canelbtn_Click(object sender, RoutedEventArgs e)
        {
            // 触发新建文件夹事件
            RaiseNewFolder(string.Empty, NewFolderResult.Unknown);
            // 关闭自定义对话框
            _dialog.Close();
        }
        private void RaiseNewFolder(string dir, NewFolderResult r)
        {
            NewFolderEventArgs e = null;
            // The event args are built only when at least one handler is attached.
            if (NewFolder != null)
            {
                e = new NewFolderEventArgs(dir, r);
                NewFolder(this, e);
            }
        }
        /// <summary>
        /// 如果Root不是根目录，就要加上“\\”
        /// </summary>
        /// <param name="dir"></param>
        public void SetRootFolder(string dir)
        {
            // Only a bare "\\" is kept unchanged. Any other value, even one that already ends in a
            // backslash, gets one appended.
            if (dir.Equals("\\", StringComparison.CurrentCultureIgnoreCase))
            {
                strRoot_ = dir;
            }
            else
            {
                strRoot_ = dir + "\\";
            }
        }


        NewFolderResult CreateFolder(string dir)
        {
            // An existing directory is reported without trying to create it.
            if (System.IO.Directory.Exists(dir))
                return NewFolderResult.SameToFolder;

            // Any exception from CreateDirectory becomes Failure and its details are dropped. This
            // covers invalid characters, denied access, or a file already at that path.
            try
            {
                System.IO.Directory.CreateDirectory(dir);
            }
            catch
            {
                return NewFolderResult.Failure;
            }
            return NewFolderResult.Successful;
        }
        /// <summary>
        /// Lets the event subscriber close the dialog once it has handled the result.
        /// </summary>
        public void Close()
        {
            _dialog.Close();
        }
    }
}
