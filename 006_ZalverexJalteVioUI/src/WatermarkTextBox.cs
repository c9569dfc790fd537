/*
 * A text box with two dependency properties, one for watermark content and one for the template
 * that displays it; both default to null. A default style key lets a theme style keyed to this
 * type supply its look. A press on a box that lacks keyboard focus is used only to give it focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Zalverex.JalteVio.UI
{
    public class WatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkContentProperty =
           DependencyProperty.Register("WatermarkContent", typeof(object), typeof(WatermarkTextBox),
           new UIPropertyMetadata(null));

        public static readonly DependencyProperty WatermarkTemplateProperty =
           DependencyProperty.Register("WatermarkTemplate", typeof(DataTemplate), typeof(WatermarkTextBox),
           new UIPropertyMetadata(null));


        static WatermarkTextBox()
        {
            // Without this override the control would pick up the plain TextBox style, so no
            // watermark template would apply.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(WatermarkTextBox), new FrameworkPropertyMetadata(typeof(WatermarkTextBox)));
        }

        public object WatermarkContent
        {
            get { return this.GetValue(WatermarkContentProperty); }
            set { this.SetValue(WatermarkContentProperty, value); }
        }

        public DataTemplate WatermarkTemplate
        {
            get { return (DataTemplate)this.GetValue(WatermarkTemplateProperty); }
            set { this.SetValue(WatermarkTemplateProperty, value); }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // When unfocused, the press is marked handled before focus is taken, so that first
            // click only focuses the box. Once focused, the event passes to the base unchanged.
            if (!IsKeyboardFocused)
            {
                e.Handled = true;
                Focus();
            }

            base.OnPreviewMouseLeftButtonDown(e);
        }
    }
}
