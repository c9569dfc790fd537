/*
 * Shows the start view laid out in its markup; the code only loads that markup.
 */
using System.Windows.Controls;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// UCStart.xaml 的交互逻辑
    /// </summary>
    public partial class UCStart : UserControl
    {
        public UCStart()
        {
            InitializeComponent();
        }
    }
}
