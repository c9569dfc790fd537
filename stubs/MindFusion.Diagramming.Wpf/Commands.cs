// Stand-in for the MindFusion diagramming library for WPF: undo and redo. The Diagram records a
// command for each item added, removed or modified by the user; a composite groups commands into
// one undo step.
using System.Collections.Generic;
using MindFusion.Diagramming.Wpf.Commands;

namespace MindFusion.Diagramming.Wpf.Commands
{
    public abstract class Command
    {
        internal abstract void Undo(Diagram diagram);

        internal abstract void Redo(Diagram diagram);
    }

    public class AddItemCmd : Command
    {
        internal AddItemCmd(DiagramItem item)
        {
            Item = item;
        }

        public DiagramItem Item { get; }

        internal override void Undo(Diagram diagram) => diagram.RemoveItem(Item, false);

        internal override void Redo(Diagram diagram) => diagram.AddItem(Item, false);
    }

    internal class RemoveItemCmd : Command
    {
        private readonly DiagramItem _item;

        internal RemoveItemCmd(DiagramItem item)
        {
            _item = item;
        }

        internal override void Undo(Diagram diagram) => diagram.AddItem(_item, false);

        internal override void Redo(Diagram diagram) => diagram.RemoveItem(_item, false);
    }

    /// <summary>An item state change, kept as the states before and after (CreateState/SaveState).</summary>
    internal class ChangeItemCmd : Command
    {
        private readonly DiagramItem _item;
        private readonly DiagramItemState _before;
        private readonly DiagramItemState _after;

        internal ChangeItemCmd(DiagramItem item, DiagramItemState before, DiagramItemState after)
        {
            _item = item;
            _before = before;
            _after = after;
        }

        internal override void Undo(Diagram diagram) => _item.RestoreState(_before);

        internal override void Redo(Diagram diagram) => _item.RestoreState(_after);
    }

    public class CompositeCmd : Command
    {
        private readonly UndoManager _manager;
        internal readonly List<Command> Commands = new List<Command>();

        internal CompositeCmd(UndoManager manager)
        {
            _manager = manager;
        }

        /// <summary>Closes the composite and puts it in the history as one step.</summary>
        public void Execute() => _manager.EndComposite(this);

        internal override void Undo(Diagram diagram)
        {
            for (int i = Commands.Count - 1; i >= 0; i--) Commands[i].Undo(diagram);
        }

        internal override void Redo(Diagram diagram)
        {
            foreach (Command command in Commands) command.Redo(diagram);
        }
    }
}

namespace MindFusion.Diagramming.Wpf
{
    public class UndoHistory
    {
        private readonly List<Command> _commands = new List<Command>();
        private int _position;

        public int Capacity { get; set; } = 100;

        internal void Add(Command command)
        {
            _commands.RemoveRange(_position, _commands.Count - _position);
            _commands.Add(command);
            while (_commands.Count > Capacity && _commands.Count > 0) _commands.RemoveAt(0);
            _position = _commands.Count;
        }

        internal Command Back() => _position > 0 ? _commands[--_position] : null;

        internal Command Forward() => _position < _commands.Count ? _commands[_position++] : null;

        internal void Clear()
        {
            _commands.Clear();
            _position = 0;
        }
    }

    public class UndoManager
    {
        private readonly Diagram _diagram;
        private readonly Stack<CompositeCmd> _open = new Stack<CompositeCmd>();
        private bool _replaying;

        internal UndoManager(Diagram diagram)
        {
            _diagram = diagram;
        }

        public bool UndoEnabled { get; set; } = true;

        public UndoHistory History { get; } = new UndoHistory();

        /// <summary>
        /// The title is dropped here; MindFusion keeps it as the composite command's Title.
        /// </summary>
        public CompositeCmd StartComposite(string title)
        {
            CompositeCmd composite = new CompositeCmd(this);
            _open.Push(composite);
            return composite;
        }

        internal void EndComposite(CompositeCmd composite)
        {
            if (_open.Count == 0 || _open.Peek() != composite) return;
            _open.Pop();
            if (composite.Commands.Count > 0) Record(composite);
        }

        internal void Record(Command command)
        {
            if (!UndoEnabled || _replaying) return;
            if (_open.Count > 0) _open.Peek().Commands.Add(command);
            else History.Add(command);
        }

        public void Undo()
        {
            Command command = History.Back();
            if (command == null) return;
            Replay(() => command.Undo(_diagram));
            _diagram.RaiseUndone(command);
        }

        public void Redo()
        {
            Command command = History.Forward();
            if (command == null) return;
            Replay(() => command.Redo(_diagram));
            _diagram.RaiseRedone(command);
        }

        private void Replay(System.Action action)
        {
            _replaying = true;
            try { action(); }
            finally { _replaying = false; }
        }
    }
}
