/*
 * A ListBox that, on every scroll change, sets each item's IsVisible to whether its generated
 * container currently overlaps the ScrollViewer's viewport. Every item must implement IVisible:
 * the typed foreach casts each one and throws InvalidCastException otherwise.
 */
using Zalverex.JalteVio.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zalverex.QCamera.Main.Controls
{
    public class VirtualizedListBox : ListBox
    {
        private ScrollViewer scrollViewer;

        public override void OnApplyTemplate()
        {
            // Takes the first ScrollViewer found depth-first in the visual tree. Removing the
            // handler before adding it keeps one subscription when the template is applied again.
            scrollViewer = FindVisualChild<ScrollViewer>(this);
            if (scrollViewer != null)
            {
                scrollViewer.ScrollChanged -= OnScrollChanged;
                scrollViewer.ScrollChanged += OnScrollChanged;
            }
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Items without a generated container, such as ones virtualized away off-screen, are
            // marked not visible.
            foreach (IVisible item in Items)
            {
                FrameworkElement container = (FrameworkElement)this.ItemContainerGenerator.ContainerFromItem(item);
                // 判断可见性
                item.IsVisible = container != null && IsChildVisibleInParent(container, scrollViewer);
            }
        }

        /// <summary>
        /// Maps the child's bounds into the parent's coordinates and tests them against the
        /// parent's own rectangle. For example, with a parent 300 high, a child at y = 290 with
        /// height 40 overlaps, while one at y = 350 does not.
        /// </summary>
        private bool IsChildVisibleInParent(FrameworkElement child, FrameworkElement parent)
        {
            // 获取子控件的位置和大小
            Rect childRect = child.TransformToAncestor(parent).TransformBounds(new Rect(new Point(0, 0), child.RenderSize));
            Rect parentRect = new Rect(new Point(0, 0), parent.RenderSize);

            // 判断子控件是否与父控件的可视区域相交
            return parentRect.IntersectsWith(childRect);
        }

        /// <summary>
        /// Searches depth-first: each child is tested before its subtree is searched. Returns the
        /// first match, or null when obj is null or nothing matches.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            if (obj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }

                    else
                    {
                        T childItem = FindVisualChild<T>(child);
                        if (childItem != null) return childItem;
                    }
                }
            }

            return null;
        }
    }
}
