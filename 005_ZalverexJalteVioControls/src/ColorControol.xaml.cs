/*
 * A drop-down pen color picker. Clicking the image toggles a popup that holds a palette grid, a
 * recent-colors grid and an opacity row, and a "more" entry opens the MoreColor dialog. Every
 * pick, from the palette, the recent list or the dialog, sets PencilColor, appends the color's
 * text to the comma-separated Recentcolor string and calls InitColor, which rebuilds the recent
 * row from that string. PencilColor's setter repaints the two tooltip swatches and raises change
 * notifications, while opacity picks set PenOpacity from the clicked ellipse. Color holds the last
 * clicked swatch brush and is set to null when the popup closes or the pointer leaves.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using System.Collections;

namespace Zalverex.JalteVio.Controls
{
    public partial class ColorControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Brush of the last clicked swatch; its ToString text is what gets parsed into PencilColor
        /// and stored in Recentcolor. It is null after a toggle or after the pointer leaves the
        /// popup or palette.
        /// </summary>
        public Brush Color;
        public ColorControl()
        {
            InitializeComponent();
            // Keeps the popup element from the markup reachable through the public popup property.
            popup = Popup;
            // Hover feedback for the more button: beige while the pointer moves over it, white
            // when it leaves.
            btnMore.MouseMove += new MouseEventHandler(btnMore_MouseMove);
            btnMore.MouseLeave += new MouseEventHandler(btnMore_MouseLeave);
            // Recentcolor is still empty at this point, so this call adds nothing; rows are only
            // built once a color has been recorded.
            InitColor();
        }

        private System.Windows.Media.Color _PencilColor;
        /// <summary>
        /// 画笔颜色
        /// </summary>
        public System.Windows.Media.Color PencilColor
        {
            get
            {
                return _PencilColor;
            }
            set
            {
                _PencilColor = value;
                // Runs before the notification, so listeners see NoticeColor and the tooltip
                // swatches already matching the new color.
                ChangeOpacityFill(PencilColor);
                this.OnPropertyChanged("PencilColor");
            }
        }

        /// <summary>
        /// Starts fully opaque; replaced by the Opacity of whichever ellipse is clicked in the
        /// opacity row.
        /// </summary>
        private double _PenOpacity = 1;
        /// <summary>
        /// 画笔透明度
        /// </summary>
        public double PenOpacity
        {
            get
            {
                return _PenOpacity;
            }
            set
            {
                _PenOpacity = value;
                this.OnPropertyChanged("PenOpacity");
            }
        }

        public System.Windows.Controls.Primitives.Popup popup
        { get; set; }

        public System.Windows.Media.Color _NoticeColor;
        public System.Windows.Media.Color NoticeColor
        {
            get
            {
                return _NoticeColor;
            }
            set
            {
                _NoticeColor = value;
                this.OnPropertyChanged("NoticeColor");
            }
        }

        /// <summary>
        /// Sets NoticeColor, which raises its own notification, and paints both tooltip swatches
        /// with one shared brush.
        /// </summary>
        public void ChangeOpacityFill(System.Windows.Media.Color color)
        {
            NoticeColor = color;

            SolidColorBrush brush = new SolidColorBrush(color);
            ToolTipColor.Fill = brush;
            ToolTipColor1.Fill = brush;
        }

        /// <summary>
        /// 用户最近使用过的颜色记录
        /// </summary>
        public string Recentcolor = "";
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        public void InitColor()
        {
            // Nothing is built while no color has been recorded. Otherwise rows 1 and 2 are
            // dropped if present and re-added, so row 0 is kept and the grid ends with exactly
            // three rows however often this runs.
            if (Recentcolor != "")
            {
                if (UserColor.RowDefinitions.Count > 2)
                {
                    UserColor.RowDefinitions.RemoveAt(2);
                }
                if (UserColor.RowDefinitions.Count > 1)
                {
                    UserColor.RowDefinitions.RemoveAt(1);
                }
                RowDefinition titleRow = new RowDefinition();
                UserColor.RowDefinitions.Add(titleRow);
                RowDefinition colorRow = new RowDefinition();
                UserColor.RowDefinitions.Add(colorRow);

                string[] clor = Recentcolor.Split(',');
                // Split always yields at least one element, so this branch runs for any non-empty
                // string.
                if (clor.Count() > 0)
                {
                    TextBlock title = new TextBlock();
                    title.Text = "Recently used colors";
                    title.Width = 280;
                    title.Height = 20;
                    title.Margin = new Thickness(0, 5, 0, 0);
                    title.Background = Brushes.LightGray;
                    title.Padding = new Thickness(13, 0, 20, 0);
                    title.HorizontalAlignment = HorizontalAlignment.Center;
                    UserColor.Children.Add(title);
                    // The title sits in row 1 across ten columns; the swatches go in row 2 below
                    // it.
                    Grid.SetRow(title, 1);
                    Grid.SetColumnSpan(title, 10);//当前文本框占的列数 

                    // Reversing first and then keeping only first occurrences puts the newest
                    // color first and lists each color once, at the place of its latest use. For
                    // "#FFFF0000,#FF00FF00,#FFFF0000" the reversed array is red, green, red, and
                    // the list becomes red, green.
                    Array.Reverse(clor);
                    ArrayList arrayList = new ArrayList();
                    for (int i = 0; i < clor.Length; i++)
                    {
                        if (!arrayList.Contains(clor[i]))
                        {
                            arrayList.Add(clor[i]);
                        }
                    }

                    for (int i = 0; i < arrayList.Count; i++)
                    {
                        Border border = new Border();
                        // Each entry is the ToString text of a brush, such as "#FF00FF00", which
                        // ColorConverter parses back into a Color.
                        System.Windows.Media.Color c = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(arrayList[i].ToString());
                        SolidColorBrush colorString = new SolidColorBrush();
                        colorString.Color = c;
                        border.Margin = new Thickness(3, 5, 0, 0);
                        border.Background = colorString;
                        // The brush itself is the tooltip, so hovering shows its color text.
                        border.ToolTip = colorString;
                        border.BorderThickness = new Thickness(2);
                        border.BorderBrush = Brushes.LightGray;
                        UserColor.Children.Add(border);
                        Grid.SetRow(border, 2);
                        // Column i follows list order, so the most recent color lands in column 0.
                        Grid.SetColumn(border, i);
                    }
                }
            }
        }

        private void btnMore_MouseMove(object sender, MouseEventArgs e)
        {
            btnMore.Background = System.Windows.Media.Brushes.Beige;
        }

        private void btnMore_MouseLeave(object sender, MouseEventArgs e)
        {
            btnMore.Background = System.Windows.Media.Brushes.White;
        }

        public bool IsCheck { get; set; }
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // IsCheck tracks whether the popup was opened by this image; each click flips both it
            // and IsOpen.
            if (IsCheck == false)
            {
                Popup.IsOpen = true;
                IsCheck = true;
            }
            else
            {
                Popup.IsOpen = false;
                IsCheck = false;
            }
            Color = null;
        }

        private void Popup_MouseMove(object sender, MouseEventArgs e)
        {
            // Keeps the popup open while the pointer moves over it.
            Popup.IsOpen = true;
        }
        /// <summary>
        /// 以便更多颜色
        /// </summary>
        private void MoreRow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The popup closes before the modal dialog is shown. Only an accepted dialog changes
            // anything: its brush text is appended to Recentcolor (no leading comma for the first
            // entry), parsed into PencilColor, and the recent row is rebuilt.
            Popup.IsOpen = false;
            MoreColor win = new MoreColor();
            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            if (win.ShowDialog() == true)
            {
                if (Recentcolor == "")
                {
                    Recentcolor = win.color.ToString();
                }
                else
                {
                    Recentcolor = Recentcolor + "," + win.color.ToString();
                }
                PencilColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(win.color.ToString());
                InitColor();
            }
        }

        /// <summary>
        /// 选着用户使用颜色
        /// </summary>
        private void gridPopup_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a click whose source is exactly a Border counts as a pick; clicks on the title
            // text or on gaps are ignored.
            if (e.Source.GetType() == typeof(Border))
            {
                Border bd = (Border)(e.Source);
                Color = bd.Background;
                // Round-trips through text: the brush's ToString gives "#AARRGGBB", which
                // ColorConverter parses into the Color.
                PencilColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(Color.ToString());
                // Resets the clicked swatch's outline to the normal gray.
                bd.BorderThickness = new Thickness(2);
                bd.BorderBrush = Brushes.LightGray;
                if (Recentcolor == "")
                {
                    Recentcolor = Color.ToString();
                }
                else
                {
                    Recentcolor = Recentcolor + "," + Color.ToString();
                }
                InitColor();
            }
        }

        /// <summary>
        /// 透明度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpacityGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Popup.IsOpen = false;
            // Any click in this row closes the popup, even one that misses an ellipse; only an
            // Ellipse source changes PenOpacity.
            if (e.Source.GetType() == typeof(Ellipse))
            {
                Ellipse ella = (Ellipse)e.Source;
                PenOpacity = ella.Opacity;
            }
        }

        /// <summary>
        /// 鼠标离开popup
        /// </summary>

        private void gridPopup_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void OpacityGrid_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void OpacityGrid_MouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// 鼠标离开popup
        /// </summary>
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the grid closes the popup and clears the clicked brush.
            Popup.IsOpen = false;
            Color = null;
        }

        private void gridPopup_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void TopGrid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Source.GetType() == typeof(Border))
            {
                Border bd = (Border)e.Source;

                // While the pointer is over any swatch, every Border in the palette grid is set
                // back to the standard 2-unit light gray outline.
                for (int i = 0; i < TopGrid.Children.Count; i++)
                {
                    if (TopGrid.Children[i].GetType() == typeof(Border))
                    {
                        Border br = (Border)TopGrid.Children[i];
                        br.BorderThickness = new Thickness(2);
                        br.BorderBrush = Brushes.LightGray;
                    }
                }

            }
        }

        private void TopGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            // When the pointer leaves, Color is cleared and every palette Border gets the same
            // gray outline back.
            Color = null;

            for (int i = 0; i < TopGrid.Children.Count; i++)
            {
                if (TopGrid.Children[i].GetType() == typeof(Border))
                {
                    Border br = (Border)TopGrid.Children[i];
                    br.BorderThickness = new Thickness(2);
                    br.BorderBrush = Brushes.LightGray;
                }
            }
        }

        /// <summary>
        /// 选择颜色
        /// </summary>
        private void TopGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Follows the same pick path as the recent-colors grid: parse the swatch brush into
            // PencilColor, append its text to Recentcolor, then rebuild the recent row.
            if (e.Source.GetType() == typeof(Border))
            {
                Border bd = (Border)e.Source;
                Color = bd.Background;
                PencilColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(Color.ToString());
                bd.BorderThickness = new Thickness(2);
                bd.BorderBrush = Brushes.LightGray;
                if (Recentcolor == "")
                {
                    Recentcolor = Color.ToString();
                }
                else
                {
                    Recentcolor = Recentcolor + "," + Color.ToString();
                }
                InitColor();
            }
        }
    }
}
