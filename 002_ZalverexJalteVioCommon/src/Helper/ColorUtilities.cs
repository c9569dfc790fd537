using System.Drawing;

namespace Zalverex.JalteVio.Common.Helper
{
    public static class ColorUtilities
    {
        /// <summary>
        /// Colour of the screen pixel at the given point (screen coordinates, fractions cut off).
        /// </summary>
        public static Color GetColorFromPoint(System.Windows.Point point)
        {
            using (Bitmap pixel = new Bitmap(1, 1))
            {
                using (Graphics g = Graphics.FromImage(pixel))
                {
                    g.CopyFromScreen((int)point.X, (int)point.Y, 0, 0, new Size(1, 1));
                }
                return pixel.GetPixel(0, 0);
            }
        }

        /// <summary>
        /// True when both colours have the same ARGB value.
        /// </summary>
        public static bool CompareColors(Color a, Color b)
        {
            return a.ToArgb() == b.ToArgb();
        }
    }
}
