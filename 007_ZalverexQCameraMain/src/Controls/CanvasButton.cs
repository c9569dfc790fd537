/*
 * A RadioButton whose content presenter, when clicked, shows or hides a pop-up panel. The panel is
 * DataContent, hosted in a Border inside the templated Canvas, and it grows into view with a short
 * scale animation. OnApplyTemplate must run first: it looks up the template parts, and every other
 * member works through those fields. Loaded then puts DataContent into the border and anchors a
 * ScaleTransform at the canvas's bottom-left corner. A click flips DataContentVisibility, which
 * drives the canvas's Visibility; showing also starts BeginAni and hands this button to the main
 * window. Checking saves the presenter's Image in _origImageSource and unchecking puts it back, so
 * the two overrides work as a pair.
 */
using Zalverex.JalteVio.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;

namespace Zalverex.QCamera.Main.Controls
{
    public class CanvasButton : RadioButton
    {
        /// <summary>
        /// OnApplyTemplate finds the parts by these names, so the template must use them exactly;
        /// note that PART_ContentBorder resolves to an element named "PART_DataContentBorder".
        /// </summary>
        private const string PART_Canvas = "PART_Canvas";
        private const string PART_Path = "PART_Path";
        private const string PART_Content = "PART_Content";
        private const string PART_ContentBorder = "PART_DataContentBorder";    // 内容面板
        private const string PART_contentRect = "PART_contentRect";
        /// <summary>
        /// These fields are null until OnApplyTemplate fills them, and also when a part is missing
        /// or of another type, because they are fetched with `as`.
        /// </summary>
        private ContentPresenter _content;
        private Canvas _canvas;
        private Path _path;
        private Border _contentBorderBorder;
        private Rectangle _contentRect;
        public static readonly DependencyProperty ContentWidthProperty;
        public static readonly DependencyProperty ContentHeightProperty;
        public static readonly DependencyProperty DataContentProperty;

        /// <summary>
        /// Backing flag for DataContentVisibility; it is updated even when there is no canvas, so
        /// the getter always returns the last value set.
        /// </summary>
        private bool _datacontentVisibility = false;

        /// <summary>
        /// When true, checking saves the presenter's Image and unchecking restores it;
        /// InitDataContentPanel only swaps icons when this is false.
        /// </summary>
        private bool haveCheckedProperty = true;

        //*********************增加属性缩放，亮度，自动对焦，标题/板书分割，增强功能****************************
        public static readonly DependencyProperty ContentOpacityProperty;//透明度
        public static readonly DependencyProperty ContentMarginProperty;//画面跟随工具按钮边缘移动
        //*********************增加属性缩放，亮度，自动对焦，标题/板书分割，增强功能****************************

        private Image _origImageSource;
        /// <summary>
        /// Chooses which image branch OnChecked and InitDataContentPanel take; the default is
        /// Normal.
        /// </summary>
        public static readonly DependencyProperty PenCanvasTypeProperty;

        /// <summary>
        /// Registers the dependency properties and overrides DefaultStyleKey, so WPF looks for a
        /// default style keyed by CanvasButton to supply the PART_ template.
        /// </summary>
        static CanvasButton()
        {
            ContentWidthProperty = DependencyProperty.Register("ContentWidth", typeof(double), typeof(CanvasButton), new PropertyMetadata(206.0, new PropertyChangedCallback(ContentWidthChanged)));
            ContentHeightProperty = DependencyProperty.Register("ContentHeight", typeof(double), typeof(CanvasButton), new PropertyMetadata(199.0, new PropertyChangedCallback(ContentHeightChanged)));
            // A new DataContent value goes through the static DataContentChanged, which forwards
            // to the instance overload that moves the element into the border.
            DataContentProperty = DependencyProperty.Register("DataContent", typeof(UIElement), typeof(CanvasButton), new PropertyMetadata(null, new PropertyChangedCallback(DataContentChanged)));
            ContentOpacityProperty = DependencyProperty.Register("ContentOpacity", typeof(double), typeof(CanvasButton), new PropertyMetadata(1.0, null));
            // ContentOpacity and ContentMargin have no change callback, so the control's own code
            // does nothing when they change.
            ContentMarginProperty = DependencyProperty.Register("ContentMargin", typeof(Thickness), typeof(CanvasButton), new PropertyMetadata(new Thickness(-70.332, -197.485, -70, 0), null));
            PenCanvasTypeProperty = DependencyProperty.Register("PenCanvasType", typeof(PenCanvasButtonType), typeof(CanvasButton), new PropertyMetadata(PenCanvasButtonType.Normal));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CanvasButton), new FrameworkPropertyMetadata(typeof(CanvasButton)));
        }
        /// <summary>
        /// A single storyboard reused by BeginAni; its children are cleared on every call, so
        /// repeated clicks do not pile up animations.
        /// </summary>
        Storyboard sb = new Storyboard();
        /// <summary>
        /// 构造函数
        /// </summary>
        public CanvasButton()
        {
            // Template parts are normally applied before Loaded fires, so the handler can use
            // _contentBorderBorder and _canvas.
            Loaded += CanvasButton_Loaded;
        }

        #region 重复操作方案二

        /// <summary>
        /// Loaded can fire again when the control is re-added to the tree, so DataContent is placed
        /// only into an empty border, leaving any child already set by DataContentChanged. The
        /// presenter's current Image is also captured as the initial _origImageSource.
        /// </summary>
        void CanvasButton_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContent != null)
            {
                if (_contentBorderBorder != null)
                {
                    if (_contentBorderBorder.Child == null)
                    {
                        _contentBorderBorder.Child = DataContent;
                        double width = ContentWidth;
                        double height = ContentHeight;

                        //***************入选时比例转置，防止界面失真******************
                        ScaleTransform scaleTransform1 = new ScaleTransform();
                        // The transform is anchored at x 0 and y = ContentHeight (199 by default),
                        // which is the canvas's bottom-left corner, so BeginAni grows the panel
                        // upward and to the right from there.
                        scaleTransform1.CenterX = 0;
                        scaleTransform1.CenterY = height;
                        _canvas.RenderTransform = scaleTransform1;
                        //***************入选时比例转置，防止界面失真******************
                    }
                }

                //获得本身的ContentPresenter 的Content 为Image 的内容进行修改其Source
                _origImageSource = _content.Content as Image;
            }
        }

        /// <summary>
        /// A plain CLR property rather than a dependency property, so it can be set from code or
        /// XAML but cannot be bound or styled.
        /// </summary>
        public bool HaveCheckedProperty
        {
            get { return haveCheckedProperty; }
            set { haveCheckedProperty = value; }
        }
        #endregion

        private void Debug(string outputdebugstring)
        {
        }

        #region 宽度

        public double ContentWidth
        {
            get { return (double)GetValue(ContentWidthProperty); }
            set { SetValue(ContentWidthProperty, value); }
        }



        private static void ContentWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Sets the left and right margins both to -(newWidth - ActualWidth/2), widening the canvas
        /// evenly. For example, newWidth 206 with ActualWidth 100 gives -156 on each side; top and
        /// bottom stay unchanged.
        /// </summary>
        protected virtual void ContentWidthChanged(double newWidth, double oldWidth)
        {
            if (_canvas != null)
            {
                _canvas.Margin = new Thickness(-(newWidth - _canvas.ActualWidth / 2), _canvas.Margin.Top, -(newWidth - _canvas.ActualWidth / 2), _canvas.Margin.Bottom);
            }
        }
        #endregion

        #region 高度

        public double ContentHeight
        {
            get { return (double)GetValue(ContentHeightProperty); }
            set { SetValue(ContentHeightProperty, value); }
        }



        private static void ContentHeightChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Sets the top margin to -newHeight so the canvas extends above the button by the content
        /// height; for example, 199 gives a top margin of -199.
        /// </summary>
        protected virtual void ContentHeightChanged(double newHeight, double oldHeight)
        {
            if (_canvas != null)
            {
                _canvas.Margin = new Thickness(_canvas.Margin.Left, -newHeight, _canvas.Margin.Right, _canvas.Margin.Bottom);
            }
        }
        #endregion

        #region 内容
        public UIElement DataContent
        {
            get { return (UIElement)GetValue(DataContentProperty); }
            set { SetValue(DataContentProperty, value); }
        }



        /// <summary>
        /// PropertyMetadata requires a static callback, so this one casts the sender and forwards
        /// the new and old values to the overridable instance overload.
        /// </summary>
        private static void DataContentChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = sender as CanvasButton;
            if (ctrl != null)
            {
                ctrl.DataContentChanged((UIElement)e.NewValue, (UIElement)e.OldValue);
            }
        }

        /// <summary>
        /// Before the template is applied the border is null and nothing happens here; Loaded later
        /// copies DataContent into the border if it is still empty. A null newValue clears the
        /// border.
        /// </summary>
        protected virtual void DataContentChanged(UIElement newValue, UIElement oldValue)
        {

            if (_contentBorderBorder != null)
            {
                _contentBorderBorder.Child = newValue;
            }
        }

        #endregion

        /// <summary>
        /// Showing sets Visibility only when the canvas is not already Visible; hiding always
        /// collapses it.
        /// </summary>
        public bool DataContentVisibility
        {
            get { return _datacontentVisibility; }
            set
            {
                if (_canvas != null)
                {
                    if (value == true)
                    {
                        if (_canvas.Visibility != Visibility.Visible)
                        {
                            _canvas.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        _canvas.Visibility = Visibility.Collapsed;
                    }
                }
                _datacontentVisibility = value;
            }
        }
        /// <summary>
        /// Each template application re-fetches the parts and attaches the click handler to the new
        /// presenter instance.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _canvas = this.GetTemplateChild(PART_Canvas) as Canvas;
            _path = this.GetTemplateChild(PART_Path) as Path;
            _content = this.GetTemplateChild(PART_Content) as ContentPresenter;
            _contentBorderBorder = this.GetTemplateChild(PART_ContentBorder) as Border;
            _contentRect = this.GetTemplateChild(PART_contentRect) as Rectangle;
            // If the canvas or path is missing, this is passed to Debug and execution continues.
            if (_canvas == null || _path == null)
            {
                Debug("Exception in OnApplyTemplate");
            }
            _content.MouseLeftButtonDown += _content_MouseLeftButtonDown;
        }
        /// <summary>
        /// A click on the button's content toggles the pop-up without changing IsChecked. Hiding
        /// collapses the canvas, the path and the selection rectangle. Showing makes the canvas and
        /// rectangle visible, then plays the scale-in.
        /// </summary>
        void _content_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (DataContentVisibility == true)
            {
                DataContentVisibility = false;
                _path.Visibility = Visibility.Collapsed;
                _path.Opacity = .001;
                _contentRect.Visibility = Visibility.Collapsed;
            }
            else
            {
                DataContentVisibility = true;


                _contentRect.Visibility = Visibility.Visible;
                // The animation starts after the canvas has been made visible, so the scale-in can
                // be seen from its first frame.
                BeginAni();
                //***************框选时保存相机原始状态******************
                if (Application.Current.MainWindow is MainWindow)
                {
                    (Application.Current.MainWindow as MainWindow).sendMessageToCanvasButton(this);
                }
                //***************框选时保存相机原始状态******************
            }

        }

        #region 设置状态值
        /// <summary>
        /// 工具状态值
        /// </summary>
        public double ContentOpacity
        {
            get { return (double)GetValue(ContentOpacityProperty); }
            set
            {
                SetValue(ContentOpacityProperty, value);
            }
        }

        /// <summary>
        /// 工具状态值
        /// </summary>
        public Thickness ContentMargin
        {
            get { return (Thickness)GetValue(ContentMarginProperty); }
            set { SetValue(ContentMarginProperty, value); }
        }

        /// <summary>
        /// Does nothing unless the path part exists. Showing does not check the button. Hiding also
        /// unchecks it, but only when the hosted panel is one of the six listed camera-tool
        /// controls; that runs OnUnchecked, which collapses the rectangle and restores the icon.
        /// With any other content the button stays checked.
        /// </summary>
        public void SetDataContentVisibility(bool bVisible)
        {
            if (_path != null)
            {
                if (bVisible == true)
                {
                    DataContentVisibility = true;
                }
                else
                {
                    DataContentVisibility = false;
                    if (_contentBorderBorder != null)
                    {
                        if ((_contentBorderBorder.Child is CaptureUserControl) ||
                            (_contentBorderBorder.Child is UCDocZoom) ||
                            (_contentBorderBorder.Child is UCBright) ||
                            (_contentBorderBorder.Child is UCFocus) ||
                            (_contentBorderBorder.Child is UCTitleSplit) ||
                            (_contentBorderBorder.Child is UCContrast))
                        {
                            IsChecked = false;
                        }
                    }
                }
            }
        }
        #endregion

        #region 按钮选中状态
        /// <summary>
        /// When HaveCheckedProperty is true and the presenter exists, records the presenter's
        /// current Image so that OnUnchecked can restore it. It then builds a BitmapImage from a
        /// pack URI chosen by PenCanvasType; a type not listed builds none.
        /// </summary>
        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            if (HaveCheckedProperty)
            {

                if (_content != null)//_content.Content为Image
                {
                    _origImageSource = _content.Content as Image;
                    if (PenCanvasType == PenCanvasButtonType.Highlight)
                    {
                        // A URI such as "/Main;component/..." is a WPF pack path into the assembly
                        // named Main, so the images must be compiled into that assembly as
                        // resources.
                        BitmapImage sourceImg = new BitmapImage(new Uri("/Main;component/Resources/Images/QToolbar/Hightlight1.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (PenCanvasType == PenCanvasButtonType.Normal)
                    {
                        BitmapImage sourceImg = new BitmapImage(new Uri("/Main;component/Resources/Images/QToolbar/pen1.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (PenCanvasType == PenCanvasButtonType.Shape)
                    {
                        BitmapImage sourceImg = new BitmapImage(new Uri("/Main;component/Resources/Images/QToolbar/shape1.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (PenCanvasType == PenCanvasButtonType.Earse)
                    {
                        BitmapImage sourceImg = new BitmapImage(new Uri("/Main;component/Resources/Images/QToolbar/clear1.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (PenCanvasType == PenCanvasButtonType.ManualCapture)
                    {
                        BitmapImage sourceImg = new BitmapImage(new Uri("/Main;component/Resources/Images/QToolbar/Manual1.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (PenCanvasType == PenCanvasButtonType.Record)
                    {
                        BitmapImage sourceImg = new BitmapImage(new Uri("/Main;component/Resources/Images/QToolbar/screen1.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (PenCanvasType == PenCanvasButtonType.Zoom)
                    {
                        BitmapImage sourceImg = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Zoom_Select.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (PenCanvasType == PenCanvasButtonType.Bright)//亮度
                    {
                        BitmapImage sourceImg = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Bright_Select.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (PenCanvasType == PenCanvasButtonType.Focus)//自动对焦
                    {
                        BitmapImage sourceImg = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Focus_Select.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (PenCanvasType == PenCanvasButtonType.Title_Split)//标题/板书分割
                    {
                        BitmapImage sourceImg = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Title_Split_Select.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (PenCanvasType == PenCanvasButtonType.Contrast)//增强
                    {
                        BitmapImage sourceImg = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Contrast_Select.png", UriKind.RelativeOrAbsolute));
                    }
                }
            }
        }//与Unchecked对应
        /// <summary>
        /// The selection rectangle is collapsed whatever HaveCheckedProperty is, and without a null
        /// check, so the template must be applied before the button is unchecked.
        /// </summary>
        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);

            _contentRect.Visibility = Visibility.Collapsed;

            if (HaveCheckedProperty)
            {
                if (_content != null)
                {
                    // Restores whatever OnChecked last saved; if OnChecked never ran, this is the
                    // Image captured in Loaded, or null.
                    _content.Content = _origImageSource;
                }
            }
        }

        public PenCanvasButtonType PenCanvasType
        {
            get { return (PenCanvasButtonType)GetValue(PenCanvasTypeProperty); }
            set { SetValue(PenCanvasTypeProperty, value); }
        }

        /// <summary>
        /// Used only by buttons whose HaveCheckedProperty is false. When flag is true it shows the
        /// "_Select" image for the five camera-tool types, and when false it shows the plain image.
        /// Each call replaces the presenter's content with a new Image.
        /// </summary>
        private void InitDataContentPanel(bool flag)
        {
            if (!HaveCheckedProperty)
            {
                BitmapImage bitmapImage = null;
                if (flag)
                {
                    if (_content != null)
                    {
                        if (PenCanvasType == PenCanvasButtonType.Zoom)
                        {
                            bitmapImage = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Zoom_Select.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (PenCanvasType == PenCanvasButtonType.Bright)//亮度
                        {
                            bitmapImage = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Bright_Select.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (PenCanvasType == PenCanvasButtonType.Focus)//自动对焦
                        {
                            bitmapImage = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Focus_Select.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (PenCanvasType == PenCanvasButtonType.Title_Split)//标题/板书分割
                        {
                            bitmapImage = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Title_Split_Select.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (PenCanvasType == PenCanvasButtonType.Contrast)//增强
                        {
                            bitmapImage = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Contrast_Select.png", UriKind.RelativeOrAbsolute));
                        }
                        // For any type other than these five, bitmapImage stays null and the
                        // presenter gets an Image with no source.
                        _content.Content = new Image()
                        {
                            Source = bitmapImage
                        };
                    }
                }
                else
                {
                    if (_content != null)
                    {
                        if (PenCanvasType == PenCanvasButtonType.Zoom)
                        {
                            bitmapImage = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Zoom.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (PenCanvasType == PenCanvasButtonType.Bright)//亮度
                        {
                            bitmapImage = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Bright.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (PenCanvasType == PenCanvasButtonType.Focus)//自动对焦
                        {
                            bitmapImage = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Focus.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (PenCanvasType == PenCanvasButtonType.Title_Split)//标题/板书分割
                        {
                            bitmapImage = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Title_Split.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (PenCanvasType == PenCanvasButtonType.Contrast)//增强
                        {
                            bitmapImage = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Contrast.png", UriKind.RelativeOrAbsolute));
                        }
                        _content.Content = new Image()
                        {
                            Source = bitmapImage
                        };
                    }
                }
            }
        }
        #endregion

        #region 动画
        /// <summary>
        /// Animates the canvas scale from 0.1 to 1 on both axes. With no Duration set, WPF's
        /// one-second default applies, and SpeedRatio 3 makes it about a third of a second. It
        /// needs a ScaleTransform on the canvas, set in Loaded or installed here when missing;
        /// otherwise the property path cannot be resolved when the storyboard starts.
        /// </summary>
        public void BeginAni()
        {
            // Clearing first means the storyboard holds only the two animations built below,
            // instead of adding to those from earlier calls.
            sb.Children.Clear();


            #region X轴
            DoubleAnimation _animationX = new DoubleAnimation();
            _animationX.From = .1;
            _animationX.To = 1;
            _animationX.SpeedRatio = 3;
            sb.Children.Add(_animationX);
            #endregion

            #region Y轴
            DoubleAnimation _animationY = new DoubleAnimation();
            _animationY.From = .1;
            _animationY.To = 1;
            _animationY.SpeedRatio = 3;
            sb.Children.Add(_animationY);
            #endregion

            #region 方法二
            // The property paths are resolved against the canvas's RenderTransform when the
            // storyboard begins, not here.
            Storyboard.SetTarget(_animationX, _canvas);
            Storyboard.SetTargetProperty(_animationX, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleX)"));

            Storyboard.SetTarget(_animationY, _canvas);
            Storyboard.SetTargetProperty(_animationY, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleY)"));
            #endregion

            // If Loaded has not installed a ScaleTransform, or the transform was replaced, this
            // adds one anchored at the bottom-left corner.
            if (!(_canvas.RenderTransform is ScaleTransform))
            {
                _canvas.RenderTransform = new ScaleTransform() { CenterX = 0, CenterY = ContentHeight };
            }

            // With the default FillBehavior of HoldEnd, ScaleX and ScaleY stay held at 1 after the
            // animation ends.
            sb.Begin();
        }
        #endregion
    }
}
