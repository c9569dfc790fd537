/*
 * Four binding converters: two mirror-image classes convert between Color and SolidColorBrush, one
 * offsets a double by 3, and one maps a node collection to whether it holds any nodes.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using MindFusion.Diagramming.Wpf;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// 颜色到颜色画刷转换器
    /// </summary>
    [ValueConversion(typeof(Color), typeof(SolidColorBrush))]
    public class ColorToBrushConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed, so anything other than a Color throws.
            return new SolidColorBrush((Color)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a SolidColorBrush converts back; any other brush type throws
            // InvalidCastException.
            return ((SolidColorBrush)value).Color;
        }

        #endregion
    }

    [ValueConversion(typeof(SolidColorBrush), typeof(Color))]
    public class BrushToColorConverter : IValueConverter
    {
        #region IValueConverter Members

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new SolidColorBrush((Color)value);
        }

        /// <summary>
        /// This does the same conversions as ColorToBrushConverter with the directions swapped:
        /// brush to Color here, Color to brush on the way back.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((SolidColorBrush)value).Color;
        }

        #endregion
    }

    public class CanvasHeightConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Subtracts 3 on the way in, and ConvertBack adds it back, so 100 becomes 97 and
            // returns to 100.
            return (double)value - 3;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (double)value + 3;
        }
    }

    /// <summary>
    /// NodeCollection的Count属性转换器
    /// </summary>
    public class NodeCollectionToBoolean : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DiagramNodeCollection nodeCol = (DiagramNodeCollection)value;
            // An empty collection gives false, and any node at all gives true.
            if (nodeCol.Count == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns null, so no value flows back to the source.
            return null;
        }

        #endregion
    }
}
