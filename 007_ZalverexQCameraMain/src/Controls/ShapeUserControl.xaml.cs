/*
 * Lets the user pick a drawing shape and a stroke color and width for the main window's drawing
 * canvas. On first Loaded it takes the canvas from the main window, builds a ShapeViewModel around
 * this control and that canvas, and makes it the DataContext. Color and width changes from the
 * ucShapeColor picker are passed on through the canvas's current PenType. They end up in per-shape
 * "Last..." values on SimpleGraphBehavior, or in the line values on PenBehavior. GetDiagramType,
 * GetWidth and GetColor read the current choice back from the radio buttons and the picker.
 */
using Zalverex.JalteVio.Controls;
using Zalverex.JalteVio.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// ShapeUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class ShapeUserControl
    {
        /// <summary>
        /// Drawing canvas of the main window, fetched on first Loaded; the picker handlers and the
        /// line branch of both ChangeNodeBehavior methods read its PenType.
        /// </summary>
        private QCanvas qCanvas;
        private ShapeViewModel _shapeViewModel;
        public double DefaultPenWidth = 5;
        public ShapeUserControl()
        {
            InitializeComponent();
            Loaded += ShapeUserControl_Loaded;
            // Subscribed in the constructor, before Loaded has set qCanvas; both handlers
            // dereference qCanvas, so the picker must not raise a change before the control is
            // loaded.
            this.ucShapeColor.SelectedColorChanged += new SelectedColorDelegate(ucShapeColor_SelectedColorChanged);
            this.ucShapeColor.SelectedWidthChanged += new SelectedWidthDelegate(ucShapeColor_SelectedWidthChanged);
        }

        void ucShapeColor_SelectedWidthChanged(object sender, SelectedWidthEventArgs e)
        {
            // The new width goes to the shape the canvas draws now, e.g. with PenType.Circle it
            // lands in SimpleGraphBehavior.LastCircleWidth.
            ChangeNodeBehaviorWidth(qCanvas.PenType, e.CurrentWidth);
        }

        void ucShapeColor_SelectedColorChanged(object sender, SelectedColorEventArgs e)
        {
            ChangeNodeBehaviorColor(qCanvas.PenType, e.CurrentBrush.Color);
        }
     
        void ShapeUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF can raise Loaded again when the control is re-attached; this check makes the
            // view model, DataContext and default button selection happen only once.
            if (_shapeViewModel == null)
            {
                if (qCanvas == null)
                {
                    // Assumes the application's main window is a MainWindow; its diagram is the
                    // canvas shared with the view model.
                    qCanvas = (Application.Current.MainWindow as MainWindow).diagram;
                }
                _shapeViewModel = new ShapeViewModel(this, qCanvas);
                this.DataContext = _shapeViewModel;
                btnLine.IsChecked = true;   //默认选中画线
                if (qCanvas == null)
                {
                    qCanvas = (Application.Current.MainWindow as MainWindow).diagram;
                }
            }
        }


        /// <summary>
        /// 获取模式
        /// </summary>
        /// <returns></returns>
        public PenType GetDiagramType()
        {
            // Line is returned both when no radio button is checked and when the checked button's
            // name matches no case.
            PenType result = PenType.Line;
            // Children are scanned in order and the first checked button decides, so if several
            // were checked the earliest wins; every child is expected to be a RadioButton.
            foreach (var t in this.shapeUGrid.Children)
            {
                var radioButton = t as RadioButton;
                if (radioButton.IsChecked == true)
                {
                    switch (radioButton.Name)
                    {
                        case "btnLine":
                            result = PenType.Line;
                            break;
                        case "btnSquare":
                            result = PenType.Square;
                            break;
                        case "btnCircle":
                            result = PenType.Circle;
                            break;
                        case "btnTriangle":
                            result = PenType.Triangle;
                            break;
                        case "btnPentagon":
                            result = PenType.Pentagon;
                            break;
                        case "btnHexagon":
                            result = PenType.Hexagon;
                            break;
                        case "btnFivePointedStar":
                            result = PenType.FivePointedStar;
                            break;
                        default:
                            break;
                    }
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// 获取当前宽度
        /// </summary>
        /// <returns></returns>
        public double GetWidth()
        {
            return this.ucShapeColor.SelectWidth;
        }


        /// <summary>
        /// 获取当前颜色
        /// </summary>
        /// <returns></returns>
        public Color GetColor()
        {
            return this.ucShapeColor.SelectBrush.Color;
        }

        /// <summary>
        /// 修改当前宽度
        /// </summary>
        /// <param name="width"></param>
        public void ChangeNodeBehaviorWidth(PenType curPenType, double width)
        {
            // Each shape keeps its own last width, so changing the width while drawing circles
            // leaves the square's width as it was; any other pen type falls to the else branch.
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
            else
            {
                // In the else branch the line width changes only when the canvas's own PenType is
                // Line, whatever curPenType was passed.
                if (qCanvas.PenType == PenType.Line)
                {
                    PenBehavior.LastLineWidth = width;
                }
            }
        }

        /// <summary>
        /// 修改当前颜色
        /// </summary>
        /// <param name="color"></param>
        public void ChangeNodeBehaviorColor(PenType curPenType, Color color)
        {
            // Same per-shape dispatch as ChangeNodeBehaviorWidth, storing a Color instead of a
            // width.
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
            else
            {
                if (qCanvas.PenType == PenType.Line)
                {
                    PenBehavior.LastLineColor = color;
                }
            }

        }
    }
}
