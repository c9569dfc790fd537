/*
 * Wires the eraser panel's three commands to a shared canvas and the panel control. Clearing
 * gathers every node except those named "DocCamera" or "WifiQPC25Camera" and stops any camera node
 * among them before removing it. It then resets the panel's pixel slider and puts both the main
 * window and the canvas back into selection mode. Pixel erase enables the slider, while object
 * erase disables and empties it. None of the commands is ever disabled.
 */
using System;
using System.Collections.Generic;

using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.UI;
using Zalverex.JalteVio.BLL;
using System.Windows.Input;
using System.Windows.Controls;
using Zalverex.JalteVio.Controls;
using System.Windows;
using Zalverex.QCamera.Main.Controls;
using Zalverex.QCamera.Main.ViewModels;
using QRelayCommand = CommunityToolkit.Mvvm.Input.RelayCommand;
using MindFusion.Diagramming.Wpf;

namespace Zalverex.QCamera.Main
{
    public class EarseViewModel:ViewModelBase
    {
        /// <summary>
        /// Panel whose pixel slider and button state the commands update.
        /// </summary>
        private UCEarse _earseUserControl = null;
        private QCanvas qCanvas;

        //PenType
        public ICommand ClearCommand { get; private set; }
        public ICommand EarseCommand { get; private set; }
        public ICommand ObjEarseCommand { get; private set; }
        public EarseViewModel(UCEarse uc,QCanvas diagram)
        {
            this._earseUserControl = uc;
            this.qCanvas = diagram;

            
            this.ClearCommand = new QRelayCommand(new Action(() =>
            {
                
                // Nodes are gathered first and removed in a second pass, so the index loop over
                // qCanvas.Nodes never runs while items are being removed.
                DiagramNodeCollection nodes = new DiagramNodeCollection();
                int count = qCanvas.Nodes.Count;
                for (int i = 0; i < count; i++)
                {
                    // Example: a canvas holding a "DocCamera" node and two drawn shapes collects
                    // only the two shapes, so the camera node survives the clear.
                    if (qCanvas.Nodes[i].Name != "DocCamera" && qCanvas.Nodes[i].Name != "WifiQPC25Camera")
                    {
                        nodes.Add(qCanvas.Nodes[i]);
                    }
                }
                foreach (DiagramNode dn in nodes)
                {
                    // Each of the three camera node types is stopped before removal; any other
                    // node is removed without a stop call.
                    if (dn is QDoWebCameraNode)
                    {
                        (dn as QDoWebCameraNode).Stop();
                    }
                    else if (dn is QDoWebCameraNodeEx)
                    {
                        (dn as QDoWebCameraNodeEx).Stop();
                    }
                    else if (dn is WebCamNode)
                    {
                        (dn as WebCamNode).Stop();
                    }
                    this.qCanvas.Items.Remove(dn);
                }
                // After a clear the slider is disabled and emptied, the same state object erase
                // leaves it in.
                _earseUserControl.UpdatePixelSilderEnabled(false);
                _earseUserControl.ClearPixelSilerValue();
                _earseUserControl.ChangeButtonState();
                (Application.Current.MainWindow as MainWindow).sendMessageToCanvasButton(null);
                (Application.Current.MainWindow as MainWindow).SetSelectorChecked();
                // The pen goes back to Selector only after the main window's buttons have been
                // updated.
                this.qCanvas.PenType = PenType.Selector;
                

            }), () =>
            {
                // Always executable, so a bound button is never greyed out.
                return true;
            });

            this.EarseCommand = new QRelayCommand(new Action(() =>
            {
                qCanvas.PenType = PenType.Eraser;
                // Pixel erase is the only mode that enables the slider, and its value is reset
                // each time it is chosen.
                _earseUserControl.UpdatePixelSilderEnabled(true);
                _earseUserControl.ResetPixelSilderValue();
            }), () =>
            {
                return true;
            });

            this.ObjEarseCommand = new QRelayCommand(new Action(() =>
            {
                qCanvas.PenType = PenType.ObjectEraser;
                // Object erase removes whole objects, so the slider is switched off and cleared.
                _earseUserControl.UpdatePixelSilderEnabled(false);
                _earseUserControl.ClearPixelSilerValue();
            }), () =>
            {
                return true;
            });
        }
    }
}
