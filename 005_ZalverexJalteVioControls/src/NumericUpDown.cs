/*
 * Builds its whole UI in code: a text box docked beside a one-column, two-row grid of repeat
 * buttons. Value is a decimal dependency property that binds two-way by default. The buttons step
 * it by one, and the text box commits on losing focus. OnValueChanged copies each new value into
 * the text, which keeps the text and Value in step.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// Whole-number box with up and down buttons. Value never goes below 0; text that does not
    /// parse is put back to the current value.
    /// </summary>
    public class NumericUpDown : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        private readonly TextBox text = new TextBox { VerticalContentAlignment = VerticalAlignment.Center, Text = "0" };

        public NumericUpDown()
        {
            RepeatButton up = new RepeatButton { Content = "\u25B2", FontSize = 7 };
            RepeatButton down = new RepeatButton { Content = "\u25BC", FontSize = 7 };
            up.Click += (s, e) => Value++;
            // At 0 this asks for -1, which CoerceValue turns back into 0.
            down.Click += (s, e) => Value--;
            text.LostFocus += (s, e) =>
            {
                decimal v;
                if (decimal.TryParse(text.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out v))
                {
                    // Cuts toward zero, e.g. "7.9" gives 7, and "-3.5" gives -3, which is then
                    // coerced to 0.
                    Value = decimal.Truncate(v);
                }
                // Runs even when Value did not change and OnValueChanged stays silent. So with
                // Value 5, typed "5.4" or "abc" is put back to "5".
                text.Text = Value.ToString(CultureInfo.CurrentCulture);
            };
            UniformGrid buttons = new UniformGrid { Rows = 2, Columns = 1, Width = 16 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Right);
            panel.Children.Add(buttons);
            panel.Children.Add(text);
            Content = panel;
        }

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            // Negative values become 0; there is no upper limit.
            return (decimal)value < 0 ? 0m : value;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDown)d).text.Text = ((decimal)e.NewValue).ToString(CultureInfo.CurrentCulture);
        }
    }
}
