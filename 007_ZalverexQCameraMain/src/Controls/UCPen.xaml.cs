/*
 * Lets the user choose between a pen and a highlighter, and keeps a remembered color and width for
 * each in PenBehavior. The main window's diagram is looked up, and the PenViewModel created, on
 * the first Loaded rather than in the constructor. Picker changes are stored under whichever pen
 * type the diagram currently has. GetDiagramType pushes the stored pair for the checked button
 * back into the picker.
 */
using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.Controls;
using Zalverex.JalteVio.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// UCPen.xaml 的交互逻辑
    /// </summary>
    public partial class UCPen : UserControl
    {
        #region member variable

        private QCanvas qCanvas;
        private PenViewModel penViewModel;

        #endregion

        public UCPen()
        {
            InitializeComponent();

            InitText();

            // Both handlers read qCanvas, which is only set once Loaded has run.
            ucShapeColor.SelectedColorChanged += ucShapeColor_SelectedColorChanged;
            ucShapeColor.SelectedWidthChanged += ucShapeColor_SelectedWidthChanged;
            this.Loaded += UCPen_Loaded;
        }

        private void InitText()
        {
            btnPen.ToolTip = ResService.GetString("PEN");
            btnHLPen.ToolTip = ResService.GetString("HIGHLIGHTER_PEN");
        }

        public void ReLoadText()
        {
            InitText();
        }

        private void UCPen_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree. This check keeps a
            // single view model and leaves the pen button selection alone after the first time.
            if (penViewModel == null)
            {
                if (qCanvas == null)
                {
                    qCanvas = ((MainWindow)Application.Current.MainWindow).diagram;
                }

                penViewModel = new PenViewModel(this, qCanvas);
                this.DataContext = penViewModel;
                btnPen.IsChecked = true;
            }
        }

        private void ucShapeColor_SelectedWidthChanged(object sender, SelectedWidthEventArgs e)
        {
            ChangeNodeBehaviorWidth(qCanvas.PenType, e.CurrentWidth);
        }

        private void ucShapeColor_SelectedColorChanged(object sender, SelectedColorEventArgs e)
        {
            ChangeNodeBehaviorColor(qCanvas.PenType, e.CurrentBrush.Color);
        }

        public PenType GetDiagramType()
        {
            PenType curType = PenType.Pen;
            // If neither button is checked, the result stays Pen and the picker is not updated.
            if (btnPen.IsChecked == true)
            {
                curType = PenType.Pen;
                ucShapeColor.SetColorAndWidth(PenBehavior.LastPenColor, PenBehavior.LastPenWidth);
            }
            else if (btnHLPen.IsChecked == true)
            {
                curType = PenType.Highlighter;
                ucShapeColor.SetColorAndWidth(PenBehavior.LastHighLightColor, PenBehavior.LastHighLightWidth);
            }
            return curType;
        }

        public double GetWidth()
        {
            return ucShapeColor.SelectWidth;
        }

        public Color GetColor()
        {
            return ucShapeColor.SelectBrush.Color;
        }
        public void ChangeNodeBehaviorWidth(PenType curPenType, double width)
        {
            // Only Pen and Highlighter have stored slots; any other pen type leaves PenBehavior
            // unchanged, here and in ChangeNodeBehaviorColor.
            if (curPenType == PenType.Pen)
            {
                PenBehavior.LastPenWidth = width;
            }
            else if (curPenType == PenType.Highlighter)
            {
                PenBehavior.LastHighLightWidth = width;
            }
        }

        public void ChangeNodeBehaviorColor(PenType curPenType, Color color)
        {
            if (curPenType == PenType.Pen)
            {
                PenBehavior.LastPenColor = color;
            }
            else if (curPenType == PenType.Highlighter)
            {
                PenBehavior.LastHighLightColor = color;
            }
        }
    }
}
