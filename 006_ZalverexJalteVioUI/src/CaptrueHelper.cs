/*
 * Converts a System.Drawing rectangle into a WPF Rect with the same position and size, and finds
 * an element's nearest visual ancestor of type T.
 */
using System.Windows;
using Zalverex.JalteVio.Common.Utilities;

namespace Zalverex.JalteVio.UI
{
    /// <summary>
    /// Helpers for the region capture.
    /// </summary>
    public static class CaptrueHelper
    {
        public static Rect ToRect(System.Drawing.Rectangle rectangle)
        {
            return new Rect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        public static T GetAncestor<T>(DependencyObject element) where T : class
        {
            return element.GetVisualAncestor<T>();
        }
    }
}
