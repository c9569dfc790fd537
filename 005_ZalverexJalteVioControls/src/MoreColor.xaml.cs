/*
 * A modal HLS/RGB color chooser. The user can drag on a hue-saturation image, drag along a
 * luminance strip, or move the hue, luminance, saturation, red, green and blue sliders; each route
 * updates the private selectedColor and then brings the other controls into line with it. _hsValue
 * holds the color at the current hue and saturation with luminance 0.5, and _lValue holds the
 * luminance from 0 to 1; CalColor mixes the two into the final color. UpdatePreview paints the
 * preview and copies its brush into the public color field, which the caller reads after OK sets
 * DialogResult to true.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Zalverex.JalteVio.Controls
{
    public partial class MoreColor : Window
    {
        /// <summary>
        /// Brush last painted on the preview; the caller reads it once the dialog returns true.
        /// </summary>
        public Brush color;
        /// <summary>
        /// True from a mouse press on the hue-saturation image or the luminance strip until the
        /// next mouse up. While set, mouse moves drive that setter and the slider change handlers
        /// do nothing.
        /// </summary>
        private bool IsMouseDownHs;
        private bool IsMouseDownL;
        private Color _hsValue;
        public MoreColor()
        {
            InitializeComponent();
            // White differs from the field's default value, so the setter runs and positions the
            // pickers, sliders and preview on opening.
            this.SelectedColor = Colors.White;
        }
        #region Property
        private Color selectedColor;
        public Color SelectedColor
        {
            get { return selectedColor; }
            set
            {
                // Updates run only on a real change; code that must refresh without this check
                // writes selectedColor directly.
                if (this.selectedColor != value)
                {
                    this.selectedColor = value;
                    this.UpdateLocation();
                    this.UpdateSlider();
                    this.UpdatePreview();
                }
            }
        }
        #endregion
        #region Method
        private void Hs_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.IsMouseDownHs = true;
            this.HsSetter();
            this.UpdatePreview();
        }
        private void L_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.IsMouseDownL = true;
            this.LSetter();
        }
        private void Hls_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.IsMouseDownHs)
            {
                this.HsSetter();
            }
            else if (this.IsMouseDownL)
            {
                this.LSetter();
            }
        }
        private void Hls_MouseUp(object sender, MouseButtonEventArgs e)
        {
            IsMouseDownHs = false;
            IsMouseDownL = false;
        }
        private void HsSetter()
        {
            try
            {
                // Clamps the pointer to the 0..199 square of the image so the 1x1 crop stays in
                // bounds.
                double left = Math.Max(0, Math.Min(199, Mouse.GetPosition(this.HsCanvas).X));
                double top = Math.Max(0, Math.Min(199, Mouse.GetPosition(this.HsCanvas).Y));
                byte[] data = new byte[4];//获取相应位置的颜色值
                (new CroppedBitmap(this.HsImage.Source as BitmapSource, new Int32Rect((int)left, (int)top, 1, 1))).CopyPixels(data, 4, 0);
                // The copied pixel bytes are read in blue, green, red order, so data[2] is red and
                // data[0] is blue.
                this._hsValue = Color.FromRgb(data[2], data[1], data[0]);
                // Places the marker 3 units up and to the left of the sampled point.
                HsPicker.SetValue(Canvas.LeftProperty, left - 3);
                HsPicker.SetValue(Canvas.TopProperty, top - 3);
                // X maps to hue over 0..360, and Y maps to saturation from 100 at the top to 0 at
                // the bottom; left 99.5 gives hue 180 and top 0 gives saturation 100.
                HueSlider.Value = left * 360 / 199;
                SaturationSlider.Value = 100 - (top * 100 / 199);
                // Regenerates the luminance strip for the new hue-saturation color before mixing,
                // since CalColor reads _hsValue and _lValue.
                this.RefreshLSetter();
                this.CalColor();
            }
            catch (Exception e)
            {
            }
        }
        private void LSetter()
        {
            try
            {
                // The luminance strip spans 0..165; left 82.5 gives slider value 50 and _lValue
                // 0.5.
                double left = Math.Max(0, Math.Min(165, Mouse.GetPosition(this.LCanvas).X));
                LPicker.SetValue(Canvas.LeftProperty, left - 3);
                LuminanceSlider.Value = left * 100 / 165;
                //计算亮度系数
                this._lValue = Math.Min(1, Math.Max(0, left / 165));
                this.CalColor();
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Luminance from 0 to 1; at 0.5, CalColor leaves _hsValue unchanged.
        /// </summary>
        private double _lValue = 0.5;
        private void RefreshLSetter()
        {
            // With start (1,0) and end (0,0), offset 0 is at the right. White is on the right,
            // black on the left and the hue-saturation color in the middle, matching luminance
            // that rises from left to right.
            LinearGradientBrush brush = new LinearGradientBrush(Colors.White, Colors.Black, new Point(1, 0), new Point(0, 0));
            brush.GradientStops.Add(new GradientStop(_hsValue, 0.5));
            LImage.Background = brush;
        }
        private void CalColor()
        {
            //计算最终颜色
            if (this._lValue < 0.5)
            {
                // Below 0.5 each channel scales toward black by 2L. With _hsValue (255,0,0) and L
                // 0.25, red becomes 127 after the byte cast truncates 127.5.
                this.selectedColor = Color.FromRgb((byte)(this._hsValue.R * 2 * this._lValue), (byte)(this._hsValue.G * 2 * this._lValue), (byte)(this._hsValue.B * 2 * this._lValue));
            }
            else
            {
                // From 0.5 up each channel moves toward 255 by 2(L-0.5) of the gap. With (255,0,0)
                // and L 0.75, green and blue become 127.
                this.selectedColor = Color.FromRgb(
                (byte)(this._hsValue.R + 2 * (255 - this._hsValue.R) * (this._lValue - 0.5)),
                (byte)(this._hsValue.G + 2 * (255 - this._hsValue.G) * (this._lValue - 0.5)),
                (byte)(this._hsValue.B + 2 * (255 - this._hsValue.B) * (this._lValue - 0.5)));
            }
            // selectedColor is written directly and then the RGB sliders are set; their change
            // events are ignored while a mouse drag flag is set.
            RedSlider.Value = selectedColor.R;
            GreenSlider.Value = selectedColor.G;
            BlueSlider.Value = selectedColor.B;
            this.UpdatePreview();
        }
        private void UpdatePreview()
        {
            this.Preview.Background = new SolidColorBrush(this.selectedColor);
            color = Preview.Background;
        }
        private void UpdateLocation()
        {
            //根据最终颜色更新相应滑块等位置
            HlsColor hls = this.Rgb2Hls(selectedColor);
            // Inverse of the mouse mapping: hue 180 gives left 99.5, saturation 1 gives top 0, and
            // luminance 0.5 gives 82.5 on the strip.
            double hsLeft = 199 * hls.H / 360;
            double hsTop = 199 - 199 * hls.S;
            double l = 165 * hls.L;
            this.HsPicker.SetValue(Canvas.LeftProperty, hsLeft - 3);
            this.HsPicker.SetValue(Canvas.TopProperty, hsTop - 3);
            this.LPicker.SetValue(Canvas.LeftProperty, l - 3);
            // Rebuilds _hsValue at luminance 0.5, so the strip and CalColor start from the same
            // base a mouse pick would give.
            this._hsValue = this.Hls2Rgb(new HlsColor(hls.H, 0.5, hls.S));
            this._lValue = hls.L;
            this.RefreshLSetter();
        }
        private void UpdateSlider()
        {
            HlsColor hls = this.Rgb2Hls(selectedColor);
            HueSlider.Value = hls.H;
            LuminanceSlider.Value = hls.L * 100;
            SaturationSlider.Value = hls.S * 100;
            RedSlider.Value = selectedColor.R;
            GreenSlider.Value = selectedColor.G;
            BlueSlider.Value = selectedColor.B;
        }
        private bool IsSliderChange;
        private void Hls_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // IsSliderChange blocks re-entry. This handler sets the RGB sliders, whose handler
            // would otherwise rebuild HLS and move these sliders again. Slider events raised
            // during a mouse drag are skipped too.
            if (!IsMouseDownHs && !IsMouseDownL && !this.IsSliderChange)
            {
                this.IsSliderChange = true;
                HlsColor hls = new HlsColor(HueSlider.Value, LuminanceSlider.Value / 100, SaturationSlider.Value / 100);
                this.selectedColor = this.Hls2Rgb(hls);
                // Only the picker belonging to the moved slider is repositioned; the others keep
                // their place.
                switch (((Slider)sender).Name)
                {
                    case "HueSlider":
                        this.HsPicker.SetValue(Canvas.LeftProperty, HueSlider.Value * 199 / 360 - 3);
                        break;
                    case "LuminanceSlider":
                        this.LPicker.SetValue(Canvas.LeftProperty, LuminanceSlider.Value * 165 / 100 - 3);
                        break;
                    case "SaturationSlider":
                        // Saturation 100 gives top -3, the same spot HsSetter uses for the top
                        // edge.
                        this.HsPicker.SetValue(Canvas.TopProperty, 199 - (SaturationSlider.Value * 199 / 100 + 3));
                        break;
                }
                RedSlider.Value = selectedColor.R;
                GreenSlider.Value = selectedColor.G;
                BlueSlider.Value = selectedColor.B;
                this._hsValue = this.Hls2Rgb(new HlsColor(hls.H, 0.5, hls.S));
                this._lValue = hls.L;
                this.RefreshLSetter();
                this.UpdatePreview();
                this.IsSliderChange = false;
            }
        }
        private void Rgb_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!IsMouseDownHs && !IsMouseDownL && !this.IsSliderChange)
            {
                this.IsSliderChange = true;
                // Slider values are truncated to bytes.
                this.selectedColor = Color.FromRgb((byte)RedSlider.Value, (byte)GreenSlider.Value, (byte)BlueSlider.Value);
                HlsColor hls = this.Rgb2Hls(this.selectedColor);
                HueSlider.Value = hls.H;
                LuminanceSlider.Value = hls.L * 100;
                SaturationSlider.Value = hls.S * 100;
                // UpdateLocation recomputes _hsValue and _lValue as well as the marker positions.
                this.UpdateLocation();
                this.UpdatePreview();
                this.IsSliderChange = false;
            }
        }
        /// <summary>
        /// Converts RGB to HLS with hue in degrees 0..360 and luminance and saturation in 0..1.
        /// Pure red (255,0,0) gives L 0.5, S 1/(2-1)=1 and H 0.
        /// </summary>
        private HlsColor Rgb2Hls(Color rgbColor)
        {
            HlsColor hlsColor = new HlsColor();
            double r, g, b, a;
            double max, min, dif;
            r = (double)rgbColor.R / 255;
            g = (double)rgbColor.G / 255;
            b = (double)rgbColor.B / 255;
            a = (double)rgbColor.A / 255;
            min = Math.Min(r, Math.Min(g, b));
            max = Math.Max(r, Math.Max(g, b));
            dif = max - min;
            // Greys have no hue, so hue and saturation are 0 and luminance is the shared channel
            // value.
            if (max == min)
            {
                hlsColor.H = 0;
                hlsColor.S = 0;
                hlsColor.L = max;
            }
            else
            {
                hlsColor.L = (min + max) / 2;
                if (hlsColor.L < 0.5)//亮度值小于0.5
                {
                    hlsColor.S = dif / (max + min);
                }
                else
                {
                    hlsColor.S = dif / (2 - max - min);
                }
                // When two channels tie for the maximum, the later test wins; a negative hue is
                // wrapped by adding 360.
                if (r == max)
                {
                    hlsColor.H = (g - b) / dif;
                }
                if (g == max)
                {
                    hlsColor.H = 2 + (b - r) / dif;
                }
                if (b == max)
                {
                    hlsColor.H = 4 + (r - g) / dif;
                }
                hlsColor.H *= 60;
                if (hlsColor.H < 0)
                {
                    hlsColor.H += 360;
                }
            }
            return hlsColor;
        }
        /// <summary>
        /// Converts HLS back to RGB. H 0, L 0.5, S 1 gives temp_2 1 and temp_1 0, then SetColor
        /// yields 1, 0, 0, i.e. (255,0,0); the byte cast truncates each channel times 255.
        /// </summary>
        private Color Hls2Rgb(HlsColor hlsColor)
        {
            double r = 0.0;
            double g = 0.0;
            double b = 0.0;
            if (hlsColor.S == 0)
            {
                r = hlsColor.L;
                g = hlsColor.L;
                b = hlsColor.L;
            }
            else
            {
                double temp_2;
                if (hlsColor.L < 0.5)
                {
                    temp_2 = hlsColor.L * (1 + hlsColor.S);
                }
                else
                {
                    temp_2 = hlsColor.L + hlsColor.S - hlsColor.L * hlsColor.S;
                }
                double temp_1 = 2 * hlsColor.L - temp_2;
                double h = hlsColor.H / 360;
                double temp_r = h + 1.0 / 3.0;
                r = SetColor(temp_2, temp_1, temp_r);
                double temp_g = h;
                g = SetColor(temp_2, temp_1, temp_g);
                double temp_b = h - 1.0 / 3.0;
                b = SetColor(temp_2, temp_1, temp_b);
            }
            return Color.FromRgb((byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
        }
        /// <summary>
        /// t3 is a hue position brought into 0..1 by one wrap, t1 is the upper bound and t2 the
        /// lower. The result rises from t2 to t1 over the first sixth, stays at t1 until one half,
        /// falls back until two thirds, then stays at t2; t3 = 1/3 gives t1.
        /// </summary>
        private static double SetColor(double t1, double t2, double t3)
        {
            if (t3 < 0.0)
            {
                t3++;
            }
            if (t3 > 1.0)
            {
                t3--;
            }
            double tempValue;
            if (6 * t3 < 1)
            {
                tempValue = t2 + (t1 - t2) * 6 * t3;
            }
            else if (2 * t3 < 1)
            {
                tempValue = t1;
            }
            else if (3 * t3 < 2)
            {
                tempValue = t2 + (t1 - t2) * ((2.0 / 3.0) - t3) * 6;
            }
            else
            {
                tempValue = t2;
            }
            return tempValue;
        }
        /// <summary>
        /// Hue in degrees, luminance and saturation in 0..1; the constructor takes them in H, L, S
        /// order.
        /// </summary>
        private struct HlsColor
        {
            public double H;
            public double L;
            public double S;
            public HlsColor(double h, double l, double s)
            {
                H = h;
                L = l;
                S = s;
            }
        }

        #endregion
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        private void Notify(string propName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        /// <summary>
        /// 确认鼠标左键点击确定按钮
        /// </summary>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog and makes ShowDialog return this value; the
            // caller reads color only on true.
            this.DialogResult = true;  
        }
        /// <summary>
        /// 确认鼠标左键点击取消按钮
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes with false, so the caller keeps its current colors and recent list.
            this.DialogResult = false;
        }
    }
}
