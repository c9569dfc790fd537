using System.Windows;

namespace Zalverex.QCamera.Main.WindowUI
{
    /// <summary>
    /// Shown by DocumentUserControl while a document opens; it holds the running progress bar.
    /// </summary>
    public partial class ProgressBarUI : Window
    {
        public ProgressBarUI()
        {
            InitializeComponent();
        }
    }
}
