using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Zalverex.JalteVio.UI
{
    /// <summary>
    /// Toolbar that lays its buttons out in a row and can turn their order round.
    /// </summary>
    public class QItemsControls : ItemsControl
    {
        public QItemsControls()
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanel = new ItemsPanelTemplate(panel);
        }

        /// <summary>
        /// Puts the items in reverse order, e.g. when the toolbar moves to the other side.
        /// </summary>
        public void Reverse()
        {
            List<object> items = Items.Cast<object>().Reverse().ToList();
            Items.Clear();
            foreach (object item in items)
            {
                Items.Add(item);
            }
        }
    }
}
