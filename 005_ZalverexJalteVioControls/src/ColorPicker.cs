using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// Drop-down of the named colours, one swatch each. Picking a swatch sets SelectedColor and
    /// raises SelectedColorChanged; setting SelectedColor from code raises nothing.
    /// </summary>
    public class ColorPicker : ComboBox
    {
        public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged;

        public Color SelectedColor { get; set; }

        public ColorPicker()
        {
            foreach (PropertyInfo property in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                Items.Add(new Rectangle { Width = 16, Height = 16, Fill = new SolidColorBrush((Color)property.GetValue(null, null)), ToolTip = property.Name });
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            Rectangle swatch = SelectedItem as Rectangle;
            if (swatch == null)
            {
                return;
            }
            Color old = SelectedColor;
            SelectedColor = ((SolidColorBrush)swatch.Fill).Color;
            if (SelectedColorChanged != null)
            {
                SelectedColorChanged(this, new RoutedPropertyChangedEventArgs<Color>(old, SelectedColor));
            }
        }
    }

    /// <summary>
    /// Colour picker of the property grid's colour editor. A picked colour goes to ColorAction,
    /// whose handlers write it to the bound page or pen.
    /// </summary>
    public class CustomColorPicker : ColorPicker
    {
        public static event System.Action<SolidColorBrush> ColorAction;

        public CustomColorPicker()
        {
            SelectedColorChanged += (sender, e) =>
            {
                if (ColorAction != null)
                {
                    ColorAction(new SolidColorBrush(e.NewValue));
                }
            };
        }

        /// <summary>
        /// Shows the starting colour without reporting it as a pick.
        /// </summary>
        public void setColor(SolidColorBrush brush)
        {
            SelectedColor = brush.Color;
            Background = brush;
        }
    }
}
