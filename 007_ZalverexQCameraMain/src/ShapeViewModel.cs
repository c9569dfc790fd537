/*
 * Maps seven shape buttons to canvas pen types. Two constructors store either a ShapeUserControl
 * or a UCShape, and only the field matching the argument is set. Both then share one initialiser.
 * Each command switches the canvas pen. When a UCShape is present, it also loads that shape's last
 * saved colour and width into the panel's colour control. If the canvas is null, no command is
 * created and every command property stays null.
 */
using System;


using Zalverex.JalteVio.UI;
using Zalverex.JalteVio.BLL;
using System.Windows.Input;
using System.Windows.Controls;
using Zalverex.JalteVio.Controls;
using System.Windows;
using Zalverex.QCamera.Main.Controls;
using Zalverex.QCamera.Main.ViewModels;
using QRelayCommand = CommunityToolkit.Mvvm.Input.RelayCommand;

namespace Zalverex.QCamera.Main
{
    public class ShapeViewModel : ViewModelBase
    {
        private ShapeUserControl _shapeUsercontrol_default;
        /// <summary>
        /// Set only by the UCShape constructor, and used only through null-conditional calls.
        /// </summary>
        private UCShape _shapeUsercontrol;
        private QCanvas qCanvas;

        //PenType
        public ICommand LineCommand { get; private set; }
        public ICommand TriangleCommand { get; private set; }
        public ICommand SquareCommand { get; private set; }
        public ICommand CircleCommand { get; private set; }
        public ICommand Polygon5Command { get; private set; }
        public ICommand Polygon6Command { get; private set; }
        public ICommand FiveStarCommand { get; private set; }

        /// <summary>
        /// This constructor stores the control in _shapeUsercontrol_default, so the commands only
        /// set the pen type and leave the colour panel as it is.
        /// </summary>
        public ShapeViewModel(ShapeUserControl uc, QCanvas diagram)
        {
            this.qCanvas = diagram;
            this._shapeUsercontrol_default = uc;
            InitSHapeViewMOdel();
        }

        /// <summary>
        /// Builds commands that also keep the colour panel in step with the chosen shape.
        /// </summary>
        public ShapeViewModel(UCShape uc, QCanvas diagram)
        {
            this.qCanvas = diagram;
            this._shapeUsercontrol = uc;
            InitSHapeViewMOdel();
        }

        private void InitSHapeViewMOdel()
        {
            // With a null canvas the command properties stay null, so bindings to them have
            // nothing to run.
            if (this.qCanvas != null)
            {
                this.LineCommand = new QRelayCommand(new Action(() =>
                {
                    qCanvas.PenType = PenType.Line;
                    // The ?. skips the colour update when the ShapeUserControl constructor was
                    // used. The line tool reads its saved values from PenBehavior, while every
                    // other shape here reads from SimpleGraphBehavior.
                    _shapeUsercontrol?.ucShapeColor.SetColorAndWidth(PenBehavior.LastLineColor, PenBehavior.LastLineWidth);
                    
                }), () =>
                {
                    // Every shape command is always executable.
                    return true;
                });

                this.TriangleCommand = new QRelayCommand(new Action(() =>
                {
                    qCanvas.PenType = PenType.Triangle;
                    // Each shape restores its own last colour and width. Choosing the triangle
                    // after the circle, for example, shows the triangle's saved values, not the
                    // circle's.
                    _shapeUsercontrol?.ucShapeColor.SetColorAndWidth(SimpleGraphBehavior.LastTriangleColor, SimpleGraphBehavior.LastTriangleWidth);
                }), () =>
                {
                    return true;
                });

                this.SquareCommand = new QRelayCommand(new Action(() =>
                {
                    // The square button maps to PenType.Square and keeps its own saved color
                    // and width, separate from the other shapes.
                    qCanvas.PenType = PenType.Square;
                    _shapeUsercontrol?.ucShapeColor.SetColorAndWidth(SimpleGraphBehavior.LastSquareColor, SimpleGraphBehavior.LastSquareWidth);
                }), () =>
                {
                    return true;
                });

                this.CircleCommand = new QRelayCommand(new Action(() =>
                {
                    // The circle button maps to PenType.Circle.
                    qCanvas.PenType = PenType.Circle;
                    _shapeUsercontrol?.ucShapeColor.SetColorAndWidth(SimpleGraphBehavior.LastCircleColor, SimpleGraphBehavior.LastCircleWidth);
                }), () =>
                {
                    return true;
                });

                this.Polygon5Command = new QRelayCommand(new Action(() =>
                {
                    // Polygon5Command selects the pentagon pen.
                    qCanvas.PenType = PenType.Pentagon;
                    _shapeUsercontrol?.ucShapeColor.SetColorAndWidth(SimpleGraphBehavior.LastPentagonColor, SimpleGraphBehavior.LastPentagonWidth);
                }), () =>
                {
                    return true;
                });

                this.Polygon6Command = new QRelayCommand(new Action(() =>
                {
                    // Polygon6Command selects the hexagon pen.
                    qCanvas.PenType = PenType.Hexagon;
                    _shapeUsercontrol?.ucShapeColor.SetColorAndWidth(SimpleGraphBehavior.LastHexagonColor, SimpleGraphBehavior.LastHexagonWidth);
                }), () =>
                {
                    return true;
                });

                this.FiveStarCommand = new QRelayCommand(new Action(() =>
                {
                    // FiveStarCommand selects the five-pointed star pen, with the star's own saved
                    // colour and width.
                    qCanvas.PenType = PenType.FivePointedStar;
                    _shapeUsercontrol?.ucShapeColor.SetColorAndWidth(SimpleGraphBehavior.LastStarColor, SimpleGraphBehavior.LastStarWidth);
                }), () =>
                {
                    return true;
                });
            }
            
        }
    }
}
