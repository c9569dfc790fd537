/*
 * A slider control for opacity that reports whole percentages through the static OpacityAction
 * event. It keeps the last known opacity on a 0–1 scale in the static sendOpacity, so an instance
 * constructed later starts from that value.
 */
using System.Windows;
using System.Windows.Controls;
using System;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// 透明度优化控件
    /// </summary>
    public partial class OpacityControl : UserControl
    {
        public static DependencyProperty TransparencyProperty =
          DependencyProperty.Register("TransparencyProperty",
          typeof(double),
          typeof(OpacityControl),
          null);
        /// <summary>
        /// Shared by all instances: setVale writes it directly and the Transparency setter writes
        /// value/100, so both keep the 0–1 scale.
        /// </summary>
        public static double sendOpacity = 0;
        public static event Action<double> OpacityAction;
        public OpacityControl()
        {
            InitializeComponent();
            // Seeds only when a positive opacity is known and this instance's Transparency is
            // still at its default of 0. For example, 0.37 shows "0.37" on the label and moves the
            // slider to 37.
            if (sendOpacity > 0 && Transparency == 0)
            {
                this.lbl.Content = sendOpacity.ToString();
                this.slider.Value = sendOpacity * 100;
            }
        }
        public void setVale(double str)
        {
            sendOpacity = str;
        }
        public double Transparency
        {
            get
            {
                return (double)this.GetValue(TransparencyProperty);
            }
            set
            {
                this.SetValue(TransparencyProperty, value);
                sendOpacity = value / 100;
                if (OpacityAction != null)
                {
                    OpacityAction(value);
                }
            }
        }
        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Truncates toward zero, so 37.9 becomes 37. Transparency then stores 0.37 in
            // sendOpacity and raises OpacityAction with 37.
            int opact = (int)e.NewValue;
            this.lbl.Content = opact.ToString();
            this.Transparency = opact;
        }
    }
}
