using System;
using System.Windows.Input;
using Zalverex.JalteVio.Controls;
using Zalverex.QCamera.Main.ViewModels;
using QRelayCommand = CommunityToolkit.Mvvm.Input.RelayCommand;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// Data context of the pen panel: its pen and highlighter buttons set the canvas tool, with
    /// the colour and width the panel keeps for that tool.
    /// </summary>
    public class PenViewModel : ViewModelBase
    {
        private readonly UCPen ucPen;
        private readonly QCanvas qCanvas;

        public ICommand PenCommand { get; private set; }

        public PenViewModel(UCPen owner, QCanvas diagram)
        {
            ucPen = owner;
            qCanvas = diagram;
            PenCommand = new QRelayCommand(new Action(() =>
            {
                // The tool is set first: GetDiagramType pushes the tool's colour and width into
                // the panel, which stores them under the canvas tool.
                qCanvas.PenType = ucPen.btnHLPen.IsChecked == true ? PenType.Highlighter : PenType.Pen;
                ucPen.GetDiagramType();
                qCanvas.PenColor = ucPen.GetColor();
                qCanvas.PenWidth = ucPen.GetWidth();
            }), () => true);
        }
    }
}
