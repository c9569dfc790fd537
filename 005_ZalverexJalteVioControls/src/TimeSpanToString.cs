/*
 * Turns a millisecond count into "hh:mm:ss" text for data binding; converting back always returns
 * null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// 时间转String
    /// </summary>
    public class TimeSpanToString : IValueConverter
    {  
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        { 
            // The value must be a boxed long; a boxed int throws InvalidCastException. Days are
            // dropped, so 90,061,000 ms (1 day, 1:01:01) gives "01:01:01".
            TimeSpan timespan = TimeSpan.FromMilliseconds((long)value);
            return SetTime(timespan.Hours) + ":" + SetTime(timespan.Minutes) + ":" + SetTime(timespan.Seconds);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// Pads to two digits, so 5 gives "05" and 12 stays "12".
        /// </summary>
        private string SetTime(int currentTime)
        {
            if (currentTime >= 10)
                return currentTime.ToString();
            else
                return "0" + currentTime.ToString();
        }  
    }
}
