/*
 * Exposes a canvas, QCanvas, handled as a MindFusion Diagram, to the property grid. Binding
 * through QCanvas reads opacity, size, grid visibility and background from it, and the setters for
 * size, grid and image layout write back to it. RaiseColor is where CustomerEditor's color,
 * opacity and image editors deliver their changes, each as a string. A background color and a
 * background image exclude each other, so setting one clears the other. The static bt holds the
 * current image so that a later layout change can reapply it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Activities.Presentation.PropertyEditing;
using System.Windows.Markup;
using MindFusion.Diagramming.Wpf;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// 自定义画布属性
    /// </summary>
    public class PageProperty
    {
        public string _pageName;
        private DisplayOptions _isVisible;
        private SolidColorBrush _BackColor;
        private double _width;
        private double _height;
        private LayoutOptions _ImageLayout;
        private ImageAlign imageAlign;
        private string _BackGroundImage;
        private QCanvas _diagram;
        /// <summary>
        /// Static and shared by all instances; null means there is no image for
        /// BackGroundImageLayout to reapply.
        /// </summary>
        public static BitmapImage bt = new BitmapImage();
        /// <summary>
        /// 属性透明度
        /// </summary>
        [DisplayName("Transparency")]
        [Browsable(false)]
        public double pageOpacity { get; set; }
        /// <summary>
        ///绑定画布
        /// </summary>
        [DisplayName("Diagram")]
        [Browsable(false)]
        public BitmapImage sendImage { get; set; }
        /// <summary>
        ///绑定画布
        /// </summary>
        [DisplayName("Diagram")]
        [Browsable(false)]
        public QCanvas QCanvas
        {
            get
            {
                return _diagram;
            }
            set
            {
                _diagram = value;
                if (this.QCanvas != null)
                {
                    setPropetiesVal(value);
                }
                // Registers this page with the editors even when value is null, in which case the
                // read-back is skipped.
                CustomerEditor.page = this;
                CustomerEditor.type = PropertyType.pageOpacity;
            }
        }
        /// <summary>
        /// The meaning of s depends on type: color text for DigarmBackColor, a percentage for
        /// pageOpacity, a file path for ImagePath. Any other type is ignored.
        /// </summary>
        public void RaiseColor(string s, PropertyType type)
        {
            if (type == PropertyType.DigarmBackColor)
            {
                SolidColorBrush brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(s));
                // Clearing bt keeps a later BackGroundImageLayout change from bringing the old
                // image back.
                bt = null;
                BackColor = brush;
                QCanvas.BackgroundImage = null;
                this.QCanvas.BackBrush = brush;
            }
            else if (type == PropertyType.pageOpacity)
            {
                // "37" becomes an opacity of 0.37; text that is not a number makes double.Parse
                // throw.
                double value = double.Parse(s);
                this.QCanvas.SetValue(UIElement.OpacityProperty, value / 100);
            }
            else if (type == PropertyType.ImagePath)
            {
                //这里模拟好像没有设置BackGroundImageLayout时显示的问题。问题是选择图片后，画布不会立刻显示图片
                Common.GM.Publish("DigarmBackColor", Brushes.White);
                BitmapImage bm = new BitmapImage();
                bm.BeginInit();
                bm.UriSource = new Uri(s, UriKind.RelativeOrAbsolute);
                // OnLoad reads the whole image into memory during EndInit, so the file is not held
                // open afterwards.
                bm.CacheOption = BitmapCacheOption.OnLoad;
                bm.EndInit();
                this.QCanvas.BackBrush = null;
                this.QCanvas.BackgroundImage = bm;
                bt = bm;
                // A null BackColor makes ColorEditor start its picker at white.
                BackColor = null;
                // The alignment follows the current layout by enum name; the ImageAlign names
                // differ, so Tiled maps to Tile.
                switch (BackGroundImageLayout.ToString())
                {
                    case "Tiled":
                        this.QCanvas.BackgroundImageAlign = ImageAlign.Tile;// 瓦片式
                        break;
                    case "Stretch":
                        this.QCanvas.BackgroundImageAlign = ImageAlign.Stretch;// 拉伸
                        break;
                    case "Center":
                        this.QCanvas.BackgroundImageAlign = ImageAlign.Center;//居中
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// 读取画布属性
        /// </summary>
        /// <param name="digarm"></param>
        public void setPropetiesVal(Diagram digarm)
        {
            // A null diagram does nothing. Visible and the size setters write the values back to
            // the bound canvas.
            if (digarm != null)
            {
                pageOpacity = digarm.Opacity;
                // Same two-decimal text round trip as ObjProperty: a width of 800.004 becomes 800.
                Width = double.Parse(digarm.Bounds.Width.ToString("0.00"));
                Height = double.Parse(digarm.Bounds.Height.ToString("0.00"));
                if (digarm.ShowGrid)
                {
                    Visible = DisplayOptions.True;
                }
                else
                {
                    Visible = DisplayOptions.False;
                }
                if (digarm.BackgroundImage != null)
                {
                    QCanvas.BackBrush = null;
                    BackColor = null;
                    // Kept in the static bt so BackGroundImageLayout can reapply the image later.
                    bt = digarm.BackgroundImage as BitmapImage;
                    this.QCanvas.BackgroundImage = bt;
                    sendImage = bt;
                    switch (BackGroundImageLayout.ToString())
                    {
                        case "Tiled":
                            this.QCanvas.BackgroundImageAlign = ImageAlign.Tile;// 瓦片式
                            break;
                        case "Stretch":
                            this.QCanvas.BackgroundImageAlign = ImageAlign.Stretch;// 拉伸
                            break;
                        case "Center":
                            this.QCanvas.BackgroundImageAlign = ImageAlign.Center;//居中
                            break;
                        default:
                            break;
                    }
                }
                else if (digarm.BackBrush != null && !digarm.BackBrush.ToString().Contains("#FFFFFF"))
                {
                    BackColor = (SolidColorBrush)digarm.BackBrush;
                    QCanvas.BackgroundImage = null;

                    sendImage = null;
                    QCanvas.BackBrush = (SolidColorBrush)digarm.BackBrush;
                }
            }
        }
        /// <summary>
        /// 显示，隐藏类型
        /// </summary>
        public enum DisplayOptions
        {
            /// <summary>
            /// Visible turns these names into a bool with bool.Parse, so renaming the members
            /// breaks it.
            /// </summary>
            False = 0,
            True = 1
        }
        /// <summary>
        /// 布局
        /// </summary>
        public enum LayoutOptions
        {
            /// <summary>
            /// The switches match these names as text against ImageAlign values, so renaming a
            /// member leaves its alignment unset.
            /// </summary>
            Tiled = 0,
            Stretch = 1,
            Center = 2
        }
        /// <summary>
        /// 画布名字
        /// </summary>
        [Category("Identification")]
        [DisplayName("Name")]
        public string PageName
        {
            get
            {
                return this._pageName;
            }
            set
            {
                this._pageName = value;
            }
        }
        /// <summary>
        /// 画布标记关键字
        /// </summary>
        [Category("Identification")]
        [DisplayName("Keywords")]
        public string Keywords { get; set; }
        /// <summary>
        /// Stored only, like Keywords; neither is applied to the canvas.
        /// </summary>
        [Category("Identification")]
        [DisplayName("Description")]
        public string Description { get; set; }
        /// <summary>
        /// 画布宽
        /// </summary>
        [Category("Appearance")]
        [DisplayName("Width")]
        public double Width
        {
            get
            {
                return this._width;
            }
            set
            {
                _width = value;
                // Unlike the other canvas setters, Width and Height tolerate an unbound canvas.
                if (QCanvas != null)
                {
                    this.QCanvas.Width = Width;
                }
            }
        }
        [Category("Appearance")]
        [DisplayName("Opacity")]
        [Editor(typeof(CustomerEditor.OpacityEditor), typeof(PropertyValueEditor))]
        public string Transparency { get; set; }
        [Category("Appearance")]
        [DisplayName("Height")]
        public double Height
        {
            get
            {
                return this._height;
            }
            set
            {
                _height = value;
                if (QCanvas != null)
                {
                    this.QCanvas.Height = Height;
                }
            }
        }
        /// <summary>
        /// 画布背景颜色
        /// </summary>
        [Category("Appearance")]
        [DisplayName("BackColor")]
        [Editor(typeof(CustomerEditor.ColorEditor), typeof(PropertyValueEditor))]
        public SolidColorBrush BackColor
        {
            get
            {
                return this._BackColor;
            }
            // Storage only: assigning BackColor does not repaint the canvas, which happens in
            // RaiseColor.
            set
            {
                this._BackColor = value;
            }
        }
        [Category("Appearance")]
        [DisplayName("BackGroundImage")]
        [Editor(typeof(CustomerEditor.OpenImageEditor), typeof(PropertyValueEditor))]
        public string BackGroundImage
        {
            get
            {
                return this._BackGroundImage;
            }
            // Stored only; the path picked in the editor reaches the canvas through RaiseColor
            // instead.
            set
            {
                _BackGroundImage = value;
            }
        }
        /// <summary>
        ///画布背景图片布局
        /// </summary>
        [Category("Appearance")]
        [DisplayName("BackGroundImageLayout")]
        public LayoutOptions BackGroundImageLayout
        {
            get
            {
                return this._ImageLayout;
            }
            set
            {
                // Needs a bound QCanvas. It reapplies the remembered image when there is one, then
                // sets the alignment.
                _ImageLayout = value;
                if (bt != null)
                {
                    this.QCanvas.BackgroundImage = bt;
                }
                switch (BackGroundImageLayout.ToString())
                {
                    case "Tiled":
                        this.QCanvas.BackgroundImageAlign = ImageAlign.Tile;// 瓦片式
                        break;
                    case "Stretch":
                        this.QCanvas.BackgroundImageAlign = ImageAlign.Stretch;// 拉伸
                        break;
                    case "Center":
                        this.QCanvas.BackgroundImageAlign = ImageAlign.Center;//居中
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// 翻页效果
        /// </summary>
        [Category("Appearance")]
        [DisplayName("Page Turn Effect")]
        public string TurnEffect { get; set; }
        /// <summary>
        /// 隐藏页面
        /// </summary>
        [Category("Appearance")]
        [DisplayName("Hide page")]
        public DisplayOptions HidePage { get; set; }

        /// <summary>
        /// 网格线显示，隐藏属性
        /// </summary>
        [Category("Grid")]
        [DisplayName("Visible")]
        public DisplayOptions Visible
        {
            get
            {
                return this._isVisible;
            }
            set
            {
                _isVisible = value;
                // The enum name "True" or "False" is parsed as a bool. Turning the grid on also
                // sets the Lines style and align-to-grid, while turning it off leaves GridStyle
                // unchanged.
                bool v = bool.Parse(Visible.ToString());
                if (v)
                {
                    this.QCanvas.GridStyle = GridStyle.Lines;
                }
                this.QCanvas.AlignToGrid = v;
                this.QCanvas.ShowGrid = v;
            }
        }
    }
}
