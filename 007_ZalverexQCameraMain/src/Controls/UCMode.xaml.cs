/*
 * Selection and play-mode toolbar. On first load it binds a ModeViewModel over the main window's
 * canvas and checks the selector button, which Reset checks again.
 */
using Zalverex.JalteVio.Controls;
using Zalverex.JalteVio.Common;
using System.Windows;
using System.Windows.Controls;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// UCMode.xaml 的交互逻辑
    /// </summary>
    public partial class UCMode : UserControl
    {
        //模式工具条
        private ModeViewModel _modeViewModel;

        //画布
        private QCanvas qCanvas;
        public UCMode()
        {
            InitializeComponent();
            InitText();
            this.Loaded += UCMode_Loaded;
        }

        private void InitText()
        {
            rbtnSelector.ToolTip = ResService.GetString("SELECT");
            rbtnPlayMode.ToolTip = ResService.GetString("PLAY_MODE");
        }

        public void ReLoadText()
        {
            this.InitText();
        }

        private void UCMode_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs the setup only once; a later Loaded keeps the existing view model and
            // selection.
            if (_modeViewModel == null)
            {
                
                qCanvas = (Application.Current.MainWindow as MainWindow).diagram;
                _modeViewModel = new ModeViewModel(this, qCanvas);
                this.DataContext = _modeViewModel;

                // Starts the toolbar in selection mode on first load.
                rbtnSelector.IsChecked = true;
            }
        }

        /// <summary>
        /// 选中选择按钮
        /// </summary>
        public void Reset()
        {
            rbtnSelector.IsChecked = true;
        }
    }
}
