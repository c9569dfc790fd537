/*
 * Implements a toggle button that owns a pop-up panel. Its template supplies a canvas that holds
 * the panel and a border into which the caller's DataContent element is placed. OnApplyTemplate
 * looks up the named template parts and stores them in fields, and the other members read those
 * fields, so most of them do nothing until the template is applied. Clicking the content presenter
 * flips DataContentVisibility, which shows or hides the canvas; opening the panel also notifies
 * the main window. When the panel is hidden through SetDataContentVisibility, or the button is
 * unchecked, IsChecked is reset from the GroupChecked flag of the hosted element if that element
 * is a UCScreenAndRecord or a UCTitleSplit.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Input;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// 智板控件中的那个弹出面板的按钮
    /// </summary>
    public class QMToggleButton : ToggleButton
    {
        #region Public Constructors

        static QMToggleButton()
        {
            // Points the default style key at this type, so WPF looks up a style and template
            // keyed to QMToggleButton instead of using the ToggleButton ones.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (QMToggleButton),
                new FrameworkPropertyMetadata(typeof (QMToggleButton)));
        }


        public QMToggleButton()
        {
            Loaded += QMToggleButton_Loaded;
        }

        /// <summary>
        /// DataContentChanged only assigns the border's child once the template part exists, so
        /// content set before the template was applied is placed here on load. A child that is
        /// already present is left in place, so a later Loaded does not replace it.
        /// </summary>
        private void QMToggleButton_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContent != null && _contentBorderBorder != null)
            {
                if (_contentBorderBorder.Child == null)
                {
                    _contentBorderBorder.Child = DataContent;
                }
            }
        }
        #endregion Public Constructors

        #region Event Handlers

        private void Debug(string outputdebugstring)
        {
        }

        #endregion Event Handlers

        #region Public Properties

        /// <summary>
        /// These are the names the template must give its parts; note that the border is looked up
        /// under PART_DataContentBorder.
        /// </summary>
        private const string PART_Canvas = "PART_Canvas";
        private const string PART_Content = "PART_Content";
        private const string PART_ContentBorder = "PART_DataContentBorder";
        private const string PART_contentRect = "PART_contentRect";
        private const string PART_BottomCanvas = "PART_BottomCanvas";

        #endregion Public Properties

        #region Private Fields

        // 最外层的面板
        private ContentPresenter _content;

        // 容器显示内容
        private Canvas _canvas;

        // 按钮里面的容器呆子
        private Border _contentBorderBorder;

        private Rectangle _contentRect;

        private Canvas _bottomCanvas;
        #endregion Private Fields

        public static readonly DependencyProperty ContentWidthProperty = DependencyProperty.Register(
            "ContentWidth", typeof (double), typeof (QMToggleButton)
            , new PropertyMetadata(206d, ContentWidthChanged));

        private static void ContentWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Centres the canvas horizontally with equal negative left and right margins. With
        /// newWidth 206 and a canvas ActualWidth of 100, both margins become -(206 - 50) = -156;
        /// top and bottom keep their current values, and oldWidth is not read.
        /// </summary>
        protected virtual void ContentWidthChanged(double newWidth, double oldWidth)
        {
           
            if (_canvas != null)
            {
              
                _canvas.Margin = new Thickness(
                    -(newWidth - (_canvas.ActualWidth/2)),
                    _canvas.Margin.Top,
                    -(newWidth - (_canvas.ActualWidth / 2)),
                    _canvas.Margin.Bottom);
            }
        }

        public double ContentWidth
        {
            get { return (double)GetValue(ContentWidthProperty); }
            set { SetValue(ContentWidthProperty, value); }
        }


        public static readonly DependencyProperty ContentHeightProperty = DependencyProperty.Register(
            "ContentHeight", typeof(double), typeof(QMToggleButton)
            , new PropertyMetadata(199d, ContentHeightChanged));

        private static void ContentHeightChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Shifts the canvas upward by the full content height, so 199 gives a top margin of -199;
        /// the left, right and bottom margins are kept as they are.
        /// </summary>
        protected virtual void ContentHeightChanged(double newHeight, double oldHeight)
        {
            if (_canvas != null)
            {
                _canvas.Margin = new Thickness(
                   _canvas.Margin.Left,
                 -(newHeight),
                    _canvas.Margin.Right,
                    _canvas.Margin.Bottom);
            }
        }

        public double ContentHeight
        {
            get { return (double)GetValue(ContentHeightProperty); }
            set { SetValue(ContentHeightProperty, value); }
        }


        public static readonly DependencyProperty DataContentProperty = DependencyProperty.Register(
            "DataContent", typeof(UIElement), typeof(QMToggleButton)
            , new PropertyMetadata(null, DataContentChanged));

        private static void DataContentChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            QMToggleButton obj = sender as QMToggleButton;
            if (obj != null)
            {
                obj.DataContentChanged((UIElement)e.NewValue, (UIElement)e.OldValue);
            }
        }

        /// <summary>
        /// Replaces the border's child directly. While the template part is still missing, the new
        /// value is held only by the property and is placed later by the Loaded handler.
        /// </summary>
        protected virtual void DataContentChanged(UIElement newValue, UIElement oldValue)
        {
            if (_contentBorderBorder != null)
            {
                _contentBorderBorder.Child = newValue;
            }
        }

        public UIElement DataContent
        {
            get { return (UIElement)GetValue(DataContentProperty); }
            set { SetValue(DataContentProperty, value); }
        }


        /// <summary>
        /// Backing field for DataContentVisibility. It is updated even when no canvas exists yet,
        /// so the property can report true while nothing is shown.
        /// </summary>
        private bool _datacontentVisibility = false;
        public bool DataContentVisibility
        {
            get
            {
                return _datacontentVisibility;
            }
            set
            {
                if (_canvas != null)
                {
                    if (value)
                    {
                        //如果已经隐藏了，那么就显示
                        if (_canvas.Visibility != Visibility.Visible)
                        {
                            _canvas.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        // Hidden, unlike Collapsed, keeps the canvas's layout space while the
                        // canvas is invisible.
                        _canvas.Visibility = Visibility.Hidden;
                    }
                }

                _datacontentVisibility = value;

            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Each part is fetched with as, so a part that is missing or of another type leaves
            // its field null; the null checks in the other members depend on this.
            _canvas = GetTemplateChild(PART_Canvas) as Canvas ;
            _content = GetTemplateChild(PART_Content) as ContentPresenter;
            _contentBorderBorder = GetTemplateChild(PART_ContentBorder) as Border;
            _contentRect = GetTemplateChild(PART_contentRect) as Rectangle;
            _bottomCanvas = GetTemplateChild(PART_BottomCanvas) as Canvas;
            _content.MouseLeftButtonDown += _content_MouseLeftButtonDown;
        }

        /// <summary>
        /// Toggles the panel. Only the opening path notifies the main window, and only when the
        /// application's main window is a MainWindow.
        /// </summary>
        private void _content_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (DataContentVisibility)
            {
                DataContentVisibility = false;
            }
            else
            {
                DataContentVisibility = true;
                //这里通知主界面修改一下CB 的状态
                if (Application.Current.MainWindow is MainWindow)
                {
                    (Application.Current.MainWindow as MainWindow).sendMessageToCanvasButton(this);
                }
            }
        }


        public static readonly DependencyProperty ContentOpacityProperty = DependencyProperty.Register(
            "ContentOpacity", typeof(double), typeof(QMToggleButton)
            , new PropertyMetadata(1d));

        public double ContentOpacity
        {
            get { return (double)GetValue(ContentOpacityProperty); }
            set{SetValue(ContentOpacityProperty, value);}
        }

        public static readonly DependencyProperty ContentMarginProperty = DependencyProperty.Register(
            "ContentMargin", typeof(Thickness), typeof(QMToggleButton)
            , new PropertyMetadata(new Thickness(-70.332,-197.485, -70, 0)));

        public Thickness ContentMargin
        {
            get { return (Thickness)GetValue(ContentMarginProperty); }
            set { SetValue(ContentMarginProperty, value); }
        }
       
        /// <summary>
        /// 设置子选项是否可见
        /// </summary>
        /// <param name="bVisible">是否可现</param>
        public void SetDataContentVisibility(bool bVisible)
        {
            if (bVisible)
            {
                DataContentVisibility = true;
            }
            else
            {
                DataContentVisibility = false;

                // After hiding, the checked state follows the hosted element's GroupChecked, so a
                // panel whose group still has a selection stays checked. Any other child type
                // leaves IsChecked unchanged.
                if (_contentBorderBorder != null)
                {
                    if (_contentBorderBorder.Child is UCScreenAndRecord)
                    {
                        bool bChecked = (_contentBorderBorder.Child as UCScreenAndRecord).GroupChecked;
                        this.IsChecked = bChecked;
                    }
                    else if (_contentBorderBorder.Child is UCTitleSplit)
                    {
                        bool bChecked = (_contentBorderBorder.Child as UCTitleSplit).GroupChecked;
                        this.IsChecked = bChecked;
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

            // An uncheck can be reversed here: if the hosted element reports GroupChecked true,
            // IsChecked is set back to true and OnChecked runs again. With false, the assignment
            // leaves the button unchecked.
            if (_contentBorderBorder != null)
            {
                if (_contentBorderBorder.Child is UCScreenAndRecord)
                {
                    bool bChecked = (_contentBorderBorder.Child as UCScreenAndRecord).GroupChecked;
                    this.IsChecked = bChecked;
                }
                else if (_contentBorderBorder.Child is UCTitleSplit)
                {
                    bool bChecked = (_contentBorderBorder.Child as UCTitleSplit).GroupChecked;
                    this.IsChecked = bChecked;
                }

            }
        }
    }
}
