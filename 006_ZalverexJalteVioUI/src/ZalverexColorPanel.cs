/*
 * A templated control for picking a drawing color and a line width. Colors come from 24 template
 * radio buttons or a Windows Forms color dialog; both set SelectBrush, whose change callback
 * raises SelectedColorChanged, and a change to SelecteColor raises the same event. Width moves in
 * a loop: the text box feeds setSliderValue, which sets the slider; _slider_ValueChanged then
 * writes the text box and SelectWidth, whose callback raises SelectedWidthChanged and sets the
 * slider again. Equality checks stop the loop. Template parts are fetched in OnApplyTemplate, so
 * most members do nothing, or fail, until it has run.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zalverex.JalteVio.UI
{
    /// <summary>
    /// 快捷颜色面板.
    /// </summary>
    public class ZalverexColorPanel : Control, INotifyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// 所选颜色改变.
        /// </summary>
        public event SelectedColorDelegate SelectedColorChanged;

        /// <summary>
        /// 所选宽度改变.
        /// </summary>
        public event SelectedWidthDelegate SelectedWidthChanged;
        
        /// <summary>
        /// 颜色绑定属性.
        /// </summary>
        public static readonly DependencyProperty SelecteColorProperty;
        /// <summary>
        /// 画刷绑定属性.
        /// </summary>
        public static readonly DependencyProperty SelectBrushProperty;
        /// <summary>
        /// 线宽绑定属性.
        /// </summary>
        public static readonly DependencyProperty SelectWidthProperty;

        /// <summary>
        /// 当显示线宽的时候,是否用户能手动输入.
        /// </summary>
        public static readonly DependencyProperty IsShowUserInputProperty;


        /// <summary>
        /// 画刷种类
        /// </summary>
        public static readonly DependencyProperty PenTypeProperty;

        /// <summary>
        /// 更换颜色按钮.
        /// </summary>
        private Button _selColorButton;
        /// <summary>
        /// 显示椭圆.
        /// </summary>
        private Border _EllipseBorder;
        /// <summary>
        /// 显示线.
        /// </summary>
        private Border _LineBorder;
        /// <summary>
        /// 线宽滑块.
        /// </summary>
        private Slider _slider;
        /// <summary>
        /// 线宽输入框.
        /// </summary>
        private TextBox _txt;

        /// <summary>
        /// 设置线积显示边框的可见性.
        /// </summary>
        /// <param name="bvisible">当为True时显示椭圆,false时显示线.</param>
        private void SetEspBorderVisibility(bool bvisible)
        {
            // Template parts are null until OnApplyTemplate runs. Only _LineBorder is checked,
            // because both borders are fetched together.
            if (_LineBorder == null)
            {
                return;
            }

            // true shows the ellipse preview and hides the line. Hidden keeps each border's layout
            // space.
            if (bvisible)
            {
                _LineBorder.Visibility = Visibility.Hidden;
                _EllipseBorder.Visibility = Visibility.Visible;
            }
            else
            {
                _LineBorder.Visibility = Visibility.Visible;
                _EllipseBorder.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 引发改变颜色的事件.
        /// </summary>
        /// <param name="selcolor">选中颜色.</param>
        /// <param name="precolor">之前颜色.</param>
        public void RaiseSelColorEvent(Color selcolor, Color precolor)
        {
            // Changes to both SelecteColor and SelectBrush arrive here. The null check covers the
            // case of no subscribers.
            if (SelectedColorChanged != null)
            {
                SelectedColorChanged(this, new SelectedColorEventArgs(selcolor, precolor));
            }
        }

        /// <summary>
        /// 引发线宽改变的事件.
        /// </summary>
        /// <param name="selWidth">选中值.</param>
        /// <param name="preWidth">之前的值.</param>
        public void RaiseSelWidthEvent(double selWidth, double preWidth)
        {
            if (SelectedWidthChanged != null)
            {
                // Subscribers are told before the slider and the preview borders are updated.
                SelectedWidthChanged(this, new SelectedWidthEventArgs(selWidth, preWidth));
            }

            // Before the template is applied there is no slider yet; OnApplyTemplate later sets it
            // from SelectWidth.
            InitSliderValue(selWidth);
            // Widths of 16 and more switch to the ellipse preview. The Hightlight preset 30 shows
            // the ellipse; the Normal preset 0.5 shows the line.
            if (selWidth >= 16.0)
            {
                SetEspBorderVisibility(true);
            }
            else
            {
                SetEspBorderVisibility(false);
            }
        }

        /// <summary>
        /// 选中颜色.
        /// </summary>
        public Color SelecteColor
        {
            get
            {
                return (Color)this.GetValue(SelecteColorProperty);
            }

            set
            {
                // The registered callback runs only when the new color differs from the old one,
                // and it does not touch SelectBrush.
                this.SetValue(SelecteColorProperty, value);

            }
        }

        /// <summary>
        /// 当选中颜色改变时.
        /// </summary>
        /// <param name="sender"> 依赖项 </param>
        /// <param name="e">属性参数 </param>
        private static void OnSelectedColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as ZalverexColorPanel).RaiseSelColorEvent((Color)e.NewValue, (Color)e.OldValue);
        }

        /// <summary>
        /// 所选颜色方式的画刷.
        /// </summary>
        public SolidColorBrush SelectBrush
        {
            get
            {
                return (SolidColorBrush)this.GetValue(SelectBrushProperty);
            }

            set
            {
                // The callback compares brush objects, so a new brush of the same color still
                // raises SelectedColorChanged. SelecteColor is not updated.
                this.SetValue(SelectBrushProperty, value);
            }
        }

        /// <summary>
        /// 当选中画刷改变时.
        /// </summary>
        /// <param name="sender"> 依赖项 </param>
        /// <param name="e">属性参数 </param>
        private static void OnSelectedBrushChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as ZalverexColorPanel).RaiseSelColorEvent(((SolidColorBrush)e.NewValue).Color, ((SolidColorBrush)e.OldValue).Color);
        }

        /// <summary>
        /// 选中宽度属性.
        /// </summary>
        public double SelectWidth
        {
            get
            {
                return (double)this.GetValue(SelectWidthProperty);
            }

            set
            {
                // A changed value runs OnSelectedWidthChanged, which raises the width event and
                // moves the slider.
                this.SetValue(SelectWidthProperty, value);
            }
        }

        /// <summary>
        /// 当所选宽度改变时.
        /// </summary>
        /// <param name="sender"> 依赖项 </param>
        /// <param name="e">属性参数 </param>
        private static void OnSelectedWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as ZalverexColorPanel).RaiseSelWidthEvent((double)e.NewValue, (double)e.OldValue);
        }

        /// <summary>
        /// 是否显示指定线宽样式输入框.
        /// </summary>
        public bool IsShowUserInput
        {
            get
            {
                return (bool)this.GetValue(IsShowUserInputProperty);
            }

            set
            {
                this.SetValue(IsShowUserInputProperty, value);
            }
        }
        /// <summary>
        /// 绑定属性画刷种类.
        /// </summary>
        public BrushPenType PenType
        {
            get
            {
                // The default Normal is set without running OnPenTypeChanged, so a new panel keeps
                // width 5 rather than the Normal preset 0.5.
                return (BrushPenType)this.GetValue(PenTypeProperty);
            }

            set
            {
                this.SetValue(PenTypeProperty, value);
            }
        }

        /// <summary>
        /// 初始化滑块的值
        /// </summary>
        /// <param name="w">选中宽度属性</param>
        public void InitSliderValue(double w)
        {
            if (_slider == null)
            {
                return;
            }
            // Setting a different value fires _slider_ValueChanged, which writes the text box and
            // SelectWidth. Setting the same value fires nothing.
            _slider.Value = w;
        }
        /// <summary>
        /// 当选中画刷种类改变时.
        /// </summary>
        /// <param name="sender"> 依赖项 </param>
        /// <param name="e">属性参数 </param>
        private static void OnPenTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var objColorpanel = (sender as ZalverexColorPanel);

            BrushPenType ptType = (BrushPenType)e.NewValue;
            // Only Normal and Hightlight have presets; other pen types keep the current width.
            if (ptType == BrushPenType.Normal)
            {
                // This setter runs the width callback, which moves the slider too once the panel's
                // template is applied.
                objColorpanel.SelectWidth = 0.5;
            }
            else if (ptType == BrushPenType.Hightlight)
            {
                objColorpanel.SelectWidth = 30;
            }

            if(objColorpanel !=null)
            {
                // Needed when the preset equals the current width, because then no width callback
                // runs and the slider could be out of step.
                objColorpanel.InitSliderValue(objColorpanel.SelectWidth);
            }
           
        }

        /// <summary>
        /// 构造函数.
        /// </summary>
        static ZalverexColorPanel()
        {
            // Registers the properties with their defaults: black color and brush, width 5, user
            // input shown, and the Normal pen type.
            SelecteColorProperty = DependencyProperty.Register("SelecteColor", typeof(Color),
           typeof(ZalverexColorPanel), new PropertyMetadata(Colors.Black, new PropertyChangedCallback(OnSelectedColorChanged)));

            SelectBrushProperty = DependencyProperty.Register("SelectBrush", typeof(SolidColorBrush),
                typeof(ZalverexColorPanel), new PropertyMetadata(Brushes.Black, new PropertyChangedCallback(OnSelectedBrushChanged)));

            SelectWidthProperty = DependencyProperty.Register("SelectWidth", typeof(double),
                typeof(ZalverexColorPanel), new PropertyMetadata((double)5, new PropertyChangedCallback(OnSelectedWidthChanged)));

            IsShowUserInputProperty = DependencyProperty.Register("IsShowUserInput", typeof(bool),
                typeof(ZalverexColorPanel), new PropertyMetadata(true));

            PenTypeProperty = DependencyProperty.Register("PenType", typeof(BrushPenType),
                typeof(ZalverexColorPanel), new PropertyMetadata(BrushPenType.Normal, new PropertyChangedCallback(OnPenTypeChanged)));

            // Lets the control find its template through a style keyed by ZalverexColorPanel.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ZalverexColorPanel), new FrameworkPropertyMetadata(typeof(ZalverexColorPanel)));

        }

        /// <summary>
        /// 当模板解析.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _EllipseBorder = this.GetTemplateChild("PART_EllipseBorder") as Border;
            _LineBorder = this.GetTemplateChild("PART_LineBorder") as Border;
            _slider = this.GetTemplateChild("PART_Slide") as Slider;
            _txt = this.GetTemplateChild("PART_Text") as TextBox;
            // The part name must match the template exactly. A missing button throws on the next
            // line, outside the try block.
            _selColorButton = this.GetTemplateChild("PAET_ShowColocDialog") as Button;
            _selColorButton.Click += new RoutedEventHandler(_selColorButton_Click);

            try
            {
                // Expects radio buttons PART_1 to PART_24. The first missing one throws and the
                // exception is logged; that button and all later ones stay unwired.
                for (int i = 0; i < 24; i++)
                {
                    _radioButton[i] = this.GetTemplateChild("PART_" + (i + 1).ToString()) as RadioButton;
                    _radioButton[i].Click += new RoutedEventHandler(QColorPanel_Click);
                }
            }
            catch (Exception e)
            {
                Zalverex.JalteVio.Common.LogService.Error(e.Message);
            }

            // The slider and text box parts are required; they are wired here, outside the try
            // block.
            _slider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(_slider_ValueChanged);
            _txt.TextChanged += new System.Windows.Controls.TextChangedEventHandler(_txt_TextChanged);
            _txt.LostFocus += new RoutedEventHandler(_txt_LostFocus);
            // Brings the slider to the current width; if this changes its value, ValueChanged also
            // fills the text box. The tooltip is set once and does not follow later changes.
            _slider.Value = SelectWidth;
            _slider.ToolTip = _slider.Value.ToString();
        }

        private void _txt_LostFocus(object sender, RoutedEventArgs e)
        {
            // When the box is left empty on focus loss, it gets the pen preset back: 30 for
            // Hightlight and 5 for Normal. The new text goes through TextChanged to
            // setSliderValue.
            if (String.IsNullOrEmpty(_txt.Text))
            {
                if (this.PenType == BrushPenType.Hightlight)
                {
                    _txt.Text = 30.ToString();
                }
                else if (this.PenType == BrushPenType.Normal)
                {
                    _txt.Text = 5.ToString();
                }
            }
        }

        /// <summary>
        /// 判断字符串是否正数
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public bool isNumber(string text)
        {
            // Digits only: "12" matches, "2.5" and "-3" do not, and an empty string matches.
            System.Text.RegularExpressions.Regex rex = new System.Text.RegularExpressions.Regex(@"^[0-9]*$");
            return rex.IsMatch(text);
        }

        /// <summary>
        /// 设置滑块的值
        /// </summary>
        /// <param name="value">字符串</param>
        public void setSliderValue(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                // An empty box is left alone so the user can clear it while typing.
                return;
            }
            else if (_slider.Value.ToString().Equals(value))
            {
                // The slider's own text comes back through TextChanged after
                // _slider_ValueChanged; matching it stops the loop, also for a value such as "2.5".
                return;
            }
            else if (value.StartsWith("0"))
            {
                _txt.Text = "";
                return;
            }
            try
            {
                // Text with any non-digit resets the slider and the text to 30 for Hightlight or 5
                // for Normal. Examples are "abc", or "2.5" when the slider is not already at 2.5.
                if (!isNumber(value))
                {
                    if (this.PenType == BrushPenType.Hightlight)
                    {
                        _slider.Value = 30;
                        _txt.Text = _slider.Value.ToString();
                    }
                    else if (this.PenType == BrushPenType.Normal)
                    {
                        _slider.Value = 5;
                        _txt.Text = _slider.Value.ToString();
                    }
                }
                else
                {
                    // Values above 60 are capped: "75" sets the slider to 60 and rewrites the box
                    // to "60".
                    if (double.Parse(value) > 60)
                    {
                        _slider.Value = 60;
                        _txt.Text = _slider.Value.ToString();
                    }
                    else
                    {
                        // Any text the slider event writes back matches the slider value, so
                        // setSliderValue drops it at the equality check.
                        _slider.Value = double.Parse(value);
                    }
                }
            }
            catch
            {
                // On any exception the slider is set to 5 for Hightlight and 30 for Normal, and
                // the text is not rewritten.
                if (this.PenType == BrushPenType.Hightlight)
                {
                    _slider.Value = 5;
                }
                else if (this.PenType == BrushPenType.Normal)
                {
                    _slider.Value = 30;
                }

            }
        }

        /// <summary>
        /// 当文本框文本改变的时候
        /// </summary>
        /// <param name="sender">引发事件的对象</param>
        /// <param name="e">事件参数</param>
        private void _txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            setSliderValue(_txt.Text);
            // Puts the caret after the trimmed text, so rewrites made by code leave it at the end.
            _txt.Select(_txt.Text.Trim().Length, 0);
        }

        /// <summary>
        /// 当滑块值改变.
        /// </summary>
        /// <param name="sender">引发事件的对象</param>
        /// <param name="e">事件参数</param>
        private void _slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The text is written first, and its TextChanged matches the slider value and stops.
            // Then SelectWidth runs the width callback, whose InitSliderValue sets the same value
            // and raises nothing.
            _txt.Text = _slider.Value.ToString();
            this.SelectWidth = _slider.Value;
        }

        /// <summary>
        /// 当快捷色改变.
        /// </summary>
        /// <param name="sender">引发事件的对象</param>
        /// <param name="e">事件参数</param>
        private void QColorPanel_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rsender = sender as RadioButton;
            // Expects each quick-color button's Background to be a SolidColorBrush; SelectBrush
            // takes that brush object itself.
            this.SelectBrush = rsender.Background as SolidColorBrush;
        }

        /// <summary>
        /// 切换颜色.
        /// </summary>
        /// <param name="sender">引发事件的对象</param>
        /// <param name="e">事件参数</param>
        private void _selColorButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog QColorDialog = new System.Windows.Forms.ColorDialog();
            if (QColorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.SelectBrush = GDIColorToWPFBrush(QColorDialog.Color);
                // Checks the quick-color button with the same ARGB as the dialog color. With no
                // match, every button is unchecked so none stays selected.
                var v = this._radioButton.Where(x => CmpBrush(x.Background as SolidColorBrush, this.SelectBrush)).FirstOrDefault();
                if (v != null)
                {
                    v.IsChecked = true;
                }
                else
                {
                    for (int i = 0; i < 24; i++)
                    {
                        _radioButton[i].IsChecked = false;
                    }
                }
            }
        }

        #region INotifyPropert
        /// <summary>
        /// 更新属性.
        /// </summary>
        /// <param name="PropertyName">属性名称.</param>
        public void UpdateProperty(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                // Callers pass the property name. The null check covers the case of no
                // subscribers.
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        /// <summary>
        /// 属性改变的事件.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region 发成的一函数.
        /// <summary>
        /// 颜色转换.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        private SolidColorBrush GDIColorToWPFBrush(System.Drawing.Color color)
        {
            SolidColorBrush brush = new SolidColorBrush();
            // Copies each channel unchanged: GDI ARGB 255, 10, 20, 30 becomes the WPF color 255,
            // 10, 20, 30.
            brush.Color = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
            return brush;
        }

        /// <summary>
        /// 比较画刷参数是否相当.
        /// </summary>
        /// <param name="s1">画刷志.</param>
        /// <param name="s2">画刷值.</param>
        /// <returns>true:相等，false:不相等.</returns>
        private bool CmpBrush(SolidColorBrush s1, SolidColorBrush s2)
        {
            // Compares channel values rather than brush objects, because the dialog and
            // SetColorAndWidth always create new brushes.
            if (s1.Color.A == s2.Color.A && s1.Color.R == s2.Color.R && s1.Color.G == s2.Color.G && s1.Color.B == s2.Color.B)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 设置颜色和宽度.
        /// </summary>
        /// <param name="color">颜色.</param>
        /// <param name="width">宽度.</param>
        public void SetColorAndWidth(Color color, double width)
        {
            // Width is set first, so SelectedWidthChanged is raised before SelectedColorChanged.
            this.SelectWidth = width;
            // A new brush always differs from the old object, so the color event fires even when
            // the color is unchanged.
            this.SelectBrush = new SolidColorBrush(color);
            RadioButton rbForSelect = null;
            try
            {
                // Before the template is applied the array holds nulls, so reading Background
                // throws. The catch then calls ApplyTemplate, which can run OnApplyTemplate to
                // fill the array, and searches again; an exception there propagates.
                rbForSelect = this._radioButton.Where(x => CmpBrush(x.Background as SolidColorBrush, this.SelectBrush)).FirstOrDefault();
            }
            catch
            {
                ApplyTemplate();
                rbForSelect = this._radioButton.Where(x => CmpBrush(x.Background as SolidColorBrush, SelectBrush)).FirstOrDefault();
            }

            if (rbForSelect != null)
            {
                rbForSelect.IsChecked = true;
            }
            else
            {
                // No quick color matches, so all 24 buttons are unchecked.
                for (int i = 0; i < 24; i++)
                {
                    _radioButton[i].IsChecked = false;
                }
            }
        }

        /// <summary>
        /// 快捷颜色按钮定义
        /// </summary>
        private RadioButton[] _radioButton = new RadioButton[24];

        #endregion


    }
}
