// Stand-in for the MindFusion diagramming library for WPF: the Diagram control. Written from the
// calls that parts 005 and 007 make. The diagram is a WPF Canvas that hosts its items as children,
// keeps them in z-order, draws background, grid and selection handles, feeds mouse input to the
// current behavior, records undo commands and renders itself to a bitmap.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MindFusion.Diagramming.Wpf.Behaviors;
using MindFusion.Diagramming.Wpf.Commands;

namespace MindFusion.Diagramming.Wpf
{
    public enum Behavior { Custom, ModifyAll, Pan }

    [Flags]
    public enum HandlesStyle
    {
        None = 0, Invisible = 1, Resize = 2, SolidHandles = 4, Thin = 8, Thumb = 16, ThreeByThree = 32,
        LeftCenter = 64, RightCenter = 128, TopCenter = 256, BottomCenter = 512
    }

    [Flags]
    public enum AdjustmentHandles { None = 0, All = 1023 }

    public enum AttachToNode { TopLeft }

    public enum GridStyle { Lines }

    public enum ImageAlign { Center, Stretch, Tile }

    public enum ModificationStart { SelectedOnly, AutoHandles }

    public enum MouseButton { Left, Middle, Right }

    public enum GroupRotation { FollowAll }

    public enum GraphicsUnit { WpfPoint }

    public static class Constants
    {
        /// <summary>Length of one millimetre in the given unit.</summary>
        public static double GetMillimeter(GraphicsUnit unit) => 96 / 25.4;
    }

    public static class CustomCursors
    {
        /// <summary>
        /// A stock hand cursor here; MindFusion supplies its own rotation cursor.
        /// </summary>
        public static Cursor Rotate => Cursors.Hand;
    }

    public class HandlesVisualStyle
    {
        public Pen DashPen { get; } = new Pen(Brushes.Black, 1) { DashStyle = DashStyles.Dash };
    }

    public class DiagramEventArgs : EventArgs
    {
        internal DiagramEventArgs(Point mousePosition) { MousePosition = mousePosition; }
        public Point MousePosition { get; }
    }

    public class NodeEventArgs : EventArgs
    {
        internal NodeEventArgs(DiagramNode node, Point mousePosition) { Node = node; MousePosition = mousePosition; }
        public DiagramNode Node { get; }
        public Point MousePosition { get; }
    }

    public class DrawItemEventArgs : EventArgs
    {
        internal DrawItemEventArgs(DiagramItem item, DrawingContext graphics) { Item = item; Graphics = graphics; }
        public DiagramItem Item { get; }
        public DrawingContext Graphics { get; }
    }

    public class HitTestEventArgs : EventArgs
    {
        internal HitTestEventArgs(DiagramItem item, Point mousePosition, int hitResult) { Item = item; MousePosition = mousePosition; HitResult = hitResult; }
        public DiagramItem Item { get; }
        public Point MousePosition { get; }
        /// <summary>Handle under the mouse (see InteractionState.AdjustmentHandle), -1 for none.</summary>
        public int HitResult { get; set; }
    }

    public class UndoEventArgs : EventArgs
    {
        internal UndoEventArgs(Command command) { Command = command; }
        public Command Command { get; }
    }

    /// <summary>Items of a diagram; adding and removing goes through the diagram.</summary>
    public class DiagramItemCollection : Collection<DiagramItem>
    {
        private readonly Diagram _owner;

        internal DiagramItemCollection(Diagram owner) { _owner = owner; }

        protected override void InsertItem(int index, DiagramItem item) => _owner.AddItem(item, true);

        protected override void RemoveItem(int index) => _owner.RemoveItem(this[index], true);

        protected override void SetItem(int index, DiagramItem item)
        {
            RemoveItem(index);
            _owner.AddItem(item, true);
        }

        protected override void ClearItems()
        {
            foreach (DiagramItem item in this.ToList()) _owner.RemoveItem(item, true);
        }

        internal void Reset(IEnumerable<DiagramItem> items)
        {
            base.ClearItems();
            foreach (DiagramItem item in items) base.InsertItem(Count, item);
        }
    }

    /// <summary>Nodes of a diagram, or a free list when made with new.</summary>
    public class DiagramNodeCollection : Collection<DiagramNode>
    {
        private readonly Diagram _owner;

        public DiagramNodeCollection() { }

        internal DiagramNodeCollection(Diagram owner) { _owner = owner; }

        public DiagramNodeCollection Clone()
        {
            DiagramNodeCollection copy = new DiagramNodeCollection();
            foreach (DiagramNode node in this) copy.Add(node);
            return copy;
        }

        protected override void InsertItem(int index, DiagramNode item)
        {
            if (_owner == null) base.InsertItem(index, item); else _owner.AddItem(item, true);
        }

        protected override void RemoveItem(int index)
        {
            if (_owner == null) base.RemoveItem(index); else _owner.RemoveItem(this[index], true);
        }

        protected override void SetItem(int index, DiagramNode item)
        {
            if (_owner == null) { base.SetItem(index, item); return; }
            RemoveItem(index);
            _owner.AddItem(item, true);
        }

        protected override void ClearItems()
        {
            if (_owner == null) base.ClearItems(); else foreach (DiagramNode node in this.ToList()) _owner.RemoveItem(node, true);
        }

        internal void Reset(IEnumerable<DiagramNode> nodes)
        {
            base.ClearItems();
            foreach (DiagramNode node in nodes) base.InsertItem(Count, node);
        }
    }

    public class Selection
    {
        private readonly Diagram _diagram;

        internal Selection(Diagram diagram) { _diagram = diagram; }

        public DiagramNodeCollection Nodes { get; } = new DiagramNodeCollection();

        public Rect Bounds
        {
            get
            {
                Rect bounds = Rect.Empty;
                foreach (DiagramNode node in Nodes) bounds.Union(node.GetBounds());
                return bounds;
            }
        }

        public void Clear()
        {
            foreach (DiagramNode node in Nodes.ToList()) _diagram.SetSelected(node, false);
        }
    }

    public class Factory
    {
        private readonly Diagram _diagram;

        internal Factory(Diagram diagram) { _diagram = diagram; }

        public ShapeNode CreateShapeNode(Rect bounds)
        {
            ShapeNode node = new ShapeNode();
            node.SetBounds(bounds);
            _diagram.Nodes.Add(node);
            return node;
        }
    }

    public partial class Diagram : Canvas
    {
        private static readonly Dictionary<string, Type> ClassByName = new Dictionary<string, Type>();
        private static readonly Dictionary<Type, string> NameByClass = new Dictionary<Type, string>();
        private const double GridSize = 16;
        private const double HandleSize = 8;

        private readonly HandlesLayer _handlesLayer;
        private readonly ModifyBehavior _modifyBehavior;
        private readonly PanBehavior _panBehavior;
        private Behavior _behavior = Behavior.ModifyAll;
        private BehaviorBase _customBehavior;
        private BehaviorBase _dragBehavior;
        private DiagramItem _activeItem;
        private Rect _bounds = new Rect(0, 0, 800, 600);
        private Brush _backBrush = Brushes.White;
        private ImageSource _backgroundImage;
        private ImageAlign _backgroundImageAlign = ImageAlign.Center;
        private bool _showGrid;
        private bool _dragging;
        private bool _moved;
        private Point _downPoint;
        private DiagramNode _downNode;

        public Diagram()
        {
            Items = new DiagramItemCollection(this);
            Nodes = new DiagramNodeCollection(this);
            Selection = new Selection(this);
            Factory = new Factory(this);
            UndoManager = new UndoManager(this);
            _modifyBehavior = new ModifyBehavior(this);
            _panBehavior = new PanBehavior(this);
            _handlesLayer = new HandlesLayer(this);
            Panel.SetZIndex(_handlesLayer, int.MaxValue);
            Children.Add(_handlesLayer);
            Focusable = true;
            ClipToBounds = true;
        }

        #region Events

        public event EventHandler<DiagramEventArgs> Clicked;
        public event EventHandler<NodeEventArgs> NodeClicked;
        public event EventHandler<NodeEventArgs> NodeDoubleClicked;
        public event EventHandler<NodeEventArgs> InitializeNode;
        public event EventHandler<NodeEventArgs> NodeSelected;
        public event EventHandler<NodeEventArgs> NodeDeselected;
        public event EventHandler<NodeEventArgs> NodeActivated;
        public event EventHandler<NodeEventArgs> NodeDeactivated;
        public event EventHandler<DrawItemEventArgs> DrawAdjustmentHandles;
        public event EventHandler<HitTestEventArgs> HitTestAdjustmentHandles;
        public event EventHandler<UndoEventArgs> ActionUndone;
        public event EventHandler<UndoEventArgs> ActionRedone;

        internal void RaiseUndone(Command command) => ActionUndone?.Invoke(this, new UndoEventArgs(command));

        internal void RaiseRedone(Command command) => ActionRedone?.Invoke(this, new UndoEventArgs(command));

        /// <summary>Called after the user moved, resized or rotated a node.</summary>
        protected virtual void OnNodeModified(NodeEventArgs e)
        {
        }

        internal void RaiseNodeModified(DiagramNode node, Point mousePosition) => OnNodeModified(new NodeEventArgs(node, mousePosition));

        internal void RaiseInitializeNode(DiagramNode node, Point mousePosition) => InitializeNode?.Invoke(this, new NodeEventArgs(node, mousePosition));

        #endregion

        #region Properties

        public DiagramItemCollection Items { get; }

        public DiagramNodeCollection Nodes { get; }

        public Selection Selection { get; }

        public Factory Factory { get; }

        public UndoManager UndoManager { get; }

        public HandlesVisualStyle SelectedItemHandlesStyle { get; } = new HandlesVisualStyle();

        /// <summary>
        /// Always WpfPoint and read-only here; in MindFusion the measure unit can be set.
        /// </summary>
        public GraphicsUnit MeasureUnit => GraphicsUnit.WpfPoint;

        /// <summary>The drawing area; it is the control's desired size and what CreateImage renders.</summary>
        public Rect Bounds
        {
            get { return _bounds; }
            set { _bounds = value; InvalidateMeasure(); InvalidateVisual(); }
        }

        public Behavior Behavior
        {
            get { return _behavior; }
            set { _behavior = value; }
        }

        /// <summary>Setting a behavior switches Behavior to Custom.</summary>
        public BehaviorBase CustomBehavior
        {
            get { return _customBehavior; }
            set
            {
                _customBehavior = value;
                if (value != null) _behavior = Behavior.Custom;
            }
        }

        /// <summary>Node type that DrawNodesBehavior creates when CreateNode is not overridden.</summary>
        public Type CustomNodeType { get; set; }

        public Cursor OverrideCursor
        {
            get { return Cursor; }
            set { Cursor = value; }
        }

        public DiagramItem ActiveItem
        {
            get { return _activeItem; }
            set
            {
                if (_activeItem == value) return;
                DiagramItem old = _activeItem;
                _activeItem = value;
                if (old is DiagramNode oldNode) NodeDeactivated?.Invoke(this, new NodeEventArgs(oldNode, Mouse.GetPosition(this)));
                if (value is DiagramNode node)
                {
                    SetSelected(node, true);
                    NodeActivated?.Invoke(this, new NodeEventArgs(node, Mouse.GetPosition(this)));
                }
                InvalidateHandles();
            }
        }

        public Brush BackBrush
        {
            get { return _backBrush; }
            set { _backBrush = value; InvalidateVisual(); }
        }

        public ImageSource BackgroundImage
        {
            get { return _backgroundImage; }
            set { _backgroundImage = value; InvalidateVisual(); }
        }

        public ImageAlign BackgroundImageAlign
        {
            get { return _backgroundImageAlign; }
            set { _backgroundImageAlign = value; InvalidateVisual(); }
        }

        public bool ShowGrid
        {
            get { return _showGrid; }
            set { _showGrid = value; InvalidateVisual(); }
        }

        public GridStyle GridStyle { get; set; }

        /// <summary>Moved nodes snap to the grid.</summary>
        public bool AlignToGrid { get; set; }

        public HandlesStyle ShapeHandlesStyle { get; set; } = HandlesStyle.Resize;

        public ModificationStart ModificationStart { get; set; }

        public Size MinimumNodeSize { get; set; }

        public bool SelectAfterCreate { get; set; } = true;

        public bool SelectionOnTop { get; set; }

        public bool ShowDisabledHandles { get; set; }

        public bool AllowInplaceEdit { get; set; }

        public bool AllowMultipleResize { get; set; }

        public Style MagnifierStyle { get; set; }

        #endregion

        #region Items

        /// <summary>
        /// classId is ignored here; MindFusion uses it to identify the class in binary saved
        /// diagrams.
        /// </summary>
        public static void RegisterItemClass(Type itemClass, string className, int classId)
        {
            ClassByName[className] = itemClass;
            NameByClass[itemClass] = className;
        }

        internal static string GetClassName(Type type)
        {
            string name;
            return NameByClass.TryGetValue(type, out name) ? name : type.FullName + ", " + type.Assembly.GetName().Name;
        }

        internal static Type GetClass(string name)
        {
            Type type;
            return ClassByName.TryGetValue(name, out type) ? type : Type.GetType(name, false);
        }

        internal void AddItem(DiagramItem item, bool record)
        {
            if (item == null || Items.Contains(item)) return;
            item.Parent = this;
            if (!item.zIndexSet)
            {
                item.zIndex = Items.Count == 0 ? 0 : Items.Max(i => i.zIndex) + 1;
                item.zIndexSet = true;
            }
            if (!Children.Contains(item)) Children.Add(item);
            item.UpdatePlacement();
            SetOrder(Items.Concat(new[] { item }));
            if (record) UndoManager.Record(new AddItemCmd(item));
        }

        internal void RemoveItem(DiagramItem item, bool record)
        {
            if (item == null || !Items.Contains(item)) return;
            if (item is DiagramNode node)
            {
                SetSelected(node, false);
            }
            if (ActiveItem == item) ActiveItem = null;
            Children.Remove(item);
            item.Parent = null;
            SetOrder(Items.Where(i => i != item));
            if (record) UndoManager.Record(new RemoveItemCmd(item));
            Group group = item.SubordinateGroup;
            if (group != null && group.AutoDeleteItems)
            {
                foreach (DiagramNode attached in group.AttachedNodes.ToList()) RemoveItem(attached, record);
            }
        }

        /// <summary>Moves an item to the given place in the stacking order and renumbers the ZIndex values.</summary>
        internal void MoveZ(DiagramItem item, int position)
        {
            List<DiagramItem> list = Items.ToList();
            list.Remove(item);
            list.Insert(Math.Max(0, Math.Min(position, list.Count)), item);
            for (int i = 0; i < list.Count; i++) list[i].zIndex = i;
            SetOrder(list);
        }

        /// <summary>Orders Items and Nodes by ZIndex (stable) and stacks the children so.</summary>
        internal void SetOrder(IEnumerable<DiagramItem> items)
        {
            List<DiagramItem> list = items.OrderBy(i => i.zIndex).ToList();
            Items.Reset(list);
            Nodes.Reset(list.OfType<DiagramNode>());
            foreach (DiagramItem item in list) Panel.SetZIndex(item, item.zIndex);
            InvalidateHandles();
        }

        /// <summary>Removes every item and forgets the undo history.</summary>
        public void ClearAll()
        {
            Selection.Clear();
            ActiveItem = null;
            foreach (DiagramItem item in Items.ToList()) RemoveItem(item, false);
            UndoManager.History.Clear();
        }

        internal void SetSelected(DiagramNode node, bool selected)
        {
            bool isSelected = Selection.Nodes.Contains(node);
            if (selected && !isSelected && node.Parent == this)
            {
                Selection.Nodes.Add(node);
                NodeSelected?.Invoke(this, new NodeEventArgs(node, Mouse.GetPosition(this)));
                if (ActiveItem == null) ActiveItem = node;
            }
            else if (!selected && isSelected)
            {
                Selection.Nodes.Remove(node);
                NodeDeselected?.Invoke(this, new NodeEventArgs(node, Mouse.GetPosition(this)));
                if (ActiveItem == node) ActiveItem = Selection.Nodes.LastOrDefault();
            }
            InvalidateHandles();
        }

        /// <summary>The topmost visible node under the point, or null.</summary>
        public DiagramNode GetNodeAt(Point point)
        {
            return GetNodesAt(point).FirstOrDefault();
        }

        /// <summary>The visible nodes under the point, topmost first.</summary>
        public DiagramNodeCollection GetNodesAt(Point point)
        {
            DiagramNodeCollection nodes = new DiagramNodeCollection();
            for (int i = Nodes.Count - 1; i >= 0; i--)
            {
                if (Nodes[i].Visible && Nodes[i].ContainsPoint(point)) nodes.Add(Nodes[i]);
            }
            return nodes;
        }

        internal double Snap(double value) => Math.Round(value / GridSize) * GridSize;

        #endregion

        #region Handles

        internal void InvalidateHandles() => _handlesLayer?.InvalidateVisual();

        /// <summary>Finds the handle of the node under the point and lets HitTestAdjustmentHandles change it.</summary>
        internal int HitTestHandles(DiagramNode node, Point point)
        {
            HitTestEventArgs e = new HitTestEventArgs(node, point, DefaultHitTest(node, point));
            HitTestAdjustmentHandles?.Invoke(this, e);
            return e.HitResult;
        }

        private static int DefaultHitTest(DiagramNode node, Point point)
        {
            if (node.Locked) return -1;
            Point p = node.ToLocal(point);
            HandlesStyle style = node.HandlesStyle;
            if (style != HandlesStyle.None && node.EnabledHandles != AdjustmentHandles.None)
            {
                Point[] handles = HandlePoints(node);
                for (int i = handles.Length - 1; i >= 0; i--)
                {
                    if (IsHandleEnabled(style, i) && Math.Abs(handles[i].X - p.X) <= HandleSize && Math.Abs(handles[i].Y - p.Y) <= HandleSize)
                    {
                        return i;
                    }
                }
            }
            return new Rect(0, 0, node.GetWidth(), node.GetHeight()).Contains(p) ? 8 : -1;
        }

        /// <summary>Handle positions in node coordinates: 0-3 corners, 4-7 edge centres, 8 centre, 9 rotation.</summary>
        private static Point[] HandlePoints(DiagramNode node)
        {
            double w = node.GetWidth(), h = node.GetHeight();
            return new[]
            {
                new Point(0, 0), new Point(w, 0), new Point(w, h), new Point(0, h),
                new Point(w / 2, 0), new Point(w, h / 2), new Point(w / 2, h), new Point(0, h / 2),
                new Point(w / 2, h / 2), new Point(w / 2, -3 * HandleSize)
            };
        }

        /// <summary>The edge-centre styles enable only those handles; the others enable all.</summary>
        private static bool IsHandleEnabled(HandlesStyle style, int handle)
        {
            const HandlesStyle edges = HandlesStyle.LeftCenter | HandlesStyle.RightCenter | HandlesStyle.TopCenter | HandlesStyle.BottomCenter;
            if (handle == 8) return false;
            if ((style & ~edges) != 0) return true;
            return (handle == 4 && style.HasFlag(HandlesStyle.TopCenter)) || (handle == 5 && style.HasFlag(HandlesStyle.RightCenter))
                || (handle == 6 && style.HasFlag(HandlesStyle.BottomCenter)) || (handle == 7 && style.HasFlag(HandlesStyle.LeftCenter));
        }

        /// <summary>Draws the default handles of each selected node, then lets DrawAdjustmentHandles draw,
        /// in node coordinates. Nodes whose style is None or Invisible show no handles.</summary>
        private void DrawHandles(DrawingContext dc)
        {
            foreach (DiagramNode node in Selection.Nodes)
            {
                HandlesStyle style = node.HandlesStyle;
                if (style == HandlesStyle.None || style == HandlesStyle.Invisible) continue;
                Rect b = node.Bounds;
                dc.PushTransform(new TranslateTransform(b.X, b.Y));
                dc.PushTransform(new RotateTransform(node.RotationAngle, b.Width / 2, b.Height / 2));
                dc.DrawRectangle(null, SelectedItemHandlesStyle.DashPen, new Rect(0, 0, b.Width, b.Height));
                Point[] handles = HandlePoints(node);
                Pen pen = new Pen(node.Locked ? Brushes.Gray : Brushes.Black, 1);
                for (int i = 0; i < handles.Length; i++)
                {
                    if (!IsHandleEnabled(style, i)) continue;
                    if (i == 9) dc.DrawEllipse(Brushes.White, pen, handles[i], HandleSize / 2, HandleSize / 2);
                    else dc.DrawRectangle(Brushes.White, pen, new Rect(handles[i].X - HandleSize / 2, handles[i].Y - HandleSize / 2, HandleSize, HandleSize));
                }
                DrawAdjustmentHandles?.Invoke(this, new DrawItemEventArgs(node, dc));
                dc.Pop();
                dc.Pop();
            }
        }

        /// <summary>Top layer that draws the handles of the selected nodes.</summary>
        private class HandlesLayer : FrameworkElement
        {
            private readonly Diagram _diagram;

            public HandlesLayer(Diagram diagram)
            {
                _diagram = diagram;
                IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext drawingContext) => _diagram.DrawHandles(drawingContext);
        }

        #endregion

        #region Layout and rendering

        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);
            return new Size(Math.Max(0, _bounds.Right), Math.Max(0, _bounds.Bottom));
        }

        protected override void OnRender(DrawingContext dc)
        {
            Rect area = Rect.Union(_bounds, new Rect(RenderSize));
            dc.DrawRectangle(BackBrush ?? Brushes.Transparent, null, area);
            ImageSource image = BackgroundImage;
            if (image != null)
            {
                switch (BackgroundImageAlign)
                {
                    case ImageAlign.Stretch:
                        dc.DrawImage(image, _bounds);
                        break;
                    case ImageAlign.Tile:
                        dc.DrawRectangle(new ImageBrush(image)
                        {
                            TileMode = TileMode.Tile,
                            ViewportUnits = BrushMappingMode.Absolute,
                            Viewport = new Rect(0, 0, image.Width, image.Height)
                        }, null, _bounds);
                        break;
                    default:
                        dc.DrawImage(image, new Rect(_bounds.X + (_bounds.Width - image.Width) / 2, _bounds.Y + (_bounds.Height - image.Height) / 2, image.Width, image.Height));
                        break;
                }
            }
            if (ShowGrid)
            {
                Pen pen = new Pen(Brushes.LightGray, 0.5);
                for (double x = _bounds.Left; x <= _bounds.Right; x += GridSize) dc.DrawLine(pen, new Point(x, _bounds.Top), new Point(x, _bounds.Bottom));
                for (double y = _bounds.Top; y <= _bounds.Bottom; y += GridSize) dc.DrawLine(pen, new Point(_bounds.Left, y), new Point(_bounds.Right, y));
            }
        }

        /// <summary>Renders Bounds (without selection handles) to a bitmap at scale percent.</summary>
        public BitmapSource CreateImage(double scale)
        {
            double k = scale / 100;
            int width = Math.Max(1, (int)Math.Ceiling(_bounds.Width * k));
            int height = Math.Max(1, (int)Math.Ceiling(_bounds.Height * k));
            Children.Remove(_handlesLayer);
            try
            {
                DrawingVisual visual = new DrawingVisual();
                using (DrawingContext dc = visual.RenderOpen())
                {
                    VisualBrush brush = new VisualBrush(this)
                    {
                        ViewboxUnits = BrushMappingMode.Absolute,
                        Viewbox = _bounds,
                        Stretch = Stretch.Fill
                    };
                    dc.DrawRectangle(brush, null, new Rect(0, 0, _bounds.Width, _bounds.Height));
                }
                RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96 * k, 96 * k, PixelFormats.Pbgra32);
                bitmap.Render(visual);
                bitmap.Freeze();
                return bitmap;
            }
            finally
            {
                Children.Add(_handlesLayer);
            }
        }

        #endregion

        #region Mouse input

        private BehaviorBase CurrentBehavior
        {
            get
            {
                switch (_behavior)
                {
                    case Behavior.Custom: return _customBehavior;
                    case Behavior.Pan: return _panBehavior;
                    default: return _modifyBehavior;
                }
            }
        }

        private static MouseButton ToButton(System.Windows.Input.MouseButton button)
        {
            return button == System.Windows.Input.MouseButton.Right ? MouseButton.Right
                : button == System.Windows.Input.MouseButton.Middle ? MouseButton.Middle : MouseButton.Left;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            Point p = e.GetPosition(this);
            Focus();
            _downPoint = p;
            _downNode = GetNodeAt(p);
            _moved = false;
            _dragging = true;
            _dragBehavior = CurrentBehavior;
            CaptureMouse();
            if (e.ClickCount == 2 && _downNode != null)
            {
                NodeDoubleClicked?.Invoke(this, new NodeEventArgs(_downNode, p));
            }
            _dragBehavior?.OnMouseDown(p, ToButton(e.ChangedButton));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point p = e.GetPosition(this);
            if (_dragging)
            {
                if ((p - _downPoint).Length > 2) _moved = true;
                _dragBehavior?.OnMouseMove(p);
            }
            else if (_behavior == Behavior.ModifyAll)
            {
                // Hovering asks the handle hit test, so that handlers can set the cursor.
                IEnumerable<DiagramNode> candidates = Selection.Nodes.Reverse().ToList();
                if (ModificationStart == ModificationStart.AutoHandles && GetNodeAt(p) is DiagramNode under)
                {
                    candidates = candidates.Concat(new[] { under });
                }
                foreach (DiagramNode node in candidates)
                {
                    if (HitTestHandles(node, p) >= 0) break;
                }
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (!_dragging) return;
            Point p = e.GetPosition(this);
            _dragging = false;
            ReleaseMouseCapture();
            BehaviorBase behavior = _dragBehavior;
            _dragBehavior = null;
            behavior?.OnMouseUp(p, ToButton(e.ChangedButton));
            if (!_moved && e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                if (_downNode != null) NodeClicked?.Invoke(this, new NodeEventArgs(_downNode, p));
                else Clicked?.Invoke(this, new DiagramEventArgs(p));
            }
        }

        internal bool PointerMoved => _moved;

        #endregion
    }
}
