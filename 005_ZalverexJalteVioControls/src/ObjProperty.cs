/*
 * Wraps a MindFusion DiagramNode as a property-grid object. Binding through Node copies the node's
 * visibility, lock, opacity, rotation and bounds into the properties, and most setters write their
 * value straight back to the node. PenProperty extends this for PenNode, LineNode and
 * SimpleGraphNode elements, adding line width and color. Binding also records the instance and its
 * kind in CustomerEditor's static fields so the custom editors know where to send changes. Every
 * setter that touches Node needs a node to be bound first.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Activities.Presentation.PropertyEditing;
using MindFusion.Diagramming.Wpf;
using DisplayOptions = Zalverex.JalteVio.Controls.PageProperty.DisplayOptions;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// 画布及画布元素属性，名字，锁，显示，旋转角度，位置，宽高
    /// </summary>
    public class ObjProperty
    {
        /// <summary>
        /// Public backing field; assigning it directly skips the read-back and editor registration
        /// done by the Node setter.
        /// </summary>
        public DiagramNode _Node = null;
        public DisplayOptions _Show;
        private string _color;
        private double _RotationAngle;
        public double _left;
        public double _top;
        public double _width;
        public double _height;
        public LockOptions _lock;
        public Zorder _order;
        /// <summary>
        /// 属性透明度
        /// </summary>
        [DisplayName("Transparency")]
        [Browsable(false)]
        public double objOpacity { get; set; }
        /// <summary>
        /// 画刷颜色,省略
        /// </summary>
        [DisplayName("Transparency")]
        [Browsable(false)]
        public SolidColorBrush penColor { get; set; }
        /// <summary>
        ///绑定画布
        /// </summary>
        [DisplayName("Diagram")]
        [Browsable(false)]
        public DiagramNode Node
        {
            get
            {
                return _Node;
            }
            set
            {
                // The field must be stored before SetObjPropety runs, because every property
                // setter it calls writes through Node.
                _Node = value;
                SetObjPropety(Node);
                CustomerEditor.objPro = this;
                CustomerEditor.type = PropertyType.objObject;
            }
        }
        /// <summary>
        /// 绑定属性触发器
        /// </summary>
        /// <param name="s">字符串参数</param>
        /// <param name="type">类型</param>
        public void Raise(string s, PropertyType type)
        {
            // Only objOpacity is acted on; any other type passed here is ignored.
            if (type == PropertyType.objOpacity)
            {
                // s is a percentage: "37" gives an opacity of 0.37. Text that is not a number
                // makes double.Parse throw.
                double value = double.Parse(s);
                Node.SetValue(Canvas.OpacityProperty, value / 100);
            }
        }
        /// <summary>
        /// 绑定画常参数
        /// </summary>
        /// <param name="node"></param>
        public void SetObjPropety(DiagramNode node)
        {
            // Values are assigned through the property setters, which write to the bound Node
            // rather than to node, so callers pass the bound node.
            if (node.Visibility == Visibility.Visible)
            {
                Show = DisplayOptions.True;
            }
            else
            {
                Show = DisplayOptions.False;
            }
            if (node.Locked == true)
            {

                Locked = LockOptions.True;
            }
            else
            {
                Locked = LockOptions.False;
            }
            // Assigned without touching the node, because objOpacity has no write-through setter.
            objOpacity = node.Opacity;
            RotationAngle = node.RotationAngle;
            // Rounds to two decimals through text: 100.456 becomes "100.46" and then 100.46.
            // ToString and Parse both use the current culture, so the round trip stays consistent.
            Width = double.Parse(node.Bounds.Width.ToString("0.00"));//四舍五入;
            Height = double.Parse(node.Bounds.Height.ToString("0.00"));
            Left = double.Parse(node.Bounds.Left.ToString("0.00"));
            Top = double.Parse(node.Bounds.Top.ToString("0.00"));
            // NotSet matches none of the branches in the Order setter, so binding never changes
            // the z-order.
            Order = Zorder.NotSet;

        }
        /// <summary>
        /// 属性透明度
        /// </summary>
        [Category("Appearance")]
        [DisplayName("Opacity")]
        [Editor(typeof(CustomerEditor.OpacityEditor), typeof(PropertyValueEditor))]
        public string Transparency { get; set; }
        /// <summary>
        /// //属性是否可见，true为可见
        /// </summary>
        [Category("Appearance")]
        [DisplayName("Visible")]
        public DisplayOptions Show
        {
            get { return this._Show; }
            set
            {
                // False maps to Collapsed, not Hidden.
                _Show = value;
                if (this.Show == DisplayOptions.True)
                {
                    Node.Visibility = Visibility.Visible;
                }
                else
                {
                    Node.Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// 属性显示背景色，舍弃
        /// </summary>
        [Category("Appearance")]
        [DisplayName("Color")]
        [Browsable(false)]
        public string Color
        {
            // Stored only; nothing applies it to the node.
            get { return this._color; }
            set { this._color = value; }
        }
        /// <summary>
        /// 旋转角度
        /// </summary>
        [Category("Position")]
        [DisplayName("Rotation Angle")]
        public double RotationAngle
        {
            get
            {
                return this._RotationAngle;
            }
            set
            {
                _RotationAngle = value;
                // Pushed to the node on every assignment, including during binding, where it
                // writes back the node's own angle.
                Node.RotationAngle = this.RotationAngle;
            }
        }
        /// <summary>
        /// 位置left
        /// </summary>
        [Category("Position")]
        [DisplayName("Left")]
        public double Left
        {
            get
            {
                return this._left;
            }
            set
            {
                _left = value;
                // Each bounds setter rebuilds the Rect from the node's current bounds and replaces
                // one component. The field keeps the unrounded value while the node gets the
                // rounded one, so 10.126 is stored but the node moves to 10.13.
                Node.SetBounds(new Rect(double.Parse(Left.ToString("0.00")), Node.Bounds.Top, Node.Bounds.Width, Node.Bounds.Height), false, false);
            }
        }
        /// <summary>
        /// 位置Top
        /// </summary>
        [Category("Position")]
        [DisplayName("Top")]
        public double Top
        {
            get
            {
                return this._top;
            }
            set
            {
                _top = value;
                Node.SetBounds(new Rect(Node.Bounds.Left, double.Parse(Top.ToString("0.00")), Node.Bounds.Width, Node.Bounds.Height), false, false);
            }
        }
        /// <summary>
        /// 元素宽
        /// </summary>
        [Category("Position")]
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
                // A negative width makes the Rect constructor throw ArgumentException; the same
                // holds for Height.
                Node.SetBounds(new Rect(Node.Bounds.Left, Node.Bounds.Top, double.Parse(Width.ToString("0.00")), Node.Bounds.Height), false, false);
            }
        }
        /// <summary>
        /// 元素高
        /// </summary>
        [Category("Position")]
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
                Node.SetBounds(new Rect(Node.Bounds.Left, Node.Bounds.Top, Node.Bounds.Width, double.Parse(Height.ToString("0.00"))), false, false);
            }
        }
        /// <summary>
        /// 元素锁
        /// </summary>
        [Category("Position")]
        [DisplayName("Locked")]
        public LockOptions Locked
        {
            get
            {
                return this._lock;
            }
            set
            {
                _lock = value;
                if (this.Locked == LockOptions.True)
                {
                    Node.Locked = true;
                }
                else
                {
                    Node.Locked = false;
                }
            }
        }
        /// <summary>
        /// 节点顺序
        /// </summary>
        [Category("Position")]
        [DisplayName("Order")]
        public Zorder Order
        {
            get { return this._order; }
            set
            {
                _order = value;
                // Each assignment performs one move, so LevelUp or LevelDown shifts the node by a
                // single level per assignment. NotSet leaves the order as it is.
                if (this.Order == Zorder.Bottom)
                {
                    Node.ZBottom(false);
                }
                else if (this.Order == Zorder.LevelDown)
                {
                    Node.ZLevelDown(false);
                }
                else if (this.Order == Zorder.LevelUp)
                {
                    Node.ZLevelUp(false);
                }
                else if (this.Order == Zorder.Top)
                {
                    Node.ZTop(false);
                }
            }
        }
    }
    /// <summary>
    ///图片元素属性，名称，线的类型，宽度，颜色，锁，显示，旋转角度，位置，宽高，是否可配置
    /// </summary>
    public class PenProperty : ObjProperty
    {
        /// <summary>
        /// Backing field for PenNode; assigning it directly skips binding.
        /// </summary>
        public DiagramNode _PenNode = null;
        /// <summary>
        /// Separate from ObjProperty._width, which it hides; this one stores the line weight, not
        /// the element width.
        /// </summary>
        private double _width;
        /// <summary>
        ///绑定元素
        /// </summary>
        [DisplayName("Transparency")]
        [Browsable(false)]
        public DiagramNode PenNode
        {
            get
            {
                return this._PenNode;
            }
            set
            {
                // The order matters. Node runs the base binding, which sets objPro to this and
                // type to objObject. The line fields are read next, and then pen and type are
                // overwritten, so objPro and pen end up as the same instance with type penObject.
                _PenNode = value;
                Node = this.PenNode;
                setPropertyVal(this.PenNode);
                CustomerEditor.pen = this;
                CustomerEditor.type = PropertyType.penObject;
            }
        }
        /// <summary>
        /// 属性触发器，绑定控件
        /// </summary>
        /// <param name="str">字符串值</param>
        /// <param name="type">属性类型</param>
        public void Raise(string str, PropertyType type)
        {
            // Hides the base Raise, so only callers holding a PenProperty reference reach this
            // version. Opacity changes sent through an ObjProperty reference still reach the base
            // version.
            if (type == PropertyType.penColor)
            {
                // str is color text such as "#FF3366CC"; text ColorConverter cannot read makes it
                // throw.
                Color c = (Color)ColorConverter.ConvertFromString(str);
                // The node kinds are tested in order and the first match is recolored; a node of
                // any other kind keeps its color.
                if (Node is PenNode)
                {
                    (Node as PenNode).PenColor = c;
                }
                else if (Node is LineNode)
                {
                    (Node as LineNode).PenColor = c;
                }
                else if (Node is SimpleGraphNode)
                {
                    (Node as SimpleGraphNode).LineColor = c;
                }
                // Re-reading the whole node refreshes penColor with the new color, and also writes
                // every other property back to the node.
                setPropertyVal(this.PenNode);
            }
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        public void setPropertyVal(DiagramNode node)
        {
            // Repeats the base read-back, minus the Order reset, then adds line weight and color
            // for the three line-capable node kinds. For other kinds, LineWeight and penColor keep
            // their earlier values.
            if (node.Visibility == Visibility.Visible)
            {
                Show = DisplayOptions.True;
            }
            else
            {
                Show = DisplayOptions.False;
            }
            if (node.Locked == true)
            {

                Locked = LockOptions.True;
            }
            else
            {
                Locked = LockOptions.False;
            }
            objOpacity = node.Opacity;
            RotationAngle = node.RotationAngle;
            Width = double.Parse(node.Bounds.Width.ToString("0.00"));//四舍五入;
            Height = double.Parse(node.Bounds.Height.ToString("0.00"));
            Left = double.Parse(node.Bounds.Left.ToString("0.00"));
            Top = double.Parse(node.Bounds.Top.ToString("0.00"));
            if (Node is PenNode)
            {
                PenNode line = Node as PenNode;
                // Assigning LineWeight writes the width straight back with the clamp applied, so a
                // node width of 0.5 becomes 1.0 during binding.
                LineWeight = line.PenWidth;
                penColor = new SolidColorBrush(line.PenColor);
            }
            else if (Node is LineNode)
            {
                LineNode line = Node as LineNode;
                LineWeight = line.PenWidth;
                penColor = new SolidColorBrush(line.PenColor);

            }
            else if (Node is SimpleGraphNode)
            {
                SimpleGraphNode line = Node as SimpleGraphNode;
                LineWeight = line.LineWidth;
                penColor = new SolidColorBrush(line.LineColor);
            }
        }
        /// <summary>
        /// Stored only; nothing applies it to the node.
        /// </summary>
        [Category("Line")]
        [DisplayName("Line Patterns")]
        public string LinePatterns { get; set; }
        /// <summary>
        /// 线的宽度
        /// </summary>
        [Category("Line")]
        [DisplayName("Line Weight")]
        public double LineWeight
        {
            get
            {
                return this._width;
            }
            set
            {
                _width = value;
                // Widths of 1 or less, including zero and negative values, are applied to the node
                // as 1.0. The getter still returns the stored value, so 0.5 reads back as 0.5
                // while the node draws at 1.0, and 3 is applied as 3.
                double wight = 1.0;
                if (LineWeight > 1)
                {
                    wight = LineWeight;
                }
                if (Node is PenNode)
                {
                    (Node as PenNode).PenWidth = wight;
                }
                else if (Node is LineNode)
                {
                    (Node as LineNode).PenWidth = wight;
                }
                else if (Node is SimpleGraphNode)
                {
                    (Node as SimpleGraphNode).LineWidth = wight;
                }
            }
        }
        /// <summary>
        /// 线的颜色
        /// </summary>
        [Category("Line")]
        [DisplayName("Color")]
        [Editor(typeof(CustomerEditor.ColorEditor), typeof(PropertyValueEditor))]
        public string LineColor { get; set; }

    }
}
