using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Zalverex.QCamera.Main.Controls.AngelControl
{
    /// <summary>
    /// Picks a rotation angle of 0 to 360 degrees with a slider; Angle follows the slider and
    /// setting Angle moves it.
    /// </summary>
    public class AngleRotateUserControl : UserControl
    {
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(AngleRotateUserControl),
            new PropertyMetadata(0.0));

        public AngleRotateUserControl()
        {
            Slider slider = new Slider() { Minimum = 0, Maximum = 360, TickFrequency = 90, TickPlacement = System.Windows.Controls.Primitives.TickPlacement.BottomRight };
            slider.SetBinding(Slider.ValueProperty, new Binding("Angle") { Source = this, Mode = BindingMode.TwoWay });
            Content = slider;
        }

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }
    }
}
