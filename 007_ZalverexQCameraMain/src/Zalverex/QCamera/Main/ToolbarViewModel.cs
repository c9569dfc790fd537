using System;
using System.Windows.Input;
using Zalverex.JalteVio.Controls;
using Zalverex.QCamera.Main.Controls;
using Zalverex.QCamera.Main.ViewModels;
using QRelayCommand = CommunityToolkit.Mvvm.Input.RelayCommand;

namespace Zalverex.QCamera.Main
{
    /// <summary>
    /// Data context of the main toolbar: the pen and shape buttons hand the canvas the tool that
    /// is chosen in their panel, with that panel's colour and width; the text button sets the
    /// text-box tool; undo and redo act on the canvas.
    /// </summary>
    public class ToolbarViewModel : ViewModelBase
    {
        private readonly QCanvas qCanvas;
        private readonly UCShape ucShape;
        private readonly UCPen ucPen;

        public ICommand PenCommand { get; private set; }
        public ICommand ShapeCommand { get; private set; }
        public ICommand TextCommand { get; private set; }
        public ICommand UndoCommand { get; private set; }
        public ICommand RedoCommand { get; private set; }

        public ToolbarViewModel(QCanvas diagram, UCShape shape, UCPen pen)
        {
            qCanvas = diagram;
            ucShape = shape;
            ucPen = pen;
            PenCommand = new QRelayCommand(new Action(() =>
            {
                // The tool is set first: GetDiagramType pushes the tool's colour and width into
                // the panel, which stores them under the canvas tool.
                qCanvas.PenType = ucPen.btnHLPen.IsChecked == true ? PenType.Highlighter : PenType.Pen;
                ucPen.GetDiagramType();
                qCanvas.PenColor = ucPen.GetColor();
                qCanvas.PenWidth = ucPen.GetWidth();
            }), () => true);
            ShapeCommand = new QRelayCommand(new Action(() =>
            {
                qCanvas.PenType = ucShape.GetDiagramType();
                qCanvas.PenColor = ucShape.GetColor();
                qCanvas.PenWidth = ucShape.GetWidth();
            }), () => true);
            TextCommand = new QRelayCommand(new Action(() => qCanvas.PenType = PenType.InsertTextBox), () => true);
            UndoCommand = new QRelayCommand(new Action(() => qCanvas.UndoManager.Undo()), () => true);
            RedoCommand = new QRelayCommand(new Action(() => qCanvas.UndoManager.Redo()), () => true);
        }
    }
}
