/*
 * Lists media files and subfolders of a configured root directory and inserts a chosen file into a
 * canvas as an image, audio or video node. The constructor fills _itemsource once from the static
 * InitResourceDirectory, so that path must be set before the panel is created. Double-click or
 * touch on a folder swaps the listing for that folder's children. Double-click on a file, the
 * Insert menu item or the browse dialog adds a node to Diagram. The up-one-level button and Back
 * restore the root list. ResourceCurrentDirectory records which folder is shown and decides
 * whether the back button and menu item appear.
 */
using Microsoft.Win32;
using Zalverex.JalteVio.Common;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zalverex.JalteVio.Controls;

namespace Zalverex.QCamera.Main.Controls
{
    public partial class SystemResourcePanel : System.Windows.Controls.UserControl
    {
        public SystemResourcePanel()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(SystemResourcePanel_Loaded);
            this.resListBox.MouseDoubleClick += new MouseButtonEventHandler(this.resListBox_MouseDoubleClick);
            this.resListBox.TouchDown += new EventHandler<TouchEventArgs>(this.resListBox_TouchDown);
            // Must run before InitText, which renames the entries already placed in _itemsource.
            this.InitResourceListBoxDataSource();
            
            // The up-one-level button starts hidden because the listing begins at the root.
            this.btnCurrentFolder.IsEnabled = false;
            this.btnCurrentFolder.Visibility = Visibility.Collapsed;
            this.InitText();
        }

        private void InitText()
        {
            this.btnCurrentFolder.Content = ResService.GetString("UP_ONE_LEVEL");
            this.btnBrowseFolder.Content = ResService.GetString("BROWSE");
            menuInsert.Header = ResService.GetString("INSERT_INTO_PAGE");
            menuBack.Header = ResService.GetString("BACK");
            // Only a Russian or English setting (English when none is stored) renames the resource
            // entries; for any other language they keep the names they were built with.
            string lang = SettingService.Get("General", "Language", "English");
            if (lang == "Russian" || lang == "English")
            {
                // Each root entry's ResourceName is replaced by what GetResString returns for it;
                // folder listings opened later through SwitchDirectory are not in _itemsource and
                // are not touched.
                for (int i = 0; i < _itemsource.Count; i++)
                {
                    var centerNode = _itemsource[i];
                    _itemsource[i].ResourceName = centerNode.GetResString(centerNode.ResourceName);
                }
            }
        }

        public void ReLoadText()
        {
            this.InitText();
        }

        private void SystemResourcePanel_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Defaults to null, and InsertResourceIntoDiagram adds to Diagram.Nodes, so a canvas must
        /// be bound before anything is inserted.
        /// </summary>
        public static readonly DependencyProperty DiagramProperty = DependencyProperty.Register("Diagram", typeof(QCanvas), typeof(SystemResourcePanel), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Static and shared by every panel; read at construction and compared case-insensitively
        /// to tell whether the view is at the root.
        /// </summary>
        public static string InitResourceDirectory = string.Empty;

        private ObservableCollection<ResourceNode> _itemsource;

        public ObservableCollection<ResourceNode> ItemSource
        {
            get { return _itemsource; }
        }

        private void resListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only the left button acts, and only the first selected item is used: a file goes
            // into the diagram, a folder replaces the listing.
            if (e.ChangedButton == MouseButton.Left)
            {
                if (resListBox.SelectedItems.Count == 0)
                {
                    return;
                }
                ResourceNode resourceNode = resListBox.SelectedItems[0] as ResourceNode;
                if (resourceNode.RelNodeType == NodeType.Element)
                {                 
                    try
                    {
                        this.InsertResourceIntoDiagram(resourceNode);
                    }
                    catch
                    {
                        throw;
                    }
                }
                else if (resourceNode.RelNodeType == NodeType.Folder)
                {
                    this.SwitchDirectory(resourceNode.ResourceFile);
                    if (resListBox.Items.Count > 0)
                    {
                        // After the source is swapped, scrolling to the first item starts the new
                        // folder's view at the top.
                        resListBox.ScrollIntoView(resListBox.Items[0]);
                    }
                }
            }
        }

        private void resListBox_TouchDown(object sender, TouchEventArgs e)
        {
            // The node is taken from the touched element's DataContext, so touches on empty space
            // or on anything not bound to a ResourceNode are ignored; touching a file does not
            // insert it.
            FrameworkElement source = e.OriginalSource as FrameworkElement;
            if (source == null || !(source.DataContext is ResourceNode))
            {
                return;
            }

            ResourceNode resourceNode = source.DataContext as ResourceNode;
            if (resourceNode.RelNodeType == NodeType.Folder)
            {
                if ((System.Windows.Application.Current.MainWindow as MainWindow).AutoCapturing)
                {
                    this.SwitchDirectory(resourceNode.ResourceFile);
                }
                else
                {
                    this.SwitchDirectory(resourceNode.ResourceFile);
                }               
                if (resListBox.Items.Count > 0)
                {
                    resListBox.ScrollIntoView(resListBox.Items[0]);
                }
            }
        }

        /// <summary>
        /// Folder currently shown; equals InitResourceDirectory while the root list is displayed.
        /// </summary>
        private string ResourceCurrentDirectory = string.Empty;

        /// <summary>
        /// Adds files first, then subfolders, without clearing the collection beforehand; it is
        /// called only from the constructor. A missing or empty root leaves the collection empty
        /// but still bound to the list.
        /// </summary>
        private void InitResourceListBoxDataSource()
        {
            if (_itemsource == null)
            {
                _itemsource = new ObservableCollection<ResourceNode>();
            }
            if (!string.IsNullOrEmpty(InitResourceDirectory) && 
                Directory.Exists(InitResourceDirectory))
            {
                // Files pass through FileUtility.FilterFile before being typed, so only what it
                // keeps can appear.
                var files = FileUtility.FilterFile(Directory.GetFiles(InitResourceDirectory));
                foreach (var file in files)
                {
                    ResourceNode resNode = null;
                    try
                    {
                        // GetSpecialResourceTypeNode returns null for unknown types, and that null
                        // is not added. A thrown exception also skips the file.
                        resNode = GetSpecialResourceTypeNode(file);
                    }
                    catch
                    {
                        continue;
                    }
                    if (resNode != null)
                    {
                        _itemsource.Add(resNode);
                    }
                }
                var dirs = Directory.GetDirectories(InitResourceDirectory);
                // Every subfolder becomes a folder node with the fixed folder icon; a folder whose
                // node cannot be built is skipped.
                foreach (var dir in dirs)
                {
                    try
                    {
                        ResourceNode resNode = new ResourceNode(dir, "/Main;component/Resources/Images/ResImage/ResourceFolder.png", 
                            NodeType.Folder, false);
                        _itemsource.Add(resNode);
                    }
                    catch
                    {                       
                        continue;
                    }                   
                }
            }
            ResourceCurrentDirectory = InitResourceDirectory;
            resListBox.ItemsSource = _itemsource;
            this.btnCurrentFolder.IsEnabled = false;
            this.btnCurrentFolder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// An image uses its own file as the thumbnail, while audio, video and flash files get a
        /// fixed icon. Unknown or any other type yields null, which callers treat as nothing to
        /// list or insert.
        /// </summary>
        private ResourceNode GetSpecialResourceTypeNode(string file)
        {
            ResourceType resType = FileUtility.GetResourceType(file);
            if (ResourceType.Unknown == resType)
            {
                return null;
            }
            switch (resType)
            {
                case ResourceType.Image:
                    return new ResourceNode(file, file, NodeType.Element, false);
                case ResourceType.Audio:
                    return new ResourceNode(file, "/Main;component/Resources/Images/ResImage/audio.png", NodeType.Element, false);
                case ResourceType.Video:
                case ResourceType.Flash:
                    return new ResourceNode(file, "/Main;component/Resources/Images/ResImage/video.png", NodeType.Element, false);
                default:
                    return null;
            }
        }

        /// <summary>
        /// A path that does not exist leaves the panel unchanged. The listing is the Children of a
        /// new ResourceNode for the folder, so it reflects the disk at the time of the call.
        /// </summary>
        public void SwitchDirectory(string newDirectory)
        {
            if (!Directory.Exists(newDirectory))
            {
                return;
            }
            // Comparison ignores case, so a path that differs from the root only in letter case
            // still counts as the root and hides the up-one-level button.
            if (newDirectory.Equals(InitResourceDirectory, StringComparison.CurrentCultureIgnoreCase))
            {
                resListBox.ItemsSource = null;
                ResourceNode resNode = new ResourceNode(InitResourceDirectory, "/Main;component/Resources/Images/ResImage/ResourceFolder.png",
                            NodeType.Folder, true);
                resListBox.ItemsSource = resNode.Children;
                ResourceCurrentDirectory = InitResourceDirectory;
                this.btnCurrentFolder.IsEnabled = false;
                this.btnCurrentFolder.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.btnCurrentFolder.IsEnabled = true;
                this.btnCurrentFolder.Visibility = Visibility.Visible;
                resListBox.ItemsSource = null;
                ResourceNode resNode = new ResourceNode(newDirectory,"/Main;component/Resources/Images/ResImage/ResourceFolder.png",
                           NodeType.Folder, true);
                resListBox.ItemsSource = resNode.Children;
                ResourceCurrentDirectory = newDirectory;
            }  
        }

        private void InsertResourceIntoDiagram(ResourceNode node)
        {
            // Image, audio and video map to their node types; any other resource type adds nothing
            // to the diagram.
            if (node.RelResourceType == ResourceType.Image)
            {
                QImageNode imageNode = new QImageNode(node.ResourceFile);
                Diagram.Nodes.Add(imageNode);
            }
            else if (node.RelResourceType == ResourceType.Audio)
            {
                QAudioNode audioNode = new QAudioNode(node.ResourceFile);
                Diagram.Nodes.Add(audioNode);
            }
            else if (node.RelResourceType == ResourceType.Video)
            {
                QVideoNode videoNode = new QVideoNode(node.ResourceFile);
                Diagram.Nodes.Add(videoNode);
            }
        }

        /// <summary>
        /// 当前操作图面
        /// </summary>
        public QCanvas Diagram
        {
            get
            {
                return (QCanvas)GetValue(DiagramProperty);
            }
            set
            {
                SetValue(DiagramProperty, value);
            }
        }

        /// <summary>
        /// 上级目录
        /// </summary>
        private void btnCurrentFolder_Click(object sender, RoutedEventArgs e)
        {
            Back();
        }

        /// <summary>
        /// 浏览MultiMedia...
        /// </summary>
        private void btnBrowseFolder_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // Twelve filter entries, one per extension; FilterIndex is 1-based, so the dialog
            // opens on the png entry.
            string filterStr = "png files(*.png)|*.png|";
            filterStr += "jpeg files(*.jpeg)|*.jpeg|";
            filterStr += "jpg files(*.jpg)|*.jpg|";
            filterStr += "gif files(*.gif)|*.gif|";
            filterStr += "bmp files(*.bmp)|*.bmp|";
            filterStr += "wav files(*.wav)|*.wav|";
            filterStr += "mp3 files(*.mp3)|*.mp3|";
            filterStr += "wma files(*.wma)|*.wma|";
            filterStr += "mp4 files(*.mp4)|*.mp4|";
            filterStr += "avi files(*.avi)|*.avi|";
            filterStr += "rmvb files(*.rmvb)|*.rmvb|";
            filterStr += "swf files(*.swf)|*.swf";
            openFileDialog.Filter = filterStr;
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = false;
            var result = openFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool, and only true (the user confirmed a file)
            // proceeds.
            if (result == true)
            {
                // The chosen file goes through the same type mapping as the listing, so a file of
                // unrecognized type inserts nothing.
                ResourceNode resourceNode = GetSpecialResourceTypeNode(openFileDialog.FileName);
                if (resourceNode != null)
                {
                    this.InsertResourceIntoDiagram(resourceNode);
                }
            }
        }

        public void Insert()
        {
            // Uses the single SelectedItem and does nothing when no item is selected.
            if (resListBox != null)
            {
                ResourceNode resourceNode = resListBox.SelectedItem as ResourceNode;
                if (resourceNode != null)
                {
                    InsertResourceIntoDiagram(resourceNode);
                }
            }
        }

        public void Back()
        {
            resListBox.ItemsSource = null;
            // Rebinds the collection built at construction instead of re-reading the disk, so the
            // root view shows the files found when the panel was created.
            resListBox.ItemsSource = _itemsource;
            ResourceCurrentDirectory = InitResourceDirectory;
            this.btnCurrentFolder.IsEnabled = false;
            this.btnCurrentFolder.Visibility = Visibility.Collapsed;
        }

        private void MenuItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The sender must be a MenuItem, and its Name chooses the action; names other than
            // menuInsert and menuBack do nothing.
            string name = (sender as MenuItem).Name;
            switch (name)
            {
                case "menuInsert":
                    Insert();
                    break;
                case "menuBack":
                    Back();
                    break;
                default:
                    break;
            }
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Insert is shown only for a selected file node; Back is shown whenever the displayed
            // folder is not the root, whether or not something is selected.
            if (resListBox.SelectedItem == null)
            {
                menuInsert.Visibility = Visibility.Collapsed;
                if (ResourceCurrentDirectory.Equals(InitResourceDirectory, StringComparison.CurrentCultureIgnoreCase))  //ignore case.   resource folder
                {
                    menuBack.Visibility = Visibility.Collapsed;
                }
                else
                {
                    menuBack.Visibility = Visibility.Visible;
                }
            }
            else
            {
                ResourceNode resourceNode = resListBox.SelectedItem as ResourceNode;
                if (resourceNode.RelNodeType == NodeType.Element)
                {
                    menuInsert.Visibility = Visibility.Visible;
                }
                else
                {
                    menuInsert.Visibility = Visibility.Collapsed;
                }
                if (ResourceCurrentDirectory.Equals(InitResourceDirectory, StringComparison.CurrentCultureIgnoreCase))  //ignore case.   resource folder
                {
                    menuBack.Visibility = Visibility.Collapsed;
                }
                else
                {
                    menuBack.Visibility = Visibility.Visible;
                }
            } 
        }
    }
}
