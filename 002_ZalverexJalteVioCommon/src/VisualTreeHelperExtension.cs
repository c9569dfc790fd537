using System.Linq;
using System.Windows;
using Zalverex.JalteVio.Common.Utilities;

namespace Zalverex.JalteVio.Common
{
    public static class VisualTreeHelperExtension
    {
        /// <summary>
        /// Depth-first search of the visual tree below parent for the first T whose Name is name
        /// (template parts such as PART_Media); null when there is none.
        /// </summary>
        public static T FindFirstVisualChild<T>(this DependencyObject parent, string name) where T : DependencyObject
        {
            return parent.GetVisualDescendents<T>().FirstOrDefault(child => child is FrameworkElement element && element.Name == name);
        }
    }
}
