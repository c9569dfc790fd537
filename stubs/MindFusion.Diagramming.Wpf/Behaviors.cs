// Stand-in for the MindFusion diagramming library for WPF: behaviors. The Diagram feeds them its
// mouse input (down, moves while a button is held, up) in diagram coordinates.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MindFusion.Diagramming.Wpf.Commands;

namespace MindFusion.Diagramming.Wpf.Behaviors
{
    public abstract class BehaviorBase
    {
        protected BehaviorBase(Diagram diagram)
        {
            Diagram = diagram;
        }

        public Diagram Diagram { get; }

        protected internal virtual void OnMouseDown(Point mousePosition, MouseButton mouseButton)
        {
        }

        protected internal virtual void OnMouseMove(Point mousePosition)
        {
        }

        protected internal virtual void OnMouseUp(Point mousePosition, MouseButton mouseButton)
        {
        }
    }

    /// <summary>Draws a new node with a left-button drag: CreateNode, then the node's StartCreate,
    /// UpdateCreate and CompleteCreate. A click without a drag creates nothing.</summary>
    public class DrawNodesBehavior : BehaviorBase
    {
        private DiagramNode _node;
        private InteractionState _state;

        public DrawNodesBehavior(Diagram diagram) : base(diagram)
        {
        }

        /// <summary>Makes the node to draw; by default an instance of Diagram.CustomNodeType.</summary>
        protected virtual DiagramNode CreateNode()
        {
            Type type = Diagram.CustomNodeType;
            return type == null ? null : (DiagramNode)Activator.CreateInstance(type);
        }

        /// <summary>Starts drawing a node at the point; null means nothing is drawn.</summary>
        public virtual InteractionState StartDraw(Point point)
        {
            DiagramNode node = CreateNode();
            if (node == null)
            {
                return null;
            }
            _node = node;
            _state = new InteractionState(node, -1, point);
            node.Parent = Diagram;
            Panel.SetZIndex(node, int.MaxValue - 1);
            Diagram.Children.Add(node);
            Diagram.RaiseInitializeNode(node, point);
            node.StartCreate(point);
            return _state;
        }

        protected internal override void OnMouseDown(Point mousePosition, MouseButton mouseButton)
        {
            if (mouseButton == MouseButton.Left && _state == null)
            {
                _state = StartDraw(mousePosition);
                if (_state == null)
                {
                    _node = null;
                }
            }
        }

        protected internal override void OnMouseMove(Point mousePosition)
        {
            if (_state != null)
            {
                _node.UpdateCreate(mousePosition);
            }
        }

        protected internal override void OnMouseUp(Point mousePosition, MouseButton mouseButton)
        {
            if (_state == null)
            {
                return;
            }
            DiagramNode node = _node;
            InteractionState state = _state;
            _node = null;
            _state = null;
            if (Diagram.PointerMoved && node.AllowCreate(mousePosition, state))
            {
                node.CompleteCreate(mousePosition);
                node.Parent = null;
                Diagram.Nodes.Add(node);
                if (Diagram.SelectAfterCreate)
                {
                    Diagram.Selection.Clear();
                    node.Selected = true;
                }
            }
            else
            {
                Diagram.Children.Remove(node);
                node.Parent = null;
            }
        }
    }

    /// <summary>ModifyAll: selects nodes and moves, resizes or rotates them through their handles.</summary>
    internal class ModifyBehavior : BehaviorBase
    {
        private DiagramNode _node;
        private InteractionState _state;
        private DiagramItemState _before;

        public ModifyBehavior(Diagram diagram) : base(diagram)
        {
        }

        protected internal override void OnMouseDown(Point p, MouseButton mouseButton)
        {
            if (mouseButton != MouseButton.Left)
            {
                return;
            }
            foreach (DiagramNode selected in Diagram.Selection.Nodes.Clone())
            {
                int handle = Diagram.HitTestHandles(selected, p);
                if (handle >= 0)
                {
                    Start(selected, handle, p);
                    return;
                }
            }
            DiagramNode node = Diagram.GetNodeAt(p);
            bool toggle = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            if (node == null)
            {
                if (!toggle) Diagram.Selection.Clear();
                return;
            }
            if (toggle)
            {
                node.Selected = !node.Selected;
                return;
            }
            Diagram.Selection.Clear();
            node.Selected = true;
            if (Diagram.ModificationStart == ModificationStart.AutoHandles)
            {
                int handle = Diagram.HitTestHandles(node, p);
                if (handle >= 0)
                {
                    Start(node, handle, p);
                }
            }
        }

        private void Start(DiagramNode node, int handle, Point p)
        {
            if (node.Locked)
            {
                return;
            }
            _node = node;
            _state = new InteractionState(node, handle, p);
            _before = node.TakeState();
            node.StartModify(p, handle, _state);
        }

        protected internal override void OnMouseMove(Point p)
        {
            if (_state != null)
            {
                _node.UpdateModify(p, _state);
            }
        }

        protected internal override void OnMouseUp(Point p, MouseButton mouseButton)
        {
            if (_state == null)
            {
                return;
            }
            DiagramNode node = _node;
            InteractionState state = _state;
            _node = null;
            _state = null;
            if (!Diagram.PointerMoved)
            {
                return;
            }
            node.CompleteModify(p, state);
            Diagram.UndoManager.Record(new ChangeItemCmd(node, _before, node.TakeState()));
            Diagram.RaiseNodeModified(node, p);
        }
    }

    /// <summary>Pan: a drag scrolls the ScrollViewer that holds the diagram.</summary>
    internal class PanBehavior : BehaviorBase
    {
        private Point _last;
        private bool _panning;

        public PanBehavior(Diagram diagram) : base(diagram)
        {
        }

        protected internal override void OnMouseDown(Point p, MouseButton mouseButton)
        {
            _last = Diagram.PointToScreen(p);
            _panning = true;
        }

        protected internal override void OnMouseMove(Point p)
        {
            ScrollViewer viewer = FindViewer();
            if (!_panning || viewer == null)
            {
                return;
            }
            Point screen = Diagram.PointToScreen(p);
            viewer.ScrollToHorizontalOffset(viewer.HorizontalOffset - (screen.X - _last.X));
            viewer.ScrollToVerticalOffset(viewer.VerticalOffset - (screen.Y - _last.Y));
            _last = screen;
        }

        protected internal override void OnMouseUp(Point p, MouseButton mouseButton)
        {
            _panning = false;
        }

        private ScrollViewer FindViewer()
        {
            DependencyObject d = Diagram;
            while (d != null && !(d is ScrollViewer))
            {
                d = VisualTreeHelper.GetParent(d);
            }
            return d as ScrollViewer;
        }
    }
}
