/*
 * Places a ruler on a MindFusion diagram as a templated node whose template supplies a QRuler part
 * and a menu button. The constructor wires the button's context menu: the first submenu picks the
 * unit, the second the zoom, the fourth toggles the rotation display and the last removes the node
 * from its QCanvas parent. The unit and zoom handlers keep one entry of each submenu checked and
 * push the choice to the ruler. RotateAngle and RotateVisible raise PropertyChanged through
 * UpdateProperty.
 */
using System;
using System.ComponentModel;
using System.Runtime.Remoting;
using System.Windows;
using System.Windows.Controls;
using MindFusion.Diagramming.Wpf;
using Zalverex.JalteVio.Common;

namespace Zalverex.JalteVio.Controls
{
    public class QRulerNode : TemplatedNode,InplaceEditable,INotifyPropertyChanged
    {
        private ContextMenu _mainMenuContext;
        private MenuItem _UnitMenu, _ZoomMenu;
        /// <summary>
        /// Makes WPF look up the default style keyed by QRulerNode rather than the base node's
        /// style.
        /// </summary>
        static QRulerNode()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(QRulerNode), new FrameworkPropertyMetadata(typeof(QRulerNode)));
        }
        public Rect GetEditRect(Point mousePosition)
        {
            return new Rect(mousePosition, new Size(0, 0));
        }

        const string PART_Ruler = "PART_Ruler";
       
        private QRuler _ruler;
        const string PART_MenuButton = "PART_MenuButton";
        private Button _MenuButton;    
        public QRulerNode()
        {
            _ruler = this.FindFirstVisualChild<QRuler>(PART_Ruler);

            _MenuButton = this.FindFirstVisualChild<Button>(PART_MenuButton);
            // Throws only when both lookups come back null.
            if (_ruler == null && _MenuButton == null)
            {
                throw new NullReferenceException("_ruler or _MenuButton");
            }           
            // Menu items are reached by position: index 0 is the unit submenu, 1 the zoom submenu,
            // 3 the rotation toggle and the last item the remove command, so reordering the
            // template's menu changes which handler each item gets.
            _mainMenuContext = _MenuButton.ContextMenu;
            _UnitMenu = _mainMenuContext.Items[0] as MenuItem;
            // Handlers are attached before item 1 is checked, so that checking runs
            // QRulerNode_Checked for that item and sets the ruler unit through the same path as a
            // click.
            foreach (var item in _UnitMenu.Items)
            {
                (item as MenuItem).Checked += QRulerNode_Checked;
            }
            (_UnitMenu.Items[1] as MenuItem).IsChecked = true;
            (_mainMenuContext.Items[_mainMenuContext.Items.Count - 1] as MenuItem).Click += QRulerNode_Click;
            _ZoomMenu = _mainMenuContext.Items[1] as MenuItem;


            foreach (var item in _ZoomMenu.Items)
            {
                (item as MenuItem).Checked += item_Checked;
            }
            (_mainMenuContext.Items[3] as MenuItem).Checked += delegate
            {
                RotateVisible = System.Windows.Visibility.Visible;
            };
            (_mainMenuContext.Items[3] as MenuItem).Unchecked += delegate
            {
                RotateVisible = System.Windows.Visibility.Hidden;
            };
            // Opens the context menu anchored to the button on a normal click, not only on
            // right-click.
            _MenuButton.Click += delegate
            {
                if (_mainMenuContext != null)
                {
                    _mainMenuContext.PlacementTarget = _MenuButton;
                    _mainMenuContext.IsOpen = true;
                }
            };
         }
        /// <summary>
        /// Removes this node from the diagram only when its parent is a QCanvas; otherwise the
        /// click does nothing.
        /// </summary>
        void QRulerNode_Click(object sender, RoutedEventArgs e)
        {
            if (this.Parent is QCanvas)
            {
                (this.Parent as QCanvas).Nodes.Remove(this);
            }
        }
        //执行菜单
        void QRulerNode_Checked(object sender, RoutedEventArgs e)
        {
             var item = sender as MenuItem;
            if (_UnitMenu == null)
            {
                return;
            }
            // Items are identified by Name, and the unchecking by index assumes mmMenu, cmMenu and
            // inchMenu sit at indices 0, 1 and 2. Setting IsChecked to false raises Unchecked
            // rather than Checked, so this handler is not re-entered; an unknown name changes
            // nothing.
            switch (item.Name)
            {
                case "mmMenu":
                    (_UnitMenu.Items[1] as MenuItem).IsChecked = false;
                    (_UnitMenu.Items[2] as MenuItem).IsChecked = false;
                    _ruler.Unit = Unit.Mm;
                    break;
                case "cmMenu":
                    (_UnitMenu.Items[0] as MenuItem).IsChecked = false;
                    (_UnitMenu.Items[2] as MenuItem).IsChecked = false;
                    _ruler.Unit = Unit.Cm;
                    break;
                case "inchMenu":
                    (_UnitMenu.Items[0] as MenuItem).IsChecked = false;
                    (_UnitMenu.Items[1] as MenuItem).IsChecked = false;
                    _ruler.Unit = Unit.Inch;
                    break;
                default: break;
            }

        }

        void item_Checked(object sender, RoutedEventArgs e)
        {
            if (_ZoomMenu == null)
            {
                return;
            }
            if (_ruler == null)
            {
                return;
            }
            var item = sender as MenuItem;
            // Same one-of-three scheme as the unit menu: zoom1, zoom2 and zoom3 set ruler zoom 1,
            // 2 and 3 and uncheck the other two entries.
            switch (item.Name)
            {
                case "zoom1":
                    (_ZoomMenu.Items[1] as MenuItem).IsChecked = false;
                    (_ZoomMenu.Items[2] as MenuItem).IsChecked = false;
                    _ruler.Zoom = 1;
                    break;
                case "zoom2":
                    (_ZoomMenu.Items[0] as MenuItem).IsChecked = false;
                    (_ZoomMenu.Items[2] as MenuItem).IsChecked = false;
                    _ruler.Zoom = 2;
                    break;
                case "zoom3":
                    (_ZoomMenu.Items[0] as MenuItem).IsChecked = false;
                    (_ZoomMenu.Items[1] as MenuItem).IsChecked = false;
                    _ruler.Zoom = 3;
                    break;
                default: break;
            }
        }

        private string _rotateabgle = "0°";

        public string RotateAngle
        {
            get { return _rotateabgle; }
            set
            {
                // Appends the degree sign on every set, so assigning "45" makes RotateAngle read
                // "45°".
                _rotateabgle = value + "°";
                UpdateProperty("RotateAngle");
            }
        }

        /// <summary>
        /// Starts at the enum default, Visible, until the rotation menu item is checked or
        /// unchecked.
        /// </summary>
        private Visibility _rotatevisible;

        public Visibility RotateVisible
        {
            get { return _rotatevisible; }
            set { _rotatevisible = value;
                UpdateProperty("RotateVisible");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name when any handler is subscribed; both property
        /// setters call it after storing the new value.
        /// </summary>
        protected void UpdateProperty(string propertyName)
        {
            if(PropertyChanged!=null)
            {
                PropertyChanged(this,new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
