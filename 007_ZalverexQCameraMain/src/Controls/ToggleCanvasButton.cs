/*
 * A toggle button whose template shows a content image and also a canvas holding a path and a
 * border. That border hosts a caller-supplied DataContent element. OnApplyTemplate finds those
 * parts by name and hooks the content's left mouse button; a click shows or hides the canvas and
 * path, and on showing passes this button to the main window. SetDataContentVisibility does the
 * same from code, without that notification. Checking swaps the content for a fixed screen image,
 * and unchecking restores the image saved at Loaded, so the template must be applied before Loaded
 * for the swap back to work.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System;
using System.Windows.Media;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Media.Imaging;

namespace Zalverex.QCamera.Main.Controls
{
    public class ToggleCanvasButton : ToggleButton
    {
        /// <summary>
        /// Names looked up in the control template; they must match the names used there, and the
        /// border part is looked up as PART_DataContentBorder.
        /// </summary>
        private const string PART_Canvas = "PART_Canvas";
        private const string PART_Path = "PART_Path";
        private const string PART_Content = "PART_Content";
        private const string PART_ContentBorder = "PART_DataContentBorder";

        private ContentPresenter _content = null;
        private Canvas _canvas = null;
        private System.Windows.Shapes.Path _path = null;

        private Border _contentBorderBorder = null;

        /// <summary>
        /// Defaults are a content width of 206 and a content height of 199.
        /// </summary>
        public static readonly DependencyProperty ContentWidthProperty =
            DependencyProperty.Register("ContentWidth", typeof(double), typeof(ToggleCanvasButton), new PropertyMetadata(206.0, new PropertyChangedCallback(ContentWidthChanged)));

        public static readonly DependencyProperty ContentHeightProperty =
            DependencyProperty.Register("ContentHeight", typeof(double), typeof(ToggleCanvasButton), new PropertyMetadata(199.0, new PropertyChangedCallback(ContentHeightChanged)));

        public static readonly DependencyProperty DataContentProperty =
            DependencyProperty.Register("DataContent", typeof(UIElement), typeof(ToggleCanvasButton), new PropertyMetadata(null,
                                            new PropertyChangedCallback(DataContentChanged)));


        /// <summary>
        /// Backing field for DataContentVisibility; it tracks only what was last set and starts as
        /// false.
        /// </summary>
        private bool _datacontentVisibility = false;

        public static readonly DependencyProperty ContentOpacityProperty =
           DependencyProperty.Register("ContentOpacity", typeof(double), typeof(ToggleCanvasButton), new PropertyMetadata(1.0));

        public static readonly DependencyProperty ContentMarginProperty =
            DependencyProperty.Register("ContentMargin", typeof(Thickness), typeof(ToggleCanvasButton), new PropertyMetadata(new Thickness(-70.332, -197.485, -119 + 49, 0)));

        static ToggleCanvasButton()
        {
            // Makes WPF look up the default style, and with it the template holding the PART_
            // elements, by this type instead of by ToggleButton.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToggleCanvasButton), new FrameworkPropertyMetadata(typeof(ToggleCanvasButton)));
        }

        public ToggleCanvasButton()
        {
            Loaded += CanvasButton_Loaded;
        }

        private void CanvasButton_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContent set before the template was applied found no border in
            // DataContentChanged, so it is placed here; a child already in the border is left as
            // it is.
            if (DataContent != null)
            {
                if (_contentBorderBorder != null && _contentBorderBorder.Child == null)
                {
                    _contentBorderBorder.Child = DataContent;
                }               
            }
            // The template image is kept, with or without DataContent, so that OnUnchecked can
            // restore it after OnChecked swaps it out.
            origImageSource = _content.Content as Image;
        }

      

        private void Debug(string outputdebugstring)
        {
        }

        public double ContentWidth
        {
            get { return (double)GetValue(ContentWidthProperty); }
            set { SetValue(ContentWidthProperty, value); }
        }

        private static void ContentWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        protected virtual void ContentWidthChanged(double newWidth, double oldWidth)
        {
            if (_canvas != null)
            {
                // Left and right margins both become -(newWidth - half the canvas width): with
                // newWidth 206 and an ActualWidth of 100, both are -156; top and bottom are kept.
                _canvas.Margin = new Thickness(-(newWidth - _canvas.ActualWidth / 2), _canvas.Margin.Top, -(newWidth - _canvas.ActualWidth / 2), _canvas.Margin.Bottom);
            }
        }

        public double ContentHeight
        {
            get { return (double)GetValue(ContentHeightProperty); }
            set { SetValue(ContentHeightProperty, value); }
        }

        private static void ContentHeightChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        protected virtual void ContentHeightChanged(double newHeight, double oldHeight)
        {
            if (_canvas != null)
            {
                // Only the top margin changes, to the negative height, e.g. 199 gives a top margin
                // of -199; the other sides are kept.
                _canvas.Margin = new Thickness(_canvas.Margin.Left, -newHeight, _canvas.Margin.Right, _canvas.Margin.Bottom);
            }
        }



        public UIElement DataContent
        {
            get { return (UIElement)GetValue(DataContentProperty); }
            set { SetValue(DataContentProperty, value); }
        }

        private static void DataContentChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ToggleCanvasButton canvasButton = sender as ToggleCanvasButton;
            if (canvasButton != null)
            {
                // Routes the change to the instance overload with the new and old elements; a
                // sender of another type is ignored.
                canvasButton.DataContentChanged((UIElement)e.NewValue, (UIElement)e.OldValue);
            }
        }

        protected virtual void DataContentChanged(UIElement newValue, UIElement oldValue)
        {
            if (_contentBorderBorder != null)
            {
                // Replaces the border's child with the new element, and null empties it; before
                // the template is applied nothing happens here, and Loaded places the content.
                _contentBorderBorder.Child = newValue;
            }
        }

        public bool DataContentVisibility
        {
            get
            {
                return this._datacontentVisibility;
            }
            set
            {
                if (this._canvas != null)
                {
                    if (value == true)
                    {
                        // Visible is set only when the canvas is not already visible; hiding uses
                        // Hidden, which keeps the canvas's layout space.
                        if (this._canvas.Visibility != Visibility.Visible)
                        {
                            this._canvas.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        this._canvas.Visibility = Visibility.Hidden;
                    }

                }

                // The field is updated even when the template has not supplied a canvas yet.
                this._datacontentVisibility = value;
            }
        }



        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _canvas = this.GetTemplateChild(PART_Canvas) as Canvas;
            _path = this.GetTemplateChild(PART_Path) as System.Windows.Shapes.Path;
            _content = this.GetTemplateChild(PART_Content) as ContentPresenter;

            _contentBorderBorder = this.GetTemplateChild(PART_ContentBorder) as Border;
            // A missing canvas or path is only passed to Debug and not thrown, while _content must
            // exist, since the mouse handler is attached to it without a check.
            if (_canvas == null || _path == null)
            {
                this.Debug("Exception in OnApplyTemplate");
            }
            _content.MouseLeftButtonDown += new MouseButtonEventHandler(_content_MouseLeftButtonDown);

        }

        void _content_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each click on the content flips the shown state; the path's opacity moves between
            // 0.001 and 1.0 together with its visibility.
            if (DataContentVisibility)
            {
                DataContentVisibility = false;
                _path.Visibility = Visibility.Hidden;
                _path.Opacity = 0.001;
            }
            else
            {
                DataContentVisibility = true;
                _path.Visibility = Visibility.Visible;
                _path.Opacity = 1.0;

                // The main window is told only when the canvas is being shown, and only if the
                // main window is a MainWindow.
                if (Application.Current.MainWindow is MainWindow)
                {
                    (Application.Current.MainWindow as MainWindow).sendMessageToCanvasButton(this);
                }
            }
        }


        public double ContentOpacity
        {
            get { return (double)GetValue(ContentOpacityProperty); }
            set { SetValue(ContentOpacityProperty, value); }
        }

        public Thickness ContentMargin
        {
            get { return (Thickness)GetValue(ContentMarginProperty); }
            set { SetValue(ContentMarginProperty, value); }
        }

        /// <summary>
        /// 设定控件的显示与否
        /// </summary>
        /// <param name="bVisible"></param>
        public void SetDataContentVisibility(bool bVisible)
        {
            // Until the template supplies the path, nothing happens here, not even the
            // DataContentVisibility update.
            if (_path != null)
            {
                if (bVisible == true)
                {
                    DataContentVisibility = true;
                    _path.Visibility = Visibility.Visible;
                    _path.Opacity = 1.0;
                  
                }
                else
                {
                    DataContentVisibility = false;
                    _path.Visibility = Visibility.Hidden;
                    _path.Opacity = 0.001;
                    if (_contentBorderBorder != null)
                    {
                        // When hiding a UCScreenAndRecord, the button's checked state is copied
                        // from its GroupChecked, which can run OnChecked or OnUnchecked and swap
                        // the image.
                        if (_contentBorderBorder.Child is UCScreenAndRecord)
                        {
                            bool bChecked = (_contentBorderBorder.Child as UCScreenAndRecord).GroupChecked;
                            this.IsChecked = bChecked;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The template's original Image element, saved at Loaded and put back by OnUnchecked; it
        /// is null until Loaded runs.
        /// </summary>
        Image origImageSource;
        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            BitmapImage stateImageSource = null;
            if (_content != null)
            {
                // A new BitmapImage and Image are created on every check, from a relative resource
                // URI in the Main assembly.
                stateImageSource = new BitmapImage(new Uri(@"/Main;component/Resources/Images/QToolbar/screen1.png", UriKind.RelativeOrAbsolute));
                _content.Content = new Image() { Source = (ImageSource)stateImageSource };
            }
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            if (_content != null)
            {
                // origImageSource is null when PART_Content did not hold an Image, and then the
                // content is left empty.
                _content.Content = origImageSource;
            }
        }
    }
}
