using System.Windows;
using System.Windows.Media;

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
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                FrameworkElement element = child as FrameworkElement;
                if (child is T && element != null && element.Name == name)
                    return (T)child;
                T descendant = FindFirstVisualChild<T>(child, name);
                if (descendant != null)
                    return descendant;
            }
            return null;
        }
    }
}
