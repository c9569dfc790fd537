// Stand-in for the MindFusion diagramming library for WPF: the diagram items. Written from the
// calls that parts 005 and 007 make. Every item is a WPF Control placed on the Diagram canvas at its
// Bounds and turned by its RotationAngle; Draw is called from OnRender in the item's own
// coordinates, so that (0,0) is the top-left of Bounds.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;

namespace MindFusion.Diagramming.Wpf
{
    /// <summary>
    /// MindFusion's InplaceEditable declares the members that in-place text editing calls; this
    /// stub declares none, so implementing it has no effect here.
    /// </summary>
    public interface InplaceEditable
    {
    }

    /// <summary>Passed to Draw; the stand-in has no render settings.</summary>
    public class RenderOptions
    {
    }

    /// <summary>Undo snapshot of an item; subclasses add their own fields.</summary>
    public class DiagramItemState
    {
        internal Brush Stroke;
        internal double StrokeThickness;
        internal bool Locked;
        internal Rect Bounds;
        internal double RotationAngle;
    }

    /// <summary>State of one create or modify drag.</summary>
    public class InteractionState
    {
        internal InteractionState(DiagramItem item, int handle, Point start)
        {
            Item = item;
            AdjustmentHandle = handle;
            StartPoint = start;
            if (item is DiagramNode node)
            {
                StartBounds = node.Bounds;
            }
        }

        /// <summary>0-3 corners (TL, TR, BR, BL), 4-7 edge centres (T, R, B, L), 8 move, 9 rotate, -1 none.</summary>
        public int AdjustmentHandle { get; }

        internal DiagramItem Item { get; }
        internal Point StartPoint { get; }
        internal Rect StartBounds { get; }
    }

    public class NodeConstraints
    {
        public bool KeepRatio { get; set; }
    }

    public class Group
    {
        internal Group(DiagramNode master)
        {
            Master = master;
        }

        internal DiagramNode Master { get; }

        public DiagramNodeCollection AttachedNodes { get; } = new DiagramNodeCollection();

        /// <summary>
        /// This stub stores FollowMasterRotation but never reads it, so RotationAngle always turns
        /// attached nodes along with the master. In MindFusion, this setting decides whether they
        /// follow.
        /// </summary>
        public GroupRotation FollowMasterRotation { get; set; }

        /// <summary>When set, removing the master from the diagram removes the attached nodes.</summary>
        public bool AutoDeleteItems { get; set; }
    }

    public class DiagramItem : Control
    {
        private Brush _stroke = Brushes.Black;
        private double _strokeThickness = 1;
        private string _text;
        private HandlesStyle? _handlesStyle;
        internal int zIndex;
        internal bool zIndexSet;

        /// <summary>The diagram that holds the item, or null.</summary>
        public new Diagram Parent { get; internal set; }

        public UIElement UIElement => this;

        public Brush Stroke
        {
            get { return _stroke; }
            set { _stroke = value; InvalidateVisual(); }
        }

        public double StrokeThickness
        {
            get { return _strokeThickness; }
            set { _strokeThickness = value; InvalidateVisual(); }
        }

        public PenLineJoin StrokeLineJoin { get; set; }

        public string Text
        {
            get { return _text; }
            set { _text = value; InvalidateVisual(); }
        }

        public bool Locked { get; set; }

        public bool Visible => Visibility == Visibility.Visible;

        /// <summary>Handles style of the item; unset, it follows the diagram's ShapeHandlesStyle.</summary>
        public HandlesStyle HandlesStyle
        {
            get { return _handlesStyle ?? Parent?.ShapeHandlesStyle ?? HandlesStyle.Resize; }
            set { _handlesStyle = value; Parent?.InvalidateHandles(); }
        }

        public bool Selected
        {
            // Only nodes can be selected in this stub. For any other item, Selected reads false
            // and setting it does nothing, whereas MindFusion also lets links be selected.
            get { return Parent != null && this is DiagramNode node && Parent.Selection.Nodes.Contains(node); }
            set
            {
                if (Parent != null && this is DiagramNode node)
                {
                    Parent.SetSelected(node, value);
                }
            }
        }

        /// <summary>The group whose master this item is, or null.</summary>
        public Group SubordinateGroup { get; internal set; }

        /// <summary>Stacking order: items with higher values are drawn above; new items go on top.</summary>
        public int ZIndex
        {
            get { return zIndex; }
            set
            {
                zIndex = value;
                zIndexSet = true;
                Parent?.SetOrder(Parent.Items);
            }
        }

        /// <summary>
        /// This stub ignores preserveGroups, so only this item changes its place in the order. In
        /// MindFusion, passing true moves a group's attached items along with it.
        /// </summary>
        public void ZTop(bool preserveGroups) => Parent?.MoveZ(this, int.MaxValue);

        public void ZBottom(bool preserveGroups) => Parent?.MoveZ(this, 0);

        public void ZLevelUp(bool preserveGroups) => Parent?.MoveZ(this, Parent.Items.IndexOf(this) + 1);

        public void ZLevelDown(bool preserveGroups) => Parent?.MoveZ(this, Math.Max(0, Parent.Items.IndexOf(this) - 1));

        public virtual Rect GetBounds() => Rect.Empty;

        public virtual void Draw(DrawingContext graphics, RenderOptions options)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Draw(drawingContext, new RenderOptions());
        }

        protected internal virtual DiagramItemState CreateState() => new DiagramItemState();

        protected internal virtual void SaveState(DiagramItemState state)
        {
            state.Stroke = Stroke;
            state.StrokeThickness = StrokeThickness;
            state.Locked = Locked;
        }

        protected internal virtual void RestoreState(DiagramItemState state)
        {
            Stroke = state.Stroke;
            StrokeThickness = state.StrokeThickness;
            Locked = state.Locked;
        }

        internal DiagramItemState TakeState()
        {
            DiagramItemState state = CreateState();
            SaveState(state);
            return state;
        }

        protected internal virtual void SaveToXml(XmlElement xmlElement, XmlPersistContext context)
        {
            context.WriteString(Name, "Name", xmlElement);
            if (Stroke is SolidColorBrush stroke)
            {
                context.WriteColor(stroke.Color, "Stroke", xmlElement);
            }
            context.WriteDouble(StrokeThickness, "StrokeThickness", xmlElement);
            context.WriteString(Text, "Text", xmlElement);
            context.WriteBool(Locked, "Locked", xmlElement);
            context.WriteBool(Visible, "Visible", xmlElement);
        }

        protected internal virtual void LoadFromXml(XmlElement xmlElement, XmlPersistContext context)
        {
            Name = context.ReadString("Name", xmlElement);
            if (xmlElement["Stroke"] != null)
            {
                Stroke = new SolidColorBrush(context.ReadColor("Stroke", xmlElement));
            }
            if (xmlElement["StrokeThickness"] != null)
            {
                StrokeThickness = context.ReadDouble("StrokeThickness", xmlElement);
            }
            Text = context.ReadString("Text", xmlElement);
            Locked = context.ReadBool("Locked", xmlElement);
            if (xmlElement["Visible"] != null)
            {
                Visibility = context.ReadBool("Visible", xmlElement) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        internal virtual void UpdatePlacement()
        {
        }
    }

    public class DiagramNode : DiagramItem
    {
        private Rect _bounds = new Rect(0, 0, 100, 100);
        private double _rotationAngle;
        private Point _createStart;

        public DiagramNode()
        {
            RenderTransformOrigin = new Point(0.5, 0.5);
        }

        public NodeConstraints Constraints { get; } = new NodeConstraints();

        public AdjustmentHandles EnabledHandles { get; set; } = AdjustmentHandles.All;

        /// <summary>Kept for the callers; the stand-in draws no links.</summary>
        public bool AllowIncomingLinks { get; set; }

        public bool AllowOutgoingLinks { get; set; }

        /// <summary>The group this node is attached to, or null.</summary>
        internal Group MasterGroup { get; set; }

        public Rect Bounds
        {
            get { return _bounds; }
            set { SetBounds(value); }
        }

        public double RotationAngle
        {
            get { return _rotationAngle; }
            set
            {
                double delta = value - _rotationAngle;
                _rotationAngle = value;
                RenderTransform = value == 0 ? Transform.Identity : new RotateTransform(value);
                if (SubordinateGroup != null && delta != 0)
                {
                    Point center = GetCenter();
                    foreach (DiagramNode node in SubordinateGroup.AttachedNodes)
                    {
                        Matrix m = Matrix.Identity;
                        m.RotateAt(delta, center.X, center.Y);
                        Point c = m.Transform(node.GetCenter());
                        Rect b = node.Bounds;
                        node.SetBounds(new Rect(c.X - b.Width / 2, c.Y - b.Height / 2, b.Width, b.Height));
                        node.RotationAngle += delta;
                    }
                }
                Parent?.InvalidateHandles();
            }
        }

        public override Rect GetBounds() => _bounds;

        public double GetRotationAngle() => _rotationAngle;

        public double GetWidth() => _bounds.Width;

        public double GetHeight() => _bounds.Height;

        public Point GetCenter() => new Point(_bounds.X + _bounds.Width / 2, _bounds.Y + _bounds.Height / 2);

        public void SetBounds(Rect bounds) => SetBounds(bounds, false, false);

        /// <summary>Sets the bounds; attached nodes move along with the master.</summary>
        public void SetBounds(Rect bounds, bool snapToGrid, bool updateGroups)
        {
            // This stub ignores snapToGrid and updateGroups. It takes the bounds as given, and
            // attached nodes always move with the master. In MindFusion, true flags snap the
            // rectangle to the grid and move the group's attached nodes, and false flags do
            // neither.
            Rect old = _bounds;
            _bounds = bounds;
            UpdatePlacement();
            InvalidateVisual();
            if (SubordinateGroup != null && !old.IsEmpty && !bounds.IsEmpty)
            {
                Vector delta = bounds.TopLeft - old.TopLeft;
                if (delta.X != 0 || delta.Y != 0)
                {
                    foreach (DiagramNode node in SubordinateGroup.AttachedNodes)
                    {
                        node.SetBounds(Rect.Offset(node.Bounds, delta));
                    }
                }
            }
            Parent?.InvalidateHandles();
        }

        internal override void UpdatePlacement()
        {
            if (Parent == null || _bounds.IsEmpty)
            {
                return;
            }
            Canvas.SetLeft(this, _bounds.X);
            Canvas.SetTop(this, _bounds.Y);
            Width = Math.Max(0, _bounds.Width);
            Height = Math.Max(0, _bounds.Height);
        }

        /// <summary>Attaches this node to the group of master, making one when master has none.</summary>
        public bool AttachTo(DiagramNode master, AttachToNode attachTo)
        {
            // This stub ignores attachTo, so the node only follows the master's moves by the same
            // offset. In MindFusion, this argument chooses the part of the master the node is
            // attached to.
            if (master == null || master == this)
            {
                return false;
            }
            Detach();
            if (master.SubordinateGroup == null)
            {
                master.SubordinateGroup = new Group(master);
            }
            master.SubordinateGroup.AttachedNodes.Add(this);
            MasterGroup = master.SubordinateGroup;
            return true;
        }

        public void Detach()
        {
            if (MasterGroup != null)
            {
                MasterGroup.AttachedNodes.Remove(this);
                MasterGroup = null;
            }
        }

        #region Create and modify

        protected internal virtual bool AllowCreate(Point current, InteractionState ist) => true;

        protected internal virtual void StartCreate(Point org)
        {
            _createStart = org;
            SetBounds(new Rect(org, org), false, false);
        }

        protected internal virtual void UpdateCreate(Point current)
        {
            SetBounds(new Rect(_createStart, current), false, false);
        }

        protected internal virtual void CompleteCreate(Point end)
        {
            SetBounds(new Rect(_createStart, end), false, false);
        }

        protected internal virtual void StartModify(Point org, int handle, InteractionState ist)
        {
        }

        protected internal virtual void UpdateModify(Point current, InteractionState ist)
        {
            ApplyModify(current, ist);
        }

        protected internal virtual void CompleteModify(Point end, InteractionState ist)
        {
            ApplyModify(end, ist);
        }

        /// <summary>Moves (8), rotates (9) or resizes (0-7) the node from the drag start to current.</summary>
        private void ApplyModify(Point current, InteractionState ist)
        {
            Rect r0 = ist.StartBounds;
            Vector delta = current - ist.StartPoint;
            int h = ist.AdjustmentHandle;
            if (h == 8)
            {
                Rect moved = Rect.Offset(r0, delta);
                if (Parent != null && Parent.AlignToGrid)
                {
                    moved.Location = new Point(Parent.Snap(moved.X), Parent.Snap(moved.Y));
                }
                SetBounds(moved, false, false);
            }
            else if (h == 9)
            {
                Point c = GetCenter();
                RotationAngle = Math.Atan2(current.Y - c.Y, current.X - c.X) * 180 / Math.PI + 90;
            }
            else if (h >= 0 && h <= 7)
            {
                // The drag is turned into the node's unrotated frame before the edges move.
                Matrix m = Matrix.Identity;
                m.Rotate(-RotationAngle);
                Vector d = m.Transform(delta);
                double l = r0.Left, t = r0.Top, r = r0.Right, b = r0.Bottom;
                if (h == 0 || h == 3 || h == 7) l += d.X;
                if (h == 1 || h == 2 || h == 5) r += d.X;
                if (h == 0 || h == 1 || h == 4) t += d.Y;
                if (h == 2 || h == 3 || h == 6) b += d.Y;
                Size min = Parent?.MinimumNodeSize ?? new Size(0, 0);
                double w = Math.Max(Math.Max(r - l, min.Width), 1);
                double ht = Math.Max(Math.Max(b - t, min.Height), 1);
                if (Constraints.KeepRatio && h <= 3 && r0.Width > 0 && r0.Height > 0)
                {
                    ht = w * r0.Height / r0.Width;
                }
                double x = (h == 0 || h == 3 || h == 7) ? r - w : l;
                double y = (h == 0 || h == 1 || h == 4) ? b - ht : t;
                SetBounds(new Rect(x, y, w, ht), false, false);
            }
        }

        #endregion

        /// <summary>True when the point lies inside the node's turned bounds.</summary>
        internal bool ContainsPoint(Point point)
        {
            return _bounds.Contains(ToLocal(point) + (Vector)_bounds.TopLeft);
        }

        /// <summary>Turns a diagram point back by the rotation and makes it relative to the top-left.</summary>
        internal Point ToLocal(Point point)
        {
            Matrix m = Matrix.Identity;
            Point c = GetCenter();
            m.RotateAt(-_rotationAngle, c.X, c.Y);
            return m.Transform(point) - (Vector)_bounds.TopLeft;
        }

        protected internal override void SaveState(DiagramItemState state)
        {
            base.SaveState(state);
            state.Bounds = Bounds;
            state.RotationAngle = RotationAngle;
        }

        protected internal override void RestoreState(DiagramItemState state)
        {
            base.RestoreState(state);
            SetBounds(state.Bounds, false, false);
            RotationAngle = state.RotationAngle;
        }

        protected internal override void SaveToXml(XmlElement xmlElement, XmlPersistContext context)
        {
            base.SaveToXml(xmlElement, context);
            context.WriteRect(Bounds, "Bounds", xmlElement);
            context.WriteDouble(RotationAngle, "RotationAngle", xmlElement);
        }

        protected internal override void LoadFromXml(XmlElement xmlElement, XmlPersistContext context)
        {
            base.LoadFromXml(xmlElement, context);
            SetBounds(context.ReadRect("Bounds", xmlElement), false, false);
            RotationAngle = context.ReadDouble("RotationAngle", xmlElement);
        }

        internal void CopyFrom(DiagramNode prototype)
        {
            Stroke = prototype.Stroke;
            StrokeThickness = prototype.StrokeThickness;
            Text = prototype.Text;
            Locked = prototype.Locked;
            SetBounds(prototype.Bounds, false, false);
            RotationAngle = prototype.RotationAngle;
        }
    }

    /// <summary>A node that shows its control template (from its default style).</summary>
    public class TemplatedNode : DiagramNode
    {
        public TemplatedNode()
        {
            LoadTemplate();
        }

        public TemplatedNode(TemplatedNode prototype)
        {
            LoadTemplate();
            CopyFrom(prototype);
        }

        /// <summary>Fetches the default style and builds the template now, so that subclass
        /// constructors can find their template parts.</summary>
        private void LoadTemplate()
        {
            if (!IsInitialized)
            {
                BeginInit();
                EndInit();
            }
            ApplyTemplate();
        }
    }
}
