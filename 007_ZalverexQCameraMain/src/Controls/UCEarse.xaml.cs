/*
 * Drives the eraser toolbar against the main window's drawing canvas. On first load it creates the
 * view model over that canvas, checks the pixel-eraser button and sets the slider to 30. Slider
 * changes reach the canvas PenWidth only while the canvas PenType is Eraser. They are also
 * remembered in _PreviewPenWidth unless clear mode is on, which is set by disabling the slider.
 * ResetPixelSilderValue and ResetEraserButtonState bring back that remembered width.
 */
using Zalverex.JalteVio.Controls;
using Zalverex.JalteVio.Common;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// UCEarse.xaml 的交互逻辑
    /// </summary>
    public partial class UCEarse : UserControl
    {
        private EarseViewModel _earseViewModel;

        private QCanvas qCanvas = null;

        /// <summary>
        /// True while the slider is disabled. Slider changes then still reach the canvas, but they
        /// are not remembered as the width to restore.
        /// </summary>
        private bool _isClearOperator = false;

        /// <summary>
        /// Last pixel-eraser width to restore. For example, after a slider setting of 45, entering
        /// clear mode and calling ClearPixelSilerValue moves the slider to 30, but this field stays
        /// 45, so ResetPixelSilderValue returns the slider to 45.
        /// </summary>
        private double _PreviewPenWidth = 30;
        public UCEarse()
        {
            InitializeComponent();
            InitText();
            Loaded += UCEarse_Loaded;
            
        }

        private void InitText()
        {
            btnPixel.ToolTip = ResService.GetString("PIXEL_ERASE");
            btnObject.ToolTip= ResService.GetString("OBJECT_ERASE");
            btnClear.ToolTip= ResService.GetString("CLEAR");
        }

        public void ReLoadText()
        {
            this.InitText();
        }

        private void UCEarse_Loaded(object sender,RoutedEventArgs e)
        {
            // The null guard makes the setup run only once, even if the control is loaded again.
            if (_earseViewModel == null)
            {

                qCanvas = (Application.Current.MainWindow as MainWindow).diagram;
           
                _earseViewModel = new EarseViewModel(this, qCanvas);
                this.DataContext = _earseViewModel;

                //设置像素擦的宽度初始值
                btnPixel.IsChecked = true;
                // Setting the value raises ValueChanged, but the width reaches the canvas only if
                // its PenType is already Eraser at this point.
                qPixelslide.Value = 30;
                qPixelslide.ToolTip = qPixelslide.Value;
            }
        }

        /// <summary>
        /// 修改擦除时silder可用属性
        /// </summary>
        /// <param name="bEnabled"></param>
        public void UpdatePixelSilderEnabled(bool bEnabled)
        {
            qPixelslide.IsEnabled = bEnabled;
            _isClearOperator = !bEnabled;
        }

        private void pixelSlider_SlideValueChanged(double obj)
        {
            // Follows the same rule as qPixelslide_SliderValueChanged, but does not update the
            // tooltip.
            if (qCanvas != null && qCanvas.PenType == PenType.Eraser)
            {
                qCanvas.PenWidth = obj;

                if (!_isClearOperator)
                    SaveOrigPixelWidth();
            }
        }

        /// <summary>
        /// 保存的原始的像素擦的长度
        /// </summary>
        public void SaveOrigPixelWidth()
        {
            if (qCanvas != null)
            {
                _PreviewPenWidth = qCanvas.PenWidth;
            }
        }

        /// <summary>
        /// 清除silder的值
        /// </summary>
        public void ClearPixelSilerValue()
        {
            qPixelslide.Value = 30;
        }

        /// <summary>
        /// 重置像素擦的滑动条
        /// </summary>
        public void ResetPixelSilderValue()
        {
            qPixelslide.Value = _PreviewPenWidth;
        }

        private void qPixelslide_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (qCanvas != null && qCanvas.PenType == PenType.Eraser)
            {
                qCanvas.PenWidth = e.NewValue;

                if (!_isClearOperator)
                    SaveOrigPixelWidth();

                // Convert.ToInt32 rounds to the nearest integer with halves going to even, so 30.5
                // shows as 30.
                qPixelslide.ToolTip = Convert.ToInt32(qPixelslide.Value);
            }
        }

        /// <summary>
        /// Order matters: PenType is switched to Eraser before the width is set, so later
        /// slider events are accepted by the PenType check.
        /// </summary>
        public void ResetEraserButtonState()
        {
            btnPixel.IsChecked = true;
            qCanvas.PenType = PenType.Eraser;
            UpdatePixelSilderEnabled(true);

            qCanvas.PenWidth = _PreviewPenWidth;
        }

        /// <summary>
        /// 改变按钮状态
        /// </summary>
        public void ChangeButtonState()
        {
            btnObject.IsChecked = false;
            btnPixel.IsChecked = false;
        }

    }
}
