/*
 * Lets the user pick a pen width from a popup of ellipses and shows the choice as a preview
 * ellipse. Each ellipse's ToolTip holds the width it represents. Clicking an ellipse parses that
 * text into PenWidth, which raises PropertyChanged, and copies the ellipse's fill to the preview.
 * FillColor is a dependency property whose callback repaints the preview and every popup ellipse
 * with the new color. Handlers open and close the popup, and hovering outlines the ellipse under
 * the pointer in yellow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// Interaction logic for ThicknessControl.xaml
    /// 设置画笔粗细组件
    /// </summary>
    public partial class ThicknessControl : UserControl, INotifyPropertyChanged
    {
        private static BrushConverter brushConverter = new BrushConverter();
        /// <summary>
        /// One shared outline brush for popup ellipses that are not hovered.
        /// </summary>
        private static Brush ColorBrush = (Brush)brushConverter.ConvertFromString("#FF6700");

        public ThicknessControl()
            : base()
        {
            InitializeComponent();

            // Exposes the Popup element named in the XAML through a public property.
            popup = Popup;
        }

        /// <summary>
        /// Starts at 5, the smallest preview size.
        /// </summary>
        double _PenWidth = 5;
        /// <summary>
        /// 画笔粗细
        /// </summary>
        public double PenWidth 
        {
            get { return _PenWidth; }
            set
            {
                _PenWidth = value;
                double PenWidth = _PenWidth;
                // Only the preview is clamped; _PenWidth keeps the raw value. For example, 60 is
                // stored as 60 but drawn as a 27-unit circle, and 3 is stored as 3 but drawn at 5.
                if (PenWidth >= 50)
                {
                    PenWidth = 27;
                }
                else if (PenWidth < 5)
                {
                    PenWidth = 5;
                }
                ToolTipEllispe.Width = PenWidth;
                ToolTipEllispe.Height = PenWidth;

                // This is raised on every set, even when the value has not changed.
                OnPropertyChanged("PenWidth");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public Popup popup { get; set; }

        /// <summary>
        /// 颜色
        /// </summary>
        public Color FillColor { 
            get
            {
                return (Color)GetValue(FillColorProperty);
            }
            set
            {
                SetValue(FillColorProperty, value);
            }
        }


        /// <summary>
        /// No default value is given, so FillColor reads as default(Color) until it is set, and the
        /// callback runs only when the value changes.
        /// </summary>
        public static readonly DependencyProperty FillColorProperty =
            DependencyProperty.Register("FillColor",
                                        typeof(Color),
                                        typeof(ThicknessControl),
                                        new FrameworkPropertyMetadata(
                                            new PropertyChangedCallback(OnFillColorChanged)
                                            )
                                     );
        //依赖属性改变
        private static void OnFillColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
           
            if (obj is ThicknessControl
                  && args.NewValue != null
                  && args.NewValue is Color)
            {
                // A single brush is shared by the preview and all popup ellipses.
                Brush b = new SolidColorBrush((Color)args.NewValue);

                ThicknessControl o = obj as ThicknessControl;
                o.ToolTipEllispe.Fill = b;
                for (int i = 0; i < o.gridPopup.Children.Count; i++)
                {
                    if (o.gridPopup.Children[i].GetType() == typeof(Ellipse))
                    {
                        Ellipse el = (Ellipse)o.gridPopup.Children[i];
                        el.Fill = b;
                        // Resetting the outline clears any hover highlight.
                        el.Stroke = null;
                        el.Stroke = ColorBrush;
                        el.StrokeThickness = 2;
                    }
                }
            }
        }
        //鼠标移动，画圆圈动态效果
        private void gridPopup_MouseMove(object sender, MouseEventArgs e)
        {
            // Source is the element that raised the event, so moving over the grid background or a
            // child that is not an Ellipse changes nothing.
            if (e.Source.GetType() == typeof(Ellipse))
            {
                Ellipse ep = (Ellipse)e.Source;
                for (int i = 0; i < gridPopup.Children.Count; i++)
                {
                    if (gridPopup.Children[i].GetType() == typeof(Ellipse))
                    {
                        Ellipse el = (Ellipse)gridPopup.Children[i];
                        if (el == ep)
                        {
                            el.Stroke = Brushes.Yellow;
                            el.StrokeThickness = 2;
                        }
                        else
                        {
                            el.Stroke = ColorBrush;
                            el.StrokeThickness = 2;
                        }
                    }
                }
            }
        }
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles the popup from its current state; IsCheck is not involved here.
            Popup.IsOpen = !Popup.IsOpen;
        }
        /// <summary>
        /// 鼠标离开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            Popup.IsOpen = false;
            for (int i = 0; i < gridPopup.Children.Count; i++)
            {
                if (gridPopup.Children[i].GetType() == typeof(Ellipse))
                {
                    Ellipse el = (Ellipse)gridPopup.Children[i];
                    el.Stroke = null;
                    el.Stroke = ColorBrush;
                    el.StrokeThickness = 2;
                }
            }
        }

        private void gridPopup_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Popup.IsOpen = false;
            if (e.Source.GetType() == typeof(Ellipse))
            {
                Ellipse ep = (Ellipse)e.Source;
                ToolTipEllispe.Fill = ep.Fill;
                // double.Parse follows the current culture and throws if the ToolTip text is not a
                // number.
                double PenWidth = double.Parse(ep.ToolTip.ToString());
                // The setter already resizes the preview. The clamp below repeats that work and
                // also makes the preview visible.
                this.PenWidth = PenWidth;
                if (PenWidth >= 50)
                {
                    PenWidth = 27;
                }
                else if (PenWidth < 5)
                {
                    PenWidth = 5;
                }
                ToolTipEllispe.Width = PenWidth;
                ToolTipEllispe.Height = PenWidth;
                ToolTipEllispe.Visibility = Visibility.Visible;
            }
        }
        public bool IsCheck { get; set; }
        private void toopButton_Click(object sender, MouseButtonEventArgs e)
        {
            // IsCheck is this handler's own toggle state. The other handlers that open or close
            // Popup do not update it.
            if (!IsCheck)
            {
                Popup.IsOpen = true;
                IsCheck = true;
            }
            else
            {
                Popup.IsOpen = false;
                IsCheck = false;
            }

        }

        private void Popup_MouseMove(object sender, MouseEventArgs e)
        {
            // Keeps the popup open while the pointer moves over it.
            Popup.IsOpen = true;
        }
    }
}
