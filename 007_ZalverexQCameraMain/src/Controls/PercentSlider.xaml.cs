/*
 * Code-behind for a slider user control. It registers dependency properties for the range, current
 * value, label, tool tip format, image and tool tip precision, wraps each one in a CLR property,
 * and forwards the button click to ClickEvent. Every wrapper reads and writes through GetValue and
 * SetValue, so values set in code, by styles or by bindings all go to the same store.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// Interaction logic for PercentSlider.xaml
    /// </summary>
    public partial class PercentSlider : UserControl
    {
        public PercentSlider()
        {
            InitializeComponent();
        }

        #region Dependency Property Defines

        /// <summary>
        /// The default maximum is Double.MaxValue, so with the default minimum of 0 the range has
        /// no practical upper bound until a caller sets one.
        /// </summary>
        public static DependencyProperty SliderMaxValueProperty = DependencyProperty.Register("SliderMaxValue", typeof(Double), typeof(PercentSlider),
                                                                               new FrameworkPropertyMetadata(Double.MaxValue));

        public static DependencyProperty SliderMinValueProperty = DependencyProperty.Register("SliderMinValue", typeof(Double), typeof(PercentSlider),
                                                                             
                                                                             new FrameworkPropertyMetadata(0.0));

        /// <summary>
        /// BindsTwoWayByDefault makes a binding with no explicit Mode write slider changes back to
        /// its source; Journal keeps the value in the navigation journal.
        /// </summary>
        public static DependencyProperty SliderValueProperty = DependencyProperty.Register("SliderValue", typeof(Double), typeof(PercentSlider),
                                                                              new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal));

        public static DependencyProperty LabelTitleProperty = DependencyProperty.Register("LabelTitle", typeof(string), typeof(PercentSlider),
                                                                new FrameworkPropertyMetadata(string.Empty));

        public static DependencyProperty FormatToolTipProperty = DependencyProperty.Register("FormatToolTip", typeof(string), typeof(PercentSlider),
                                                                new FrameworkPropertyMetadata("{}{0}"));

        public static DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(PercentSlider),
                                                                              new FrameworkPropertyMetadata(null));

        public static DependencyProperty AutoToolTipPrecisionProperty = DependencyProperty.Register("AutoToolTipPrecision", typeof(int), typeof(PercentSlider),
                                                                              new FrameworkPropertyMetadata(0));
        #endregion

        #region Properties
        public double SliderMaxValue
        {
            get { return ((double)(base.GetValue(PercentSlider.SliderMaxValueProperty))); }
            set { base.SetValue(PercentSlider.SliderMaxValueProperty, value); }
        }

        public double SliderMinValue
        {
            get { return ((double)(base.GetValue(PercentSlider.SliderMinValueProperty))); }
            set { base.SetValue(PercentSlider.SliderMinValueProperty, value); }
        }

        /// <summary>
        /// Reading returns the current effective value, which a two-way binding may have changed
        /// since the last set from code.
        /// </summary>
        public double SliderValue
        {
            get { return ((double)(base.GetValue(PercentSlider.SliderValueProperty))); }
            set { base.SetValue(PercentSlider.SliderValueProperty, value); }
        }

        public string LabelTitle
        {
            get { return ((string)(base.GetValue(PercentSlider.LabelTitleProperty))); }
            set { base.SetValue(PercentSlider.LabelTitleProperty, value); }
        }

        public string FormatToolTip
        {
            get { return ((string)(base.GetValue(PercentSlider.FormatToolTipProperty))); }
            set { base.SetValue(PercentSlider.FormatToolTipProperty, value); }
        }

        public ImageSource ImageSource
        {
            get { return ((ImageSource)(base.GetValue(PercentSlider.ImageSourceProperty))); }
            set { base.SetValue(PercentSlider.ImageSourceProperty, value); }
        }

        public int AutoToolTipPrecision
        {
            get { return ((int)(base.GetValue(PercentSlider.AutoToolTipPrecisionProperty))); }
            set { base.SetValue(PercentSlider.AutoToolTipPrecisionProperty, value); }
        }
        #endregion

        /// <summary>
        /// A parameterless Action: subscribers learn that a click happened but receive no sender or
        /// event data.
        /// </summary>
        public event Action ClickEvent;

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // With no subscribers, the click does nothing.
            if (ClickEvent != null)
            {
                ClickEvent();
            }
        }
    }
}
