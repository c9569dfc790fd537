using System.Windows;
using System.Windows.Controls;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// Interaction logic for ProgressBar.xaml
    /// </summary>
    public partial class ProgressBar : UserControl
    {
        /// <summary>
        /// Wraps a single WPF ProgressBar named progressbar; it exposes no properties of its own.
        /// </summary>
        public ProgressBar()
        {
            InitializeComponent();
        }

    }
}
