using System.Windows.Controls;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>The slider of PercentSlider.</summary>
    public class FormatSlider : Slider
    {
    }
}
