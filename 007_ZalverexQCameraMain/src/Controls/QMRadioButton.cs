/*
 * A RadioButton whose template hosts a pop-up canvas holding an arbitrary UIElement (DataContent)
 * and a selection rectangle. OnApplyTemplate caches the named template parts. DataContent is
 * placed into the border part either when it changes after the template exists or, if it was set
 * earlier, in the Loaded handler. Clicking the content presenter shows the selection rectangle and
 * toggles the canvas through DataContentVisibility; opening the canvas also notifies the
 * application's MainWindow. SetDataContentVisibility lets outside code close the panel and, for
 * several known tool controls, uncheck the button; unchecking hides the selection rectangle again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Zalverex.QCamera.Main.Controls
{
    public class QMRadioButton : RadioButton
    {
     
        private const string PART_Canvas = "PART_Canvas";
        private const string PART_Content = "PART_Content";
        /// <summary>
        /// The template must name its border "PART_DataContentBorder", the string value here, not
        /// the constant's name.
        /// </summary>
        private const string PART_ContentBorder = "PART_DataContentBorder";
        private const string PART_contentRect = "PART_contentRect";
        // 下方工具菜单长条画布
        private const string PART_BottomCanvas = "PART_BottomCanvas";
        /// <summary>
        /// These part fields stay null until OnApplyTemplate runs. A field also stays null if the
        /// template lacks that part or gives it another type, because the lookups use "as" casts.
        /// </summary>
        private ContentPresenter _content;
        private Canvas _canvas;
        private Border _contentBorderBorder;
        private Rectangle _contentRect;
        private Canvas _bottomCanvas;
        /// <summary>
        /// Makes WPF look up the default style keyed by this type instead of RadioButton's, so the
        /// PART_ elements come from that style's template.
        /// </summary>
        static QMRadioButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QMRadioButton), new FrameworkPropertyMetadata(typeof(QMRadioButton)));
        }


        /// <summary>
        /// Starts as true. InitDataContentPanel swaps icons only when this is false.
        /// </summary>
        bool haveCheckedProperty = true;
        public QMRadioButton()
        {
            // Covers DataContent assigned before the template was applied: at that point
            // DataContentChanged finds no border, so Loaded places the element instead.
            this.Loaded += QMRadioButton_Loaded;
        }

        private void QMRadioButton_Loaded(object sender, RoutedEventArgs e)
        {
            // The Child == null test keeps an element already placed by DataContentChanged from
            // being reassigned.
            if (DataContent != null && _contentBorderBorder != null && _contentBorderBorder.Child == null)
            {
                _contentBorderBorder.Child = DataContent;
            }
        }

        public bool HaveCheckedProperty
        {
            get { return haveCheckedProperty; }
            set { haveCheckedProperty = value; }
        }


        #region 放大器和底部画布的对应控件

        public static readonly DependencyProperty ContentWidthProperty =
            DependencyProperty.Register("ContentWidth", typeof(double), typeof(QMRadioButton),
            new PropertyMetadata(206.0, new PropertyChangedCallback(ContentWidthChanged)));

        public double ContentWidth
        {
            get { return (double)this.GetValue(ContentWidthProperty); }
            set { this.SetValue(ContentWidthProperty, value); }
        }
        private static void ContentWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }
        /// <summary>
        /// Centres the canvas horizontally with equal negative left and right margins. For example,
        /// newWidth 206 and a canvas ActualWidth of 100 give both margins -(206 - 50) = -156; top
        /// and bottom are kept.
        /// </summary>
        protected virtual void ContentWidthChanged(double newWidth, double oldWidth)
        {
            if (_canvas != null)
            {
                _canvas.Margin = new Thickness(-(newWidth - _canvas.ActualWidth / 2), _canvas.Margin.Top,
                    -(newWidth - _canvas.ActualWidth / 2),
                    _canvas.Margin.Bottom);
            }
        }

        public static readonly DependencyProperty ContentHeightProperty =
            DependencyProperty.Register("ContentHeight", typeof(double), typeof(QMRadioButton),
            new PropertyMetadata(199.0, new PropertyChangedCallback(ContentHeightChanged)));

        public double ContentHeight
        {
            get { return (double)this.GetValue(ContentHeightProperty); }
            set { this.SetValue(ContentHeightProperty, value); }
        }
        private static void ContentHeightChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }
        /// <summary>
        /// Sets only the top margin to -newHeight, so 199 gives -199 and lifts the canvas above the
        /// button; left, right and bottom are kept.
        /// </summary>
        protected virtual void ContentHeightChanged(double newHeight, double oldHeight)
        {
            if (_canvas != null)
            {
                _canvas.Margin = new Thickness(_canvas.Margin.Left, -newHeight,
                    _canvas.Margin.Right, _canvas.Margin.Bottom);
            }
        }
        public static readonly DependencyProperty DataContentProperty =
            DependencyProperty.Register("DataContent", typeof(System.Windows.UIElement),
            typeof(QMRadioButton), new PropertyMetadata(null,
            new PropertyChangedCallback(DataContentChanged)));

        public System.Windows.UIElement DataContent
        {
            get { return (System.Windows.UIElement)this.GetValue(DataContentProperty); }
            set { this.SetValue(DataContentProperty, value); }
        }

        /// <summary>
        /// Ignores senders that are not QMRadioButton. It forwards to the virtual instance overload
        /// so subclasses can react.
        /// </summary>
        private static void DataContentChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            QMRadioButton btn = sender as QMRadioButton;
            if (btn != null)
            {
                btn.DataContentChanged((System.Windows.UIElement)e.NewValue, (System.Windows.UIElement)e.OldValue);
            }
        }

        /// <summary>
        /// A null newValue empties the border. The element is only placed when the template has
        /// already supplied the border; otherwise the Loaded handler does it later.
        /// </summary>
        protected virtual void DataContentChanged(System.Windows.UIElement newValue, System.Windows.UIElement oldValue)
        {
            if (_contentBorderBorder != null)
            {
                _contentBorderBorder.Child = newValue;
            }
        }

        //实际调整当前是否显示
        private bool _datacontentVisibility = false;

        /// <summary>
        /// Reading returns the last requested state. The field is stored whether or not the canvas
        /// exists.
        /// </summary>
        public bool DataContentVisibility
        {
            get
            {
                return _datacontentVisibility;
            }
            set
            {
                // 防止二次调用方法造成卡顿

                if (_canvas != null)
                {
                    if (value)
                    {
                        // Visibility is written only when the canvas is not already Visible, so a
                        // repeated show sets nothing.
                        if (_canvas.Visibility != Visibility.Visible)
                        {
                            _canvas.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        // Hidden, not Collapsed, keeps the canvas's layout space while it is
                        // closed.
                        _canvas.Visibility = Visibility.Hidden;
                    }
                }
                _datacontentVisibility = value;
            }
        }

        /// <summary>
        /// Re-applying a template rebinds the fields to the new parts and subscribes to the new
        /// presenter. The subscription dereferences _content directly, so the template is expected
        /// to contain a ContentPresenter named PART_Content.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _canvas = this.GetTemplateChild(PART_Canvas) as Canvas;
            _content = this.GetTemplateChild(PART_Content) as ContentPresenter;
            _contentBorderBorder = this.GetTemplateChild(PART_ContentBorder) as Border;
            _contentRect = this.GetTemplateChild(PART_contentRect) as Rectangle;
            _bottomCanvas = this.GetTemplateChild(PART_BottomCanvas) as Canvas;
            _content.MouseLeftButtonDown += new MouseButtonEventHandler(_content_MouseLeftButtonDown);
        }

        /// <summary>
        /// Toggles the canvas: an open panel closes, and a closed one opens and notifies the main
        /// window. The selection rectangle is shown on every click, including the click that closes
        /// the panel.
        /// </summary>
        private void _content_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 无论如何点击，都显示选中的边框
            _contentRect.Visibility = Visibility.Visible;
            if (DataContentVisibility)
            {
                DataContentVisibility = false;
            }
            else
            {
                DataContentVisibility = true;

                // The type test skips the notification when the main window is null or of another
                // type.
                if (Application.Current.MainWindow is MainWindow)
                {
                    (Application.Current.MainWindow as MainWindow).sendMessageToCanvasButton(this);
                }
            }
        }
        public static readonly DependencyProperty ContentOpacityProperty =
           DependencyProperty.Register("ContentOpacity", typeof(double),
           typeof(QMRadioButton), new PropertyMetadata(1.0));


        public double ContentOpacity
        {
            get
            {
                return (double)this.GetValue(ContentOpacityProperty);
            }
            set
            {
                this.SetValue(ContentOpacityProperty, value);
            }
        }

        public static readonly DependencyProperty ContentMarginProperty =
   DependencyProperty.Register("ContentMargin", typeof(Thickness),
   typeof(QMRadioButton), new PropertyMetadata(new Thickness(
       -70.332, -197.485, -70, 0)));

        public Thickness ContentMargin
        {
            get
            {
                return (Thickness)this.GetValue(ContentMarginProperty);
            }
            set
            {
                this.SetValue(ContentMarginProperty, value);
            }
        }


        /// <summary>
        /// Opening only sets DataContentVisibility. Closing also unchecks the button, but only when
        /// the border holds one of the listed tool controls; any other child leaves IsChecked as it
        /// was.
        /// </summary>
        public void SetDataContentVisibility(bool bVisible)
        {
            if (bVisible)
            {
                DataContentVisibility = true;
            }
            else
            {
                DataContentVisibility = false;

                if (_contentBorderBorder != null)
                {
                    if (_contentBorderBorder.Child is CaptureUserControl ||
                        _contentBorderBorder.Child is UCDocZoom ||
                        _contentBorderBorder.Child is UCBright ||
                         _contentBorderBorder.Child is UCFocus ||
                         _contentBorderBorder.Child is UCTitleSplit ||
                         _contentBorderBorder.Child is UCContrast)
                    {
                        // Setting IsChecked to false runs OnUnchecked, which hides the selection
                        // rectangle shown by the click handler.
                        this.IsChecked = false;
                    }
                }
            }
        }


        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
        }
        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            // Hides the rectangle that _content_MouseLeftButtonDown made visible. It relies on the
            // template having supplied PART_contentRect.
            _contentRect.Visibility = Visibility.Hidden;
        }
        #endregion

        #region UI 刷新显示         
        /// <summary>
        /// Selects which icon pair InitDataContentPanel loads; the default is Normal.
        /// </summary>
        public PenCanvasButtonType PenCanvasType
        {
            get { return (PenCanvasButtonType)GetValue(PenCanvasTypeProperty); }
            set { SetValue(PenCanvasTypeProperty, value); }
        }

        public static readonly DependencyProperty PenCanvasTypeProperty =
    DependencyProperty.Register(
        "PenCanvasType",
        typeof(PenCanvasButtonType),
        typeof(QMRadioButton),
        new PropertyMetadata(PenCanvasButtonType.Normal));
        /// <summary>
        /// Replaces the presenter's content with the tool's "_Select" icon when flag is true, or
        /// its plain icon when false. This happens only when HaveCheckedProperty is false and the
        /// presenter exists. For Normal, or any type not listed, no branch matches, bitmap stays
        /// null and the result is an empty Image.
        /// </summary>
        private void InitDataContentPanel(bool flag)
        {
            if (this.HaveCheckedProperty == false)
            {
                if (flag)
                {
                    if (_content != null)
                    {
                        BitmapImage bitmap = null;
                        if (PenCanvasType == PenCanvasButtonType.Zoom)
                        {
                            bitmap = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Zoom_Select.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (PenCanvasType == PenCanvasButtonType.Bright)
                        {
                            bitmap = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Bright_Select.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (PenCanvasType == PenCanvasButtonType.Focus)
                        {
                            bitmap = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Focus_Select.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (PenCanvasType == PenCanvasButtonType.Title_Split)
                        {
                            bitmap = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Title_Split_Select.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (PenCanvasType == PenCanvasButtonType.Contrast)
                        {
                            bitmap = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Contrast_Select.png", UriKind.RelativeOrAbsolute));
                        }
                        _content.Content = new Image() { Source = bitmap };
                    }

                }
                else
                {
                    if (_content != null)
                    {
                        BitmapImage bitmap = null;
                        if (PenCanvasType == PenCanvasButtonType.Zoom)
                        {
                            bitmap = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Zoom.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (PenCanvasType == PenCanvasButtonType.Bright)
                        {
                            bitmap = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Bright.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (PenCanvasType == PenCanvasButtonType.Focus)
                        {
                            bitmap = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Focus.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (PenCanvasType == PenCanvasButtonType.Title_Split)
                        {
                            bitmap = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Title_Split.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (PenCanvasType == PenCanvasButtonType.Contrast)
                        {
                            bitmap = new BitmapImage(new Uri("/Main;component/Resources/Images/DocCameraToolbar/Group/Contrast.png", UriKind.RelativeOrAbsolute));
                        }
                        _content.Content = new Image() { Source = bitmap };
                    }
                }
            }

        }


        #endregion

    }
}
