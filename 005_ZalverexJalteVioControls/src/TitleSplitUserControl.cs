using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// Overlays captured frames on the live camera picture: the title image covers the whole
    /// picture, the split image covers its left half, so a frozen frame and the live picture show
    /// side by side.
    /// </summary>
    public class TitleSplitUserControl : UserControl
    {
        private readonly Image title = new Image { Stretch = Stretch.Fill, Visibility = Visibility.Collapsed };
        private readonly Image split = new Image { Stretch = Stretch.Fill, Visibility = Visibility.Collapsed };

        public TitleSplitUserControl()
        {
            Grid grid = new Grid();
            grid.Children.Add(split);
            grid.Children.Add(title);
            Content = grid;
            // Mouse input goes through to the camera picture below.
            IsHitTestVisible = false;
        }

        public ImageSource TitleImageSource
        {
            get { return title.Source; }
            set { title.Source = value; }
        }

        public ImageSource SplitImageSource
        {
            get { return split.Source; }
            set { split.Source = value; }
        }

        public bool TitleVisibility
        {
            get { return title.Visibility == Visibility.Visible; }
            set { title.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool SplitVisibility
        {
            get { return split.Visibility == Visibility.Visible; }
            set { split.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Lays the overlays out for the control's current Width and Height.
        /// </summary>
        public void InitTitleSplitScreenControl()
        {
            UpdateTitleSplitScreenControl(Width, Height);
        }

        /// <summary>
        /// Resizes the overlays to width x height; the split image keeps its full size but only its
        /// left half shows.
        /// </summary>
        public void UpdateTitleSplitScreenControl(double width, double height)
        {
            Width = width;
            Height = height;
            if (!double.IsNaN(width) && !double.IsNaN(height))
            {
                split.Clip = new RectangleGeometry(new Rect(0, 0, width / 2, height));
            }
        }
    }
}
