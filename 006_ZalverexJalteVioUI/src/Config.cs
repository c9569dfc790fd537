/*
 * Holds shared static drawing values: an opaque border brush with a 2-unit thickness, and a partly
 * transparent (alpha 180) background brush.
 */
using System.Windows.Media;
using System.Windows;

namespace Zalverex.JalteVio.UI
{
    static class Config
    {
        public static Brush SelectionBorderBrush = new SolidColorBrush(Color.FromArgb(255, 82, 151, 182));
        public static Thickness SelectionBorderThickness = new Thickness(2);
        public static Brush MaskWindowBackground = new SolidColorBrush(Color.FromArgb(180, 220, 220, 220));
    }
}
