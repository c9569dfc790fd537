/*
 * Shape toolbar that lets the user pick a shape and its stroke colour and width. It remembers a
 * separate colour and width for each shape in static fields of SimpleGraphBehavior and
 * PenBehavior. Colour and width changes from the picker are stored under the canvas's current
 * PenType. GetDiagramType finds the checked shape button, loads that shape's remembered colour and
 * width back into the picker, and returns the matching PenType. The canvas is taken from the main
 * window on first load, and the picker handlers read it, so they rely on that load having
 * happened.
 */
using Zalverex.JalteVio.Controls;
using Zalverex.JalteVio.UI;
using Zalverex.JalteVio.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// UCShape.xaml 的交互逻辑
    /// </summary>
    public partial class UCShape : UserControl
    {
        private QCanvas qCanvas;

        private ShapeViewModel _shapeViewModel;

        public double DefaultPenWidth = 5d;

        public UCShape()
        {
            InitializeComponent();
            InitText();
            Loaded += ShapeUserControl_Loaded;

            // These handlers are subscribed in the constructor, before Loaded assigns qCanvas, and
            // both of them read qCanvas.PenType.
            ucShapeColor.SelectedColorChanged += ucShapeColor_SelectedColorChanged;
            ucShapeColor.SelectedWidthChanged += ucShapeColor_SelectedWidthChanged;
        }

        private void InitText()
        {
            btnLine.ToolTip = ResService.GetString("LINE");
            btnSquare.ToolTip = ResService.GetString("SQUARE");
            btnCircle.ToolTip = ResService.GetString("CIRCLE");
            btnTriangle.ToolTip = ResService.GetString("TRIANGLE");
            btnPentagon.ToolTip = ResService.GetString("PENTAGON");
            btnHexagon.ToolTip = ResService.GetString("HEXAGON");
            btnFivePointedStar.ToolTip = ResService.GetString("FIVESTAR");
        }

        public void ReLoadText()
        {
            this.InitText();
        }

        /// <summary>
        /// The width is stored under the canvas's current PenType, not under whichever shape button
        /// is checked.
        /// </summary>
        void ucShapeColor_SelectedWidthChanged(object sender, SelectedWidthEventArgs e)
        {
            
            ChangeNodeBehaviorWidth(qCanvas.PenType, e.CurrentWidth);
        }

        void ucShapeColor_SelectedColorChanged(object sender, SelectedColorEventArgs e)
        {
            
            ChangeNodeBehaviorColor(qCanvas.PenType, e.CurrentBrush.Color);
        }

        private void ShapeUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_shapeViewModel == null)
            {
                if (qCanvas == null)
                {
                    qCanvas = (Application.Current.MainWindow as MainWindow).diagram;
                }
         

                // The setup runs only once; the second null check repeats the canvas lookup only
                // if the field is still unset.
                _shapeViewModel = new ShapeViewModel(this, qCanvas);
                this.DataContext = _shapeViewModel;
                //默认值
                btnLine.IsChecked = true;

                if (qCanvas == null)
                {
                    qCanvas = (Application.Current.MainWindow as MainWindow).diagram;
                }
            }
        }

        /// <summary>
        /// Returns the type of the first checked button. If no button is checked, it returns Line
        /// and leaves the picker unchanged.
        /// </summary>
        public PenType GetDiagramType()
        {
            PenType diagramType = PenType.Line;

            // Every child of shapeUGrid is treated as a RadioButton, and the case labels below
            // must match the button names used in the XAML.
            foreach (System.Windows.Controls.RadioButton radioButton in shapeUGrid.Children)
            {
                if (radioButton.IsChecked.GetValueOrDefault())
                {
                    // Besides choosing the type, each case loads that shape's remembered colour
                    // and width into the picker. For example, btnCircle gives Circle, with
                    // LastCircleColor and LastCircleWidth loaded.
                    switch (radioButton.Name)
                    {
                        case "btnLine":
                            diagramType = PenType.Line;
                            ucShapeColor.SetColorAndWidth(PenBehavior.LastLineColor, PenBehavior.LastLineWidth);
                            break;
                        case "btnSquare":
                            diagramType = PenType.Square;
                            ucShapeColor.SetColorAndWidth(SimpleGraphBehavior.LastSquareColor, SimpleGraphBehavior.LastSquareWidth);
                            break;
                        case "btnCircle":
                            diagramType = PenType.Circle;
                            ucShapeColor.SetColorAndWidth(SimpleGraphBehavior.LastCircleColor, SimpleGraphBehavior.LastCircleWidth);
                            break;
                        case "btnTriangle":
                            diagramType = PenType.Triangle;
                            ucShapeColor.SetColorAndWidth(SimpleGraphBehavior.LastTriangleColor, SimpleGraphBehavior.LastTriangleWidth);
                            break;
                        case "btnPentagon":
                            diagramType = PenType.Pentagon;
                            ucShapeColor.SetColorAndWidth(SimpleGraphBehavior.LastPentagonColor, SimpleGraphBehavior.LastPentagonWidth);
                            break;
                        case "btnHexagon":
                            diagramType = PenType.Hexagon;
                            ucShapeColor.SetColorAndWidth(SimpleGraphBehavior.LastHexagonColor, SimpleGraphBehavior.LastHexagonWidth);
                            break;
                        case "btnFivePointedStar":
                            diagramType = PenType.FivePointedStar;
                            ucShapeColor.SetColorAndWidth(SimpleGraphBehavior.LastStarColor, SimpleGraphBehavior.LastStarWidth);
                            break;
                        default:
                            break;
                    }
                    return diagramType;
                }
            }

            return
            diagramType;
        }

        /// <summary>
        /// 当前选中的宽度
        /// </summary>
        /// <returns></returns>
        public double GetWidth()
        {
            // Reads the current picker value, not the static per-shape values.
            return ucShapeColor.SelectWidth;
        }
        /// <summary>
        /// 当前选中的颜色
        /// </summary>
        /// <returns></returns>
        public System.Windows.Media.Color GetColor()
        {
            return ucShapeColor.SelectBrush.Color;
        }

        /// <summary>
        /// Stores the width for the given shape type; a type with no matching branch stores
        /// nothing.
        /// </summary>
        public void ChangeNodeBehaviorWidth(PenType curPenType, double width)
        {
            if (curPenType == PenType.Triangle)
            {
                SimpleGraphBehavior.LastTriangleWidth = width;
            }
            else if (curPenType == PenType.Square)
            {
                SimpleGraphBehavior.LastSquareWidth = width;
            }
            else if (curPenType == PenType.FivePointedStar)
            {
                SimpleGraphBehavior.LastStarWidth = width;
            }
            else if (curPenType == PenType.Hexagon)
            {
                SimpleGraphBehavior.LastHexagonWidth = width;
            }
            else if (curPenType == PenType.Pentagon)
            {
                SimpleGraphBehavior.LastPentagonWidth = width;
            }
            else if (curPenType == PenType.Circle)
            {
                SimpleGraphBehavior.LastCircleWidth = width;
            }
            else if (qCanvas.PenType == PenType.Line)
            {
                PenBehavior.LastLineWidth = width;
            }
        }

        /// <summary>
        /// Works like ChangeNodeBehaviorWidth but for colours, using the same per-type fields and
        /// the same canvas check for lines.
        /// </summary>
        public void ChangeNodeBehaviorColor(PenType curPenType, System.Windows.Media.Color color)
        {
            if (curPenType == PenType.Triangle)
            {
                SimpleGraphBehavior.LastTriangleColor = color;
            }
            else if (curPenType == PenType.Square)
            {
                SimpleGraphBehavior.LastSquareColor = color;
            }
            else if (curPenType == PenType.FivePointedStar)
            {
                SimpleGraphBehavior.LastStarColor = color;
            }
            else if (curPenType == PenType.Hexagon)
            {
                SimpleGraphBehavior.LastHexagonColor = color;
            }
            else if (curPenType == PenType.Pentagon)
            {
                SimpleGraphBehavior.LastPentagonColor = color;
            }
            else if (curPenType == PenType.Circle)
            {
                SimpleGraphBehavior.LastCircleColor = color;
            }
            else if (qCanvas.PenType == PenType.Line)
            {
                PenBehavior.LastLineColor = color;
            }

        }
    }
}
