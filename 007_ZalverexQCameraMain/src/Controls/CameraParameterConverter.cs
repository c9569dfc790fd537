/*
 * Scales a camera parameter in the range 0 to 2 or -1 to 1 onto 0 to 100 for a WPF binding, and
 * back again; the ConverterParameter string picks the range, and any other string gives 0.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Zalverex.QCamera.Main.Controls
{
    public class CameraParameterConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double v1 = 0;
            switch (parameter.ToString())
            {
                case "0-2":
                    // The value must be a boxed double or the unboxing cast throws; 1.5 becomes
                    // 75.
                    v1 = (double)value * 50;
                    break;
                case "-1-1":
                    // Shifts up by one first, so -1, 0 and 1 become 0, 50 and 100.
                    v1 = ((double)value + 1) * 50;
                    break;
            }
            return v1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double v1 = 0;
            switch (parameter.ToString())
            {
                case "0-2":
                    v1 = (double)value / 50;
                    break;
                case "-1-1":
                    // Undoes the shift: 40 becomes 0.8 - 1 = -0.2.
                    v1 = (double)value / 50 - 1;
                    break;
            }
            return v1;
        }

        #endregion
    }
}
