/*
 * Hosts a diagram canvas with a status label and a drag handle, and accepts web camera, media and
 * document controls dropped onto it. The constructor wires the drop, size and load handlers and
 * hooks the canvas's Delete command. On load the canvas switches to the selector pen and the main
 * window's selector is checked. A drop hands the dropped control and this panel to
 * MulWindowHelper, and dragging the handle starts a drag that carries this panel itself.
 */
using MindFusion.Diagramming.Wpf;
using Zalverex.JalteVio.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zalverex.JalteVio.Controls;
using Color = System.Windows.Media.Color;

namespace Zalverex.QCamera.Main
{
    /// <summary>
    /// DiagramPanel.xaml 的交互逻辑
    /// </summary>
    public partial class DiagramPanel : UserControl
    { 
        public QCanvas Diagram;

        /// <summary>
        /// Width and height recorded on Loaded; both start at 1 until the panel is first laid out.
        /// </summary>
        private double _oWidth = 1;
        private double _oHeiht = 1;

        public DiagramPanel()
        {
            this.InitializeComponent();

            InitText();

            
            // Exposes the canvas named diagram in the XAML through a public field.
            Diagram = diagram;
            this.AllowDrop = true;
            this.Drop += new DragEventHandler(this.DiagramPanel_Drop);
            this.SizeChanged += DiagramPanel_SizeChanged;
            this.Loaded += (sender, e) => 
            {
                _oWidth = this.ActualWidth;
                _oHeiht = this.ActualHeight;
            };
            this.Loaded += DiagramPanel_Loaded;

            HookCommand();
        }

        private void InitText()
        {
            lbInfo.Content = ResService.GetString("CAMERA_IS_NOT_CONNECTED");
        }

        /// <summary>
        /// 语言包切换后
        /// </summary>
        public void ReLoadText()
        {
            InitText();
        }

        private void DiagramPanel_Loaded(object sender, RoutedEventArgs e)
        {
            diagram.PenType = PenType.Selector;
            (Application.Current.MainWindow as MainWindow).SetSelectorChecked();
            imgDrag.Visibility = Visibility.Collapsed;
            InitText();
        }

        private void DiagramPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void DiagramPanel_Drop(object sender, DragEventArgs e)
        {
            DataObject data = e.Data as DataObject;
            UserControl ctrl = null;

            // The types are tried in the order web camera, media, document, and the first one
            // present wins; any other payload leaves ctrl null and the drop is ignored.
            if (data.GetDataPresent(typeof(WebCamUserControl)))
            {
                ctrl = data.GetData(typeof(WebCamUserControl)) as WebCamUserControl;
            }
            else if (data.GetDataPresent(typeof(MediaUserControl)))
            {
                ctrl = data.GetData(typeof(MediaUserControl)) as MediaUserControl;
            }
            else if (data.GetDataPresent(typeof(DocumentUserControl)))
            {
                ctrl = data.GetData(typeof(DocumentUserControl)) as DocumentUserControl;
            }

            if (ctrl != null)
            {
                MulWindowHelper.DragDrop(this, ctrl);
            }
        }

        private void imgDrag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Passes the panel as both source and data; DoDragDrop does not return until the drag
            // ends.
            DragDrop.DoDragDrop(this, this, DragDropEffects.Move);
        }
        private void HookExecutedRoutedEventHandler(object sender, ExecutedRoutedEventArgs e)
        {
            QCanvas diagram = sender as QCanvas;
            if (e.Command == ApplicationCommands.Delete)
            {
                //执行被删除消息
                var nodes = ((Diagram)this.diagram).Selection.Nodes.Clone();
                // Iterates the copy taken above because removing nodes changes the live selection.
                // Nodes are read from this panel's canvas and removed from the canvas that raised
                // the command.
                for (var i = 0; i < nodes.Count; i++)
                {
                    ((Diagram)diagram).Nodes.Remove(nodes[i]);
                }
            }
        }

        private void HookCommand()
        {
            if (this.diagram == null)
            {
                return;
            }
            // A preview handler sees Delete before the canvas's own command bindings do, so the
            // selected nodes are removed here first.
            CommandManager.AddPreviewExecutedHandler(diagram, HookExecutedRoutedEventHandler);
        }

        public bool _isLbVisibility = true;
        public bool LabelVisibility
        {
            get
            {
                // The getter reads the label's actual visibility, while the setter also records
                // the requested value in _isLbVisibility.
                return this.lbInfo.Visibility == Visibility.Visible;
            }
            set 
            {
                if (value)
                {
                    lbInfo.Visibility = Visibility.Visible;
                }
                else
                {
                    lbInfo.Visibility = Visibility.Collapsed;
                }
                this._isLbVisibility = value;
            }
        }

        public void SetDragDropVisibility(bool bvisibility)
        {
            if (bvisibility)
            {
                imgDrag.Visibility = Visibility.Visible;
            }
            else
            {
                imgDrag.Visibility = Visibility.Collapsed;
            }
        }

        public void SetDiagramPanelText(string text)
        {
            lbInfo.Content = text;
        }
    }
}
