using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.UI;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Zalverex.QCamera.Main
{
    /// <summary>
    /// Interaction logic for AboutUserControl.xaml
    /// </summary>
    public partial class AboutUserControl : UserControl
    {
        /// <summary>
        /// Host dialog, assigned only by the public constructor and closed from the button's click
        /// handler.
        /// </summary>
        private IDialog _dialog;

        private AboutUserControl()
        {
            this.InitializeComponent();
            InitText();
        }

        private void InitText()
        {
            this.Product.Text = ResService.GetString("QCAMERA_V0");
            this.Copyright.Text = ResService.GetString("COPYRIGHT");
            this.Copyright_2.Text = ResService.GetString("ALL_RIGHTS_RESERVED");
            this.Cancel.Content = ResService.GetString("OK");
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dialog">对话框</param>
        public AboutUserControl(IDialog dialog)
            : this()
        {
            _dialog = dialog;
            _dialog.DisplayTitle = ResService.GetString("ABOUT_QCAMERA");
            _dialog.SetContent(this);

            Cancel.Click += (sender, e) =>
            {
                _dialog.Close();
            };

            InitCopyRIghtInformation();
            Cancel.Focus();
        }

        /// <summary>
        /// 初始化版权信息
        /// </summary>
        private void InitCopyRIghtInformation()
        {
            string strVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
            if (strVersion.Length > 0)
            {
                var versionBytes = strVersion.Split('.');
                if (versionBytes.Length == 4)
                {
                    strVersion = $"{versionBytes[0]}.{versionBytes[1]} x64";

                }
            }

            Product.Text = ResService.GetString("QCAMERA_V") + strVersion;
            Copyright.Text = ResService.GetString("COPYRIGHT") + " © 2007-" + DateTime.Now.Year.ToString() + " " + ResService.GetString("ZALVEREX_BELSAVIK");
        }

        /// <summary>
        /// 转到指定网站
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBlock_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the event handled stops it from being routed further.
            e.Handled = true;
        }

        /// <summary>
        /// 双击版本信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Point pp = e.GetPosition(this);
            // Only reacts within 5 pixels of the control's right edge and 5 pixels of its top.
            if (pp.X >= this.Width - 5 && pp.Y <= 5)
            {
                string strVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
                if (strVersion.Length > 0)
                {
                    var versionBytes = strVersion.Split('.');
                    if (versionBytes.Length == 4)
                    {
                        strVersion = $"{versionBytes[0]}.{versionBytes[1]} ({versionBytes[3]}) x64";
                    }
                }
                Product.Text = ResService.GetString("QCAMERA_V") + strVersion;
            }
        }
    }
}
