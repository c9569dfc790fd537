/*
 * A WPF templated control for picking a pen colour and width: eleven template radio buttons and a
 * WinForms colour dialog set SelectBrush, while a slider and a text box, kept in step with each
 * other, set SelectWidth. Changes to SelecteColor or SelectBrush raise SelectedColorChanged with
 * the new and old colours. Changes to SelectWidth raise SelectedWidthChanged and switch which of
 * two template borders is visible. Changing PenType resets the width to a preset and pushes it
 * into the slider. Template parts are looked up in OnApplyTemplate, so the slider, text and
 * radio-button paths only work after the template has been applied.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Zalverex.JalteVio.Common;
using System.ComponentModel;
using System.Windows.Ink;

namespace Zalverex.JalteVio.UI
{
    public class QColorPanel : System.Windows.Controls.Control, INotifyObject, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to black. The code here never writes this property, so only outside setters
        /// raise the colour event through it; it is not kept in step with SelectBrush.
        /// </summary>
        public static readonly DependencyProperty SelecteColorProperty = DependencyProperty.Register("SelecteColor",
                                                     typeof(System.Windows.Media.Color),
                                                     typeof(QColorPanel),
                                                     new PropertyMetadata(Colors.Black, OnSelectedColorChanged));
        /// <summary>
        /// Radio-button clicks and the colour dialog write this. Each new brush raises
        /// SelectedColorChanged with the old and new brush colours.
        /// </summary>
        public static readonly DependencyProperty SelectBrushProperty = DependencyProperty.Register("SelectBrush",
                                                     typeof(System.Windows.Media.SolidColorBrush),
                                                     typeof(QColorPanel),
                                                     new PropertyMetadata(Brushes.Black, OnSelectedBrushChanged));
        /// <summary>
        /// The 5.0 default holds until PenType changes, because the PenType callback does not run
        /// for its own default value, Normal.
        /// </summary>
        public static readonly DependencyProperty SelectWidthProperty = DependencyProperty.Register("SelectWidth",
                                                     typeof(System.Double),
                                                     typeof(QColorPanel),
                                                     new PropertyMetadata(5.0, OnSelectedWidthChanged));
        public static readonly DependencyProperty IsShowUserInputProperty = DependencyProperty.Register("IsShowUserInput",
                                                     typeof(bool), typeof(QColorPanel), new PropertyMetadata(true));
        public static readonly DependencyProperty PenTypeProperty = DependencyProperty.Register("PenType",
                                                     typeof(BrushPenType),
                                                     typeof(QColorPanel),
                                                     new PropertyMetadata(BrushPenType.Normal, OnPenTypeChanged));
        private System.Windows.Controls.Button _selColorButton = null;
        private System.Windows.Controls.Border _EllipseBorder;
        private System.Windows.Controls.Border _LineBorder;
        private System.Windows.Controls.Slider _slider;
        private System.Windows.Controls.TextBox _txt;

        /// <summary>
        /// Filled in OnApplyTemplate from the parts PART_1 to PART_11. Until then every slot is
        /// null.
        /// </summary>
        private System.Windows.Controls.RadioButton[] _radioButton = new System.Windows.Controls.RadioButton[11];
        public event SelectedColorDelegate SelectedColorChanged;
        public event SelectedWidthDelegate SelectedWidthChanged;

        /// <summary>
        /// Shows exactly one of two template borders: true shows the ellipse border and hides the
        /// line border, and false does the reverse. It does nothing until OnApplyTemplate has found
        /// the line border.
        /// </summary>
        private void SetEspBorderVisibility(bool bvisible)
        {
            if (_LineBorder == null) return;
            if (bvisible)
            {
                _LineBorder.Visibility = Visibility.Collapsed;
                _EllipseBorder.Visibility = Visibility.Visible;
            }
            else
            { 
                _LineBorder.Visibility = Visibility.Visible;
                _EllipseBorder.Visibility = Visibility.Collapsed;
            }
        }
        public void RaiseSelColorEvent(System.Windows.Media.Color selcolor, System.Windows.Media.Color precolor)
        {
            if (this.SelectedColorChanged != null)
                this.SelectedColorChanged(this, new SelectedColorEventArgs(selcolor, precolor));
        }

        public void RaiseSelWidthEvent(double selWidth, double preWidth)
        {
            if (this.SelectedWidthChanged != null)
                this.SelectedWidthChanged(this, new SelectedWidthEventArgs(selWidth, preWidth));
            // Widths of 22 and above show the ellipse border. A width of 30 from Hightlight does,
            // while 0.5 from Normal or the default 5.0 shows the line border.
            if (selWidth >= 22)
                SetEspBorderVisibility(true);
            else
                SetEspBorderVisibility(false);
        }

        public System.Windows.Media.Color SelecteColor
        {
            get { return (System.Windows.Media.Color)GetValue(SelecteColorProperty); }
            set { SetValue(SelecteColorProperty, value); }
        }


        private static void OnSelectedColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var colorPicker = sender as QColorPanel;
            colorPicker.RaiseSelColorEvent((System.Windows.Media.Color)e.NewValue, (System.Windows.Media.Color)e.OldValue);
        }

        public System.Windows.Media.SolidColorBrush SelectBrush
        {
            get { return (System.Windows.Media.SolidColorBrush)GetValue(SelectBrushProperty); }
            set { SetValue(SelectBrushProperty, value); }
        }

        /// <summary>
        /// Reads Color from both the old and new values, so both must be SolidColorBrush instances.
        /// </summary>
        private static void OnSelectedBrushChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var colorPicker = sender as QColorPanel;
            colorPicker.RaiseSelColorEvent(((System.Windows.Media.SolidColorBrush)e.NewValue).Color, 
                                            ((System.Windows.Media.SolidColorBrush)e.OldValue).Color);
        }

        public double SelectWidth
        {
            get { return (double)GetValue(SelectWidthProperty); }
            set { SetValue(SelectWidthProperty, value); }
        }

        private static void OnSelectedWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var colorPicker = sender as QColorPanel;
            colorPicker.RaiseSelWidthEvent((double)e.NewValue, (double)e.OldValue);
        }

        public bool IsShowUserInput
        {
            get { return (bool)GetValue(IsShowUserInputProperty); }
            set { SetValue(IsShowUserInputProperty, value); }
        }

        public BrushPenType PenType
        {
            get { return (BrushPenType)GetValue(PenTypeProperty); }
            set { SetValue(PenTypeProperty, value); }
        }

        public void InitSliderValue(double w)
        {
            if (this._slider != null)
                this._slider.Value = w;
        }

        /// <summary>
        /// Normal sets the width to 0.5 and Hightlight sets it to 30; any other pen type keeps the
        /// current width. Either way, the width is then written into the slider so the slider and
        /// text box show it.
        /// </summary>
        private static void OnPenTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var colorPicker = sender as QColorPanel;
            var p = (BrushPenType)e.NewValue;
            switch (p)
            {
                case BrushPenType.Normal:
                    colorPicker.SelectWidth = 0.5;
                    break;
                case BrushPenType.Hightlight:
                    colorPicker.SelectWidth = 30;
                    break;
                default:
                    break;
            }
            if (colorPicker != null)
            {
                colorPicker.InitSliderValue(colorPicker.SelectWidth);
            }
        }

        /// <summary>
        /// Makes the control look up its default style by its own type; that style supplies the
        /// template parts fetched in OnApplyTemplate.
        /// </summary>
        static QColorPanel()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(QColorPanel), new FrameworkPropertyMetadata(typeof(QColorPanel)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Each part is fetched with as, so a part absent from the template yields null here.
            _EllipseBorder = this.GetTemplateChild("PART_EllipseBorder") as System.Windows.Controls.Border;
            _LineBorder = this.GetTemplateChild("PART_LineBorder") as System.Windows.Controls.Border;
            _slider = this.GetTemplateChild("PART_Slide") as Slider;
            _txt = this.GetTemplateChild("PART_Text") as TextBox;
            _selColorButton = this.GetTemplateChild("PAET_ShowColocDialog") as Button;
            _selColorButton.Click += new RoutedEventHandler(_selColorButton_Click);

            // If wiring any radio button fails, the error is logged and the remaining buttons stay
            // unwired. The slider and text box below are still hooked up.
            try
            {
                for (int i = 0; i < 11; i++)
                {
                    _radioButton[i] = this.GetTemplateChild("PART_" + (i + 1).ToString()) as System.Windows.Controls.RadioButton;
                    _radioButton[i].Click += new RoutedEventHandler(QColorPanel_Click);
                }
            }
            catch (System.Exception ex)
            {
                LogService.Error(ex.Message);
            }

            _slider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(_slider_ValueChanged);
            _txt.TextChanged += new TextChangedEventHandler(_txt_TextChanged);
            _txt.LostFocus += new RoutedEventHandler(_txt_LostFocus);
            // Seeds the slider from SelectWidth. When this changes the slider's value, the slider
            // handler also fills the text box.
            _slider.Value = this.SelectWidth;
        }

        /// <summary>
        /// Refills an emptied box with 30 for Hightlight or 5 for Normal. That raises TextChanged,
        /// which moves the slider.
        /// </summary>
        private void _txt_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(_txt.Text))
            {
                if(PenType == BrushPenType.Hightlight)
                    _txt.Text = 30.ToString();
                else if(PenType == BrushPenType.Normal)
                    _txt.Text = 5.ToString();
            }
        }

        /// <summary>
        /// True only for a string made entirely of digits, including the empty string; "2.5" and
        /// "-3" return false.
        /// </summary>
        public bool isNumber(string text)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^[0-9]*$");
            return regex.IsMatch(text);
        }
        /// <summary>
        /// Maps typed text to the slider. For example, "45" sets the slider to 45, "75" is capped
        /// at 60 and the text is rewritten, "07" clears the box, and "abc" resets to 30 for
        /// Hightlight or 5 for Normal. Each slider change in turn rewrites the text and
        /// SelectWidth.
        /// </summary>
        public void setSliderValue(string value)
        {
            if (string.IsNullOrEmpty(value)) return;
            // Breaks the loop between the two handlers: the slider handler writes this
            // text, also a fractional one, and TextChanged calls back here.
            if(_slider.Value.ToString().Equals(value))
                return;
            // A leading zero, including a lone "0", empties the box. The TextChanged that follows
            // passes an empty string, which returns at the first check.
            if (value.StartsWith("0"))
            {
                _txt.Text = ""; return;
            }
            try
            {
                if (!isNumber(value) )
                { 
                    if(PenType == BrushPenType.Hightlight) 
                    {
                        _slider.Value = 30;
                        _txt.Text = _slider.Value.ToString();
                    }
                    else if (PenType == BrushPenType.Normal)
                    {
                        _slider.Value = 5;
                        _txt.Text = _slider.Value.ToString();
                    }
                }
                else
                {

                    if (double.Parse(value) > 60)
                    { 
                        _slider.Value = 60;
                        _txt.Text = _slider.Value.ToString();
                    }
                    else
                        _slider.Value = double.Parse(value);
                }
            }
            catch 
            { 
                if(PenType == BrushPenType.Hightlight)
                     _slider.Value = 5;
                else if (PenType == BrushPenType.Normal)
                    _slider.Value = 30;
            }
        }

        private void _txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            setSliderValue(_txt.Text);
            // Keeps the caret at the end of the trimmed text after the handlers rewrite the box.
            _txt.Select(_txt.Text.Trim().Length, 0);
        }

        /// <summary>
        /// Every slider move writes the text first and then SelectWidth. SelectWidth raises
        /// SelectedWidthChanged and updates the borders.
        /// </summary>
        private void _slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _txt.Text = _slider.Value.ToString();
            SelectWidth = _slider.Value;
        }

        private void QColorPanel_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.RadioButton btn = sender as System.Windows.Controls.RadioButton;
            // Each radio button's Background is the colour it offers. Assigning it raises
            // SelectedColorChanged through the SelectBrush callback.
            SelectBrush = btn.Background as System.Windows.Media.SolidColorBrush;
        }

        private void _selColorButton_Click(object sender, RoutedEventArgs e)
        {
            // The dialog returns a System.Drawing colour, which is converted to a WPF brush. If a
            // preset radio button has the same ARGB value, it is checked; otherwise the current
            // check is left as it is.
            System.Windows.Forms.ColorDialog pc = new System.Windows.Forms.ColorDialog();
            if (pc.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SelectBrush = GDIColorToWPFBrush(pc.Color);
                var p = _radioButton.Where(x => CmpBrush(x.Background as System.Windows.Media.SolidColorBrush, SelectBrush)).FirstOrDefault();
                if (p != null)
                {
                    p.IsChecked = true;
                }
            }
        }

        public void UpdateProperty(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private System.Windows.Media.SolidColorBrush GDIColorToWPFBrush(System.Drawing.Color color)
        {

            return new System.Windows.Media.SolidColorBrush(
                System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
        }
        /// <summary>
        /// Compares only the four ARGB channels, so two separate brushes of #FFFF0000 count as
        /// equal; brush opacity and identity are ignored.
        /// </summary>
        private bool CmpBrush(System.Windows.Media.SolidColorBrush s1, System.Windows.Media.SolidColorBrush s2)
        { 
            if(s1.Color.A == s2.Color.A)
                if(s1.Color.R == s2.Color.R)
                    if(s1.Color.G == s2.Color.G)
                        if(s1.Color.B == s2.Color.B)
                            return true;
            return false;
        }

        // 设置默认颜色，默认尺寸
        public void SetColorAndWidth(Color color, double width)
        {
            this.SelectWidth = width;
            this.SelectBrush = new SolidColorBrush(color);
            System.Windows.Controls.RadioButton checkButton = null;
            try
            {
                checkButton = _radioButton.Where(x => CmpBrush(x.Background as System.Windows.Media.SolidColorBrush, SelectBrush)).FirstOrDefault();
            }
            catch
            {
                this.ApplyTemplate();
                checkButton = _radioButton.Where(x => CmpBrush(x.Background as System.Windows.Media.SolidColorBrush, SelectBrush)).FirstOrDefault();
            }

            if (checkButton != null)
            {
                checkButton.IsChecked = true;
            }
        }
    }
}
