using System;
using System.Windows.Input;
using Zalverex.JalteVio.Controls;
using Zalverex.QCamera.Main.ViewModels;
using QRelayCommand = CommunityToolkit.Mvvm.Input.RelayCommand;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// Data context of the mode panel: its selector button puts the canvas back into selection,
    /// the state DiagramPanel starts in; its play-mode button sets the touch mode (Operator).
    /// </summary>
    public class ModeViewModel : ViewModelBase
    {
        private readonly QCanvas qCanvas;

        public ICommand SelectorCommand { get; private set; }
        public ICommand PlayModeCommand { get; private set; }

        public ModeViewModel(UCMode owner, QCanvas diagram)
        {
            qCanvas = diagram;
            SelectorCommand = new QRelayCommand(new Action(() =>
            {
                qCanvas.PenType = PenType.Selector;
            }), () => true);
            PlayModeCommand = new QRelayCommand(new Action(() =>
            {
                qCanvas.PenType = PenType.Operator;
            }), () => true);
        }
    }
}
