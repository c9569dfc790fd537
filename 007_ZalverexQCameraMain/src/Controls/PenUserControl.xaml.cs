/*
 * Pen and highlighter settings panel that forwards the color and width picker's choices to the
 * main window's drawing canvas. It records each choice in PenBehavior's static last-used values,
 * kept separately for Pen and Highlighter. SetPenUserControl reads those values back to fill the
 * picker when the pen type changes. qCanvas is set in Loaded, and the width handler ignores
 * changes until then.
 */
using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.Controls;
using Zalverex.JalteVio.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// PenUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class PenUserControl : UserControl
    {
        private QCanvas qCanvas;
        public PenUserControl()
        {
            InitializeComponent();

            this.ucShapeColor.SelectedColorChanged += ucShapeColor_SelectedColorChanged;
            this.ucShapeColor.SelectedWidthChanged += ucShapeColor_SelectedWidthChanged;
            this.Loaded += PenUserControl_Loaded;
        }

        void PenUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            qCanvas = (Application.Current.MainWindow as MainWindow).diagram;
            PenType penType = qCanvas.PenType;
        }

        /// <summary>
        /// The width is applied to the canvas for any pen type, but it is remembered only for Pen
        /// or Highlighter; it is also written back to the picker's SelectWidth.
        /// </summary>
        private void ucShapeColor_SelectedWidthChanged(object sender, SelectedWidthEventArgs e)
        {
            if (qCanvas == null)
            {
                return;
            }
            if (qCanvas.PenType == PenType.Pen)
            {
                PenBehavior.LastPenWidth = e.CurrentWidth;
            }
            else if (qCanvas.PenType == PenType.Highlighter)
            {
                PenBehavior.LastHighLightWidth = e.CurrentWidth;
            }
            qCanvas.PenWidth = e.CurrentWidth;
            ucShapeColor.SelectWidth = e.CurrentWidth;
        }

        /// <summary>
        /// Has no null guard, so it depends on Loaded having set qCanvas before the picker raises a
        /// color change.
        /// </summary>
        private void ucShapeColor_SelectedColorChanged(object sender, SelectedColorEventArgs e)
        {
            if (qCanvas.PenType == PenType.Pen)
            {
                PenBehavior.LastPenColor = e.CurrentBrush.Color;
            }
            else if (qCanvas.PenType == PenType.Highlighter)
            {
                PenBehavior.LastHighLightColor = e.CurrentBrush.Color;
            }
            qCanvas.PenColor = e.CurrentBrush.Color;
        }

        /// <summary>
        /// Expects six hex digits, optionally prefixed with "0x", and always adds full alpha. For
        /// example, "0x336699" becomes "FF336699", giving A 255, R 51, G 102 and B 153.
        /// </summary>
        private Color HexStringToColor(string hexColorString)
        {
            var returnValue = hexColorString.Replace("0x", string.Empty);
            // Eight hex digits fill all 32 bits, and HexNumber parsing reads a set top bit as a
            // negative int; the shifts and masks below still extract each byte correctly. Input
            // longer than six digits does not fit in an int and throws.
            var base10Value = int.Parse("FF" + returnValue, System.Globalization.NumberStyles.HexNumber);

            return new Color
            {
                A = Convert.ToByte((base10Value >> 24) & 0xFF),
                R = Convert.ToByte((base10Value >> 16) & 0xFF),
                G = Convert.ToByte((base10Value >> 8) & 0xFF),
                B = Convert.ToByte((base10Value >> 0) & 0xFF)
            };
        }

        /// <summary>
        /// Black and width 5 are used for any type other than Pen and Highlighter, and the panel's
        /// PenType is then left as it was.
        /// </summary>
        public void SetPenUserControl(PenType type)
        {
            Color color = Colors.Black;
            double width = 5;
            if (type == PenType.Pen)
            {
                color = PenBehavior.LastPenColor;
                width = PenBehavior.LastPenWidth;
                ucShapeColor.PenType = BrushPenType.Normal;
            }
            else if (type == PenType.Highlighter)
            {
                color = PenBehavior.LastHighLightColor;
                width = PenBehavior.LastHighLightWidth;
                ucShapeColor.PenType = BrushPenType.Hightlight;
            }
            // Sets the picker's color and width together, so the picker shows the last values used
            // for the chosen pen type.
            ucShapeColor.SetColorAndWidth(color, width);
        }
    }
}
