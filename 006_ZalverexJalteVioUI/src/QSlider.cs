using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Zalverex.JalteVio.UI
{
    /// <summary>
    /// Represents a QSlider custom control.
    /// </summary>
	public class QSlider : Control
	{
        /// <summary>
        /// 滑动条成员实例
        /// </summary>
        private const string PART_Slider = "PART_Silder";      

        /// <summary>
        /// 文本框类型的成员实例
        /// </summary>
        private const string PART_Text = "PART_Text";

        /// <summary>
        /// Identifies the QSlider.SliderValue dependency property.
        /// </summary>
        public static readonly DependencyProperty SliderValueProperty;

        /// <summary>
        /// Identifies the QSlider.SliderMaxValue dependency property.
        /// </summary>
        public static readonly DependencyProperty SliderMaxValueProperty;

        /// <summary>
        /// Identifies the QSlider.SliderMinValue dependency property.
        /// </summary>
        public static readonly DependencyProperty SliderMinValueProperty;

        /// <summary>
        /// Identifies the QSlider.TextVisible dependency property.
        /// </summary>
        public static readonly DependencyProperty TextVisibleProperty;

        /// <summary>
        /// Identifies the QSlider.TextIsEnable dependency property.
        /// </summary>
        public static readonly DependencyProperty TextIsEnableProperty;

        /// <summary>
        /// Identifies the qs:QSlider.SlideWidth dependency property.
        /// </summary>
        public static DependencyProperty SlideWidthProperty;

        /// <summary>
        /// Identifies the qs:QSlider.SlideHeight dependency property.
        /// </summary>
        public static DependencyProperty SlideHeightProperty;

        /// <summary>
        /// The private filed
        /// </summary>
        private Slider _slider = null;//滑动条 
        private TextBox _text = null;//滑动条数值文本


        /// <summary>
        /// Registers the properties before the default-style override. Defaults: SliderValue 30,
        /// width 88, height 28, text visible but not editable. Max and min default to the full
        /// double range, so nothing limits the value until they are set.
        /// </summary>
        static QSlider()
        {
            // WPF calls OnSliderValueChanged only when the effective value actually changes, so
            // setting the current value again raises no SliderValueChanged.
            SliderValueProperty =
            DependencyProperty.Register("SliderValue", typeof(double), typeof(QSlider), new PropertyMetadata(30.0d, OnSliderValueChanged));

            SliderMaxValueProperty =
                DependencyProperty.Register("SliderMaxValue", typeof(double), typeof(QSlider), new PropertyMetadata(double.MaxValue));

            SliderMinValueProperty =
                DependencyProperty.Register("SliderMinValue", typeof(double), typeof(QSlider), new PropertyMetadata(double.MinValue));

            TextVisibleProperty =
                DependencyProperty.Register("TextVisible", typeof(Visibility), typeof(QSlider), new PropertyMetadata(Visibility.Visible));

            TextIsEnableProperty =
                DependencyProperty.Register("TextIsEnable", typeof(bool), typeof(QSlider), new PropertyMetadata(false));

            SlideWidthProperty =
                      DependencyProperty.Register("SlideWidth", typeof(double), typeof(QSlider), new PropertyMetadata(88.0d));

            SlideHeightProperty =
                DependencyProperty.Register("SlideHeight", typeof(double), typeof(QSlider), new PropertyMetadata(28.0d));


          

            //为控件创建默认样式
            //将依赖属性DefaultStyleKeyProperty的定义类型进行重写
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QSlider),
                new FrameworkPropertyMetadata(typeof(QSlider)));
        }

        /// <summary>
        /// 读滑动条的位置值
        /// </summary>
        public double SliderValue
        {
            get { return (double)GetValue(SliderValueProperty); }
            set { SetValue(SliderValueProperty, value); }
        }


        /// <summary>
        /// 滑动条位置值改变了, 需要触发UI更新
        /// </summary>
        /// <param name="sender">事件发起者</param>
        /// <param name="e">依赖属性改变相关参数</param>
        private static void OnSliderValueChanged(DependencyObject sender,
                               DependencyPropertyChangedEventArgs e)
        {
            // This callback is registered only on QSlider, so sender is always a QSlider.
            QSlider v = sender as QSlider;

            v.OnSliderValueChanged((double)e.NewValue, (double)e.OldValue);
        }

        /// <summary>
        /// Provides a secure method for calling the SliderValueChanged virtual method.
        /// </summary>
        /// <param name="newvalue">New value.</param>
        /// <param name="oldvalue">Old value.</param>
        protected virtual void OnSliderValueChanged(double newvalue, double oldvalue)
        {
            // With no subscribers a value change has no effect beyond the property itself.
            if (this.SliderValueChanged != null)
            {
                this.SliderValueChanged(newvalue);
            }
        }

        /// <summary>
        /// 获取或设置滑动条的最大值
        /// </summary>
        public double SliderMaxValue
        {
            get { return (double)GetValue(SliderMaxValueProperty); }
            set { SetValue(SliderMaxValueProperty, value); }
        }

        /// <summary>
        ///  获取或设置滑动条的最小值
        /// </summary>
        public double SliderMinValue
        {
            get { return (double)GetValue(SliderMinValueProperty); }
            set { SetValue(SliderMinValueProperty, value); }
        }

        /// <summary>
        /// 读取或设置滑动条数值文本可见性，自定义
        /// </summary>
        public Visibility TextVisible
        {
            get { return (Visibility)GetValue(TextVisibleProperty); }
            set { SetValue(TextVisibleProperty, value); }
        }

        /// <summary>
        /// 获取或设置滑动条数值文本是否可用
        /// </summary>
        public bool TextIsEnable
        {
            get { return (bool)GetValue(TextIsEnableProperty); }
            set { SetValue(TextIsEnableProperty, value); }
        }

        /// <summary>
        /// 获取或设置滑动条的宽度
        /// </summary>
        public double SlideWidth
        {
            get
            {
                return (double)GetValue(SlideWidthProperty);
            }
            set
            {
                SetValue(SlideWidthProperty, value);
            }
        }

        /// <summary>
        /// 获取或设置滑动条的高度
        /// </summary>
        public double SlideHeight
        {
            get
            {
                return (double)GetValue(SlideHeightProperty);
            }
            set
            {
                SetValue(SlideHeightProperty, value);
            }
        }

        public event System.Action<double> SliderValueChanged;
        /// <summary>
        /// The template must contain a Slider named by PART_Slider ("PART_Silder", spelled as it
        /// stands) and a TextBox named PART_Text. If either is missing, the cast gives null and the
        /// subscription below throws.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            //获取模板getTemplateChild中的控件实例
            _slider = GetTemplateChild(PART_Slider) as Slider;
            _text = GetTemplateChild(PART_Text) as TextBox;


            //订阅ValueChanged/TextChanged事件
            this._slider.ValueChanged += _slider_ValueChanged;
            this._text.TextChanged += _text_TextChanged;
        }


        /// <summary>
        /// 捕捉文本变化事件
        /// </summary>
        /// <param name="sender">发出这条消息的组件和对象</param>
        /// <param name="e">捕捉事件成员参数集合</param>
        private void _text_TextChanged(object sender,TextChangedEventArgs e)
        {
            // Puts the caret after the text with nothing selected. For "12.5" it goes to position
            // 4.
            _text.Select(_text.Text.Trim().Length, 0);
        }


        /// <summary>
        /// 捕捉滑动条数值变化事件
        /// </summary>
        /// <param name="sender">发出这条消息的组件和对象</param>
        /// <param name="e">捕捉事件成员参数集合</param>
        private void _slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The text is written before SliderValue, so SliderValueChanged subscribers see the
            // text box already updated. A drag on the inner slider reaches SliderValueChanged only
            // through this line.
            this._text.Text = e.NewValue.ToString();
            this.SliderValue = e.NewValue;
        }

        /// <summary>
        /// Invoked whenever an unhandled System.Windows.Input.Mouse.MouseWheel attached
        /// event reaches an element in its route that is derived from this class. Implement
        /// this method to add class handling for this event.
        /// </summary>
        /// <param name="e">Provides data about the event.</param>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);

            // Each wheel notch moves the value by exactly 1, whatever the size of Delta. Positive
            // Delta means the wheel turned away from the user.
            if (e.Delta > 0)
            {
                // The check runs before the step, so the value can end up to 1 past the maximum.
                // With max 10, a value of 9.5 becomes 10.5 and then stops.
                if (this.SliderValue >= this.SliderMaxValue)
                    return;

                this.SliderValue++;
            }
            else
            {
                // The lower stop is SliderMinValue, or 0 while no minimum is set, checked before
                // the step. With min 0, a value of 0.5 still steps down to -0.5 and then stops.
                double min = this.SliderMinValue == double.MinValue ? 0.00001 : this.SliderMinValue;
                if (this.SliderValue <= min)
                    return;

                this.SliderValue--;
            }
        }
        
        
	}
}
