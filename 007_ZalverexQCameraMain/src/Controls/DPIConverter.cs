/*
 * Scales a size taken from the binding's ConverterParameter for a WPF binding, while the bound
 * value itself is not read. The scale comes from the main window's screen DPI and, for lengths,
 * from screen resolution. Horizontal DPI is read through a GDI+ Graphics for the main window's
 * handle and divided by 96, so 144 DPI gives a factor of 1.5. GridLength and double targets parse
 * the parameter from its text, while Thickness and Point targets unbox it directly. Any other
 * target type, and ConvertBack, return null.
 */
using static Zalverex.JalteVio.Controls.DeviceInfo;
using System;
using System.Drawing;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;

namespace Zalverex.QCamera.Main.Controls
{
    public class DPIConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            WindowInteropHelper interopHelper = new WindowInteropHelper((MainWindow)Application.Current.MainWindow);
            Graphics graphics = Graphics.FromHwnd(interopHelper.Handle);
            double dpiScale = graphics.DpiX / 96.0;
            if (targetType == typeof(GridLength))
            {
                double length = double.Parse(parameter.ToString());
                System.Drawing.Size size = System.Windows.Forms.Screen.FromHandle(interopHelper.Handle).Bounds.Size;
                // The tiers are tested from smallest screen up, and "or" means one small dimension
                // is enough. Example: 1366x768 fails the first test and matches the second, so 100
                // becomes 66, which at 120 DPI (scale 1.25) gives 52.8 pixels. Screens of at least
                // 1440x900 keep the full length.
                if (size.Width <= 800 || size.Height <= 600)
                {
                    length *= 0.55f;
                }
                else if (size.Width <= 1024 || size.Height <= 768)
                {
                    length *= 0.66f;
                }
                else if (size.Width < 1440 || size.Height < 900)
                {
                    length *= 0.66f;
                }

                return new GridLength(length / dpiScale, GridUnitType.Pixel);
            }

            if (targetType == typeof(Thickness))
            {
                // Thickness is a struct, so only the unboxed copy is divided and returned, and the
                // parameter object keeps its values.
                Thickness thickness = (Thickness)parameter;
                thickness.Top = thickness.Top / dpiScale;
                thickness.Left = thickness.Left / dpiScale;
                thickness.Right = thickness.Right / dpiScale;
                thickness.Bottom = thickness.Bottom / dpiScale;
                return thickness;
            }

            if (targetType == typeof(Double))
            {
                // Uses the same tiers as the GridLength branch but returns a plain double.
                System.Drawing.Size size = System.Windows.Forms.Screen.FromHandle(interopHelper.Handle).Bounds.Size;
                double length = double.Parse(parameter.ToString());
                if (size.Width <= 800 || size.Height <= 600)
                {
                    length *= 0.55f;
                }
                else if (size.Width <= 1024 || size.Height <= 768)
                {
                    length *= 0.66f;
                }
                else if (size.Width < 1440 || size.Height < 900)
                {
                    length *= 0.66f;
                }
                return (length / dpiScale);
            }


            if (targetType == typeof(System.Windows.Point))
            {
                // Point is a struct too, so the returned copy is scaled and the parameter object
                // is left as it was.
                System.Windows.Point p = (System.Windows.Point)parameter;
                p.X = p.X / dpiScale;
                p.Y = p.Y / dpiScale;

                return p;
            }

            return null;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter,
             System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
