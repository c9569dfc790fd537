/*
 * Plain window with only its designed content; it attaches a Closed handler that does no work.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Zalverex.QCamera.Main.WindowUI
{
    /// <summary>
    /// SplasherWindowUI.xaml 的交互逻辑
    /// </summary>
    public partial class SplasherWindowUI : Window
    {
        public SplasherWindowUI()
        {
            InitializeComponent();
            this.Closed += new EventHandler(SplasherWindowUI_Closed);
        }

        void SplasherWindowUI_Closed(object sender, EventArgs e)
        {

        }
    }
}
