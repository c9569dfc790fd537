/*
 * Eraser-settings panel that links its pixel slider to the main window's drawing canvas. On the
 * first load it gets the canvas, checks the pixel eraser button and sets the slider to 30. A
 * slider change sets the canvas pen width only while the canvas is in Eraser mode, and remembers
 * that width unless the slider has been disabled for a clear operation. ResetPixelSilderValue and
 * ResetEraserButtonState put the remembered width back.
 */
using Microsoft.Win32;
using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// EarseUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class EarseUserControl : UserControl
    {
        EarseViewModel _earseViewModel;//20161117修改
        double _PreviewPenWidth = 30;//记录上一次画笔宽度  20161117修改 改为每次启动画笔宽度为30
        private QCanvas qCanvas;
        /// <summary>
        /// True while the slider is disabled. Width changes made then are not saved, so
        /// _PreviewPenWidth keeps the last width chosen in pixel mode.
        /// </summary>
        private bool _isClearOperator = false;
        public EarseUserControl()
        {
            InitializeComponent();
            this.Loaded += EarseUserControl_Loaded;
        }

        void EarseUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_earseViewModel == null)
            {
                // The main window must be a MainWindow; otherwise the `as` cast gives null and
                // reading diagram throws.
                qCanvas = (Application.Current.MainWindow as MainWindow).diagram;
                this.DataContext = _earseViewModel;
                this.btnPixel.IsChecked = true;
                this.qPixelslide.SliderValue = 30;
            }
        }
        public void UpdatePixelSilderEnabled(bool bEnabled)
        {
            qPixelslide.IsEnabled = bEnabled;
            _isClearOperator = !bEnabled;
        }
        /// <summary>
        /// Both slider handlers share the same logic. Example: the user picks 50, then
        /// UpdatePixelSilderEnabled(false) and ClearPixelSilerValue set the width to 30 without
        /// saving it, and ResetEraserButtonState brings back 50.
        /// </summary>
        private void pixelSlider_SlideValueChanged(double value)
        {
            if (qCanvas != null && qCanvas.PenType == PenType.Eraser)
            {
                qCanvas.PenWidth = value;
                if (!_isClearOperator)
                {
                    SaveOrigPixelWidth();
                }
            }
        }
        public void SaveOrigPixelWidth()
        {
            if (qCanvas != null)
            {
                _PreviewPenWidth = qCanvas.PenWidth;
            }
        }
        public void ClearPixelSilerValue()
        {
            qPixelslide.SliderValue = 30;
        }
        public void ResetPixelSilderValue()
        {
            qPixelslide.SliderValue = _PreviewPenWidth;
        }
        private void qPixelslide_SliderValueChanged(double obj)
        {
            if (qCanvas != null && qCanvas.PenType == PenType.Eraser)
            {
                qCanvas.PenWidth = obj;
                if (!_isClearOperator)
                {
                    SaveOrigPixelWidth();
                }
            }
        }

        /// <summary>
        /// Uses qCanvas without a null check, so Loaded must have run first.
        /// </summary>
        public void ResetEraserButtonState()
        {
            btnPixel.IsChecked = true;
            qCanvas.PenType = PenType.Eraser;
            UpdatePixelSilderEnabled(true);
            qCanvas.PenWidth = _PreviewPenWidth;
        }
        public void ChangeButtonState()
        {
            btnObject.IsChecked = false;
            btnPixel.IsChecked = false;
        }
    }
}
