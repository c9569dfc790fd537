/*
 * Shows the image, audio and video files and the folders under the root directory
 * InitMonitorDirectory as ResourceNode items in a list box, and lets the user go one folder level
 * down and back. The constructor builds the root collection and a FileSystemWatcher over the root,
 * and the Loaded event starts that watcher. Its Created and Deleted events are queued onto the UI
 * thread, where AddNodeToItemSource and DeleteNodeFormItemSource update either the root collection
 * or the folder collection on display. The static strings ResourceCurrentDirectory and
 * AutoCaptureDirectory, together with the main window's AutoCapturing flag, decide which
 * collection a new file joins. Context menu items, double-click and touch act on the selected
 * node: insert it into the Diagram canvas, open it in Explorer, copy it, publish it, run OCR on
 * it, or delete it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.Controls;
using Zalverex.JalteVio.UI;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using MessageBox = Zalverex.JalteVio.UI.MessageBox;


namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// ResourcePanel.xaml 的交互逻辑
    /// </summary>
    public partial class ResourcePanel : UserControl
    {
        #region SwitchDirectoryBehavior
        public enum SwitchDirectoryBehavior
        {
            /// <summary>
            /// SwitchDirectoryToMonitor
            /// </summary>
            SwitchDirectoryToMonitor,
            /// <summary>
            /// SwitchDirectoryNotMonitor
            /// </summary>
            SwitchDirectoryNotMonitor,
            /// <summary>
            /// Unknown
            /// </summary>
            Unknown,
        }
        #endregion

        #region Fields
        /// <summary>
        /// Watches the root and every subdirectory below it for created and deleted entries. Its
        /// Path stays empty if the root could not be assigned.
        /// </summary>
        private System.IO.FileSystemWatcher _watcher;
        /// <summary>
        /// Folder node whose Children collection is on display while the list is inside a folder.
        /// SwitchDirectory sets it to null when it shows the root.
        /// </summary>
        private ResourceNode _currentNode;
        /// <summary>
        /// Root-level collection of the files and folders directly under InitMonitorDirectory. Back
        /// puts it back into the list box.
        /// </summary>
        private ObservableCollection<ResourceNode> _itemsource;
        /// <summary>
        /// Static, so every instance shares it. It must be set before the constructor runs, because
        /// InitResourceListBoxDataSource and InitSystemFileWatcher both read it there.
        /// </summary>
        public static String InitMonitorDirectory = String.Empty;
        /// <summary>
        /// Folder that receives captured files. AddNodeToItemSource compares it with
        /// ResourceCurrentDirectory to decide whether a new file joins the list on display.
        /// </summary>
        public static String AutoCaptureDirectory = String.Empty;
        /// <summary>
        /// Directory whose contents the list box shows. It equals InitMonitorDirectory at root
        /// level, and ContextMenu_Opened hides Back in that case.
        /// </summary>
        public static String ResourceCurrentDirectory = String.Empty;
        public ObservableCollection<ResourceNode> ItemSource { get { return this._itemsource; } }
        private System.IO.FileSystemWatcher _delWatcher;
        /// <summary>
        /// When false, DeleteNodeFormItemSource neither deletes anything from disk nor removes any
        /// node, whether a watcher event or the Delete menu calls it.
        /// </summary>
        private bool _isdelNodeSameToDelFile = true;    //是否删除节点，时删除资源
        public bool IsDeleteNodeSameToDeleteFile
        {
            get { return this._isdelNodeSameToDelFile; }
            set { this._isdelNodeSameToDelFile = value; }
        }
        /// <summary>
        /// Node last double-clicked, file or folder. After Back, btnCurrentFolder_Click scrolls the
        /// root list to it and then clears it. Touch navigation does not set it.
        /// </summary>
        private ResourceNode _selNode;
        #endregion
        
        /// <summary>
        /// Called from the constructor after the root collection exists, so handlers that run later
        /// always find _itemsource set.
        /// </summary>
        private void InitSystemFileWatcher()                                                                           
        {
            this._watcher = new FileSystemWatcher();
            try
            {
                // An empty or missing root makes this throw. The method then returns with no
                // handlers attached, and StartMonitor then leaves events off.
                this._watcher.Path = InitMonitorDirectory;
            }
            catch (System.Exception ex)
            {
                // Only a warning appears. The constructor carries on, and the panel still lists
                // whatever InitResourceListBoxDataSource found.
                MessageBox.Show(ex.Message, "Waring", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Subdirectories are included so that files saved into folders below the root raise
            // events too. AddNodeToItemSource then drops anything deeper than two levels.
            this._watcher.IncludeSubdirectories = true;
            this._watcher.Created += _watcher_Created;
            this._watcher.Deleted += _watcher_Deleted;
        }

        //不能使用异步，因为无法操作GUI控件
        private void _watcher_Deleted(object sender, FileSystemEventArgs e)
        {
            // FileSystemWatcher raises its events on a thread-pool thread. The bound
            // ObservableCollection and the list box may only be changed on the UI thread, so the
            // call is queued through the Dispatcher.
            this.Dispatcher.BeginInvoke(new Action<string>(this.DeleteNodeFormItemSource), e.FullPath);            
        }
        private void _watcher_Created(object sender, FileSystemEventArgs e)
        {
            // BeginInvoke does not wait, so the path may already be gone when the handler runs.
            // AddNodeToItemSource checks Directory.Exists and File.Exists and ignores an entry
            // that exists as neither.
            this.Dispatcher.BeginInvoke(new Action<string>(this.AddNodeToItemSource), e.FullPath);
        }
        
        /// <summary>
        /// Called from the Loaded handler. No watcher event reaches the panel until this has run
        /// with a non-empty Path.
        /// </summary>
        public void StartMonitor()
        {
            try
            {
                if (String.IsNullOrEmpty(this._watcher.Path))
                {
                    return;
                }
                // Any exception from enabling the watcher goes to the caller, because the catch
                // below only rethrows it.
                this._watcher.EnableRaisingEvents = true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Turns off the events that StartMonitor turned on. Nodes already in the list are left as
        /// they are.
        /// </summary>
        public void StopMonitor()
        {
            try
            {
                this._watcher.EnableRaisingEvents = false;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Routes a newly created path to the right collection. Example with root C:\Res and no
        /// capture running, shown directory C:\Res\A: C:\Res\A\p.jpg has parent C:\Res\A, which
        /// matches ResourceCurrentDirectory, so it joins the list on display. C:\Res\B\q.jpg
        /// matches neither the shown directory nor the root and is not added.
        /// </summary>
        private void AddNodeToItemSource(String fileOrFolder)
        {
            if (Directory.Exists(fileOrFolder))        //fileOrFolder is folder
            {
                // Only folders created directly under the root get a node, once (a new auto-capture
                // folder is already added by AddFolderNodeToItemSource). Deeper folders are
                // reached by opening their parent.
                if (Directory.GetParent(fileOrFolder).FullName.Equals(InitMonitorDirectory, StringComparison.CurrentCultureIgnoreCase)
                    && !this._itemsource.Any(o => o.ResourceFile.Equals(fileOrFolder, StringComparison.CurrentCultureIgnoreCase)))
                {
                    ResourceNode folderNode = new ResourceNode(fileOrFolder, "/Main;component/Resources/Images/ResImage/ResourceFolder.png", NodeType.Folder, false);
                    this._itemsource.Add(folderNode);
                    this.resListBox.ScrollIntoView(folderNode);
                }
            }
            else if (System.IO.File.Exists(fileOrFolder))   //fileOrFolder is file
            {
                // GetSpecialResourceTypeNode returns null for types it does not map, and such
                // files get no node.
                ResourceNode fileOrFolderNode = this.GetSpecialResourceTypeNode (fileOrFolder);
                if (fileOrFolderNode == null)
                    return;
                String parentFolder = Path.GetDirectoryName(fileOrFolder);
                // Accepts a file whose parent is the root or whose grandparent is the root.
                // C:\Res\A\B\x.jpg has grandparent C:\Res\A, not C:\Res, so it is skipped.
                if (parentFolder.Equals(InitMonitorDirectory, StringComparison.CurrentCultureIgnoreCase) ||
                    Directory.GetParent(parentFolder).FullName.Equals(InitMonitorDirectory, StringComparison.CurrentCultureIgnoreCase))       //file is in resource manage path and two folders
                {
                    // Video files are checked before the AutoCapturing flag is read, so their
                    // routing does not depend on it.
                    if (fileOrFolderNode.RelResourceType.Equals(ResourceType.Video))//video file
                    {
                        if (parentFolder.Equals(InitMonitorDirectory, StringComparison.CurrentCultureIgnoreCase))      //file is in resource manage path
                        {
                            this._itemsource.Add(fileOrFolderNode);
                        }
                        else            
                        {
                            // A video in a subfolder is listed only while the shown directory is
                            // both the capture folder and the video's own folder.
                            if (ResourceCurrentDirectory.Equals(AutoCaptureDirectory, StringComparison.CurrentCultureIgnoreCase) &&
                                ResourceCurrentDirectory.Equals(parentFolder, StringComparison.CurrentCultureIgnoreCase))       
                            {
                                // ItemsSource is either _itemsource or a folder node's Children
                                // collection. If it is any other kind of object, the cast gives
                                // null and nothing is added.
                                ObservableCollection<ResourceNode> parentFolderItems = this.resListBox.ItemsSource as ObservableCollection<ResourceNode>;
                                if (parentFolderItems != null)
                                {
                                    parentFolderItems.Add(fileOrFolderNode);
                                }
                            }
                        }
                    }
                    else                //other file    
                    {
                        // Reads AutoCapturing from the application's main window, which is cast to
                        // MainWindow.
                        if (((MainWindow)System.Windows.Application.Current.MainWindow).AutoCapturing)      //auto capture automic
                        {
                            // While capturing, a file is added to the shown list whenever that
                            // list is the capture folder. The file's parent is not compared here.
                            if (ResourceCurrentDirectory.Equals(AutoCaptureDirectory, StringComparison.CurrentCultureIgnoreCase))       //auto capture
                            {
                                ObservableCollection<ResourceNode> parentFolderItems = this.resListBox.ItemsSource as ObservableCollection<ResourceNode>;
                                if (parentFolderItems != null)
                                {
                                    parentFolderItems.Add(fileOrFolderNode);
                                }
                            }
                            else if (parentFolder.Equals(InitMonitorDirectory, StringComparison.CurrentCultureIgnoreCase))             //not auto capture,currentlvel is InitMonitorDirectory
                            {
                                this._itemsource.Add(fileOrFolderNode);
                            }
                        }
                        else                                                                                        //not auto capture automic
                        {
                            // With no capture running, the shown list takes the file only if the
                            // file sits in the shown directory. Otherwise the file goes into the
                            // root collection if it sits in the root.
                            if (ResourceCurrentDirectory.Equals(parentFolder, StringComparison.CurrentCultureIgnoreCase))     
                            {
                                ObservableCollection<ResourceNode> parentFolderItems = this.resListBox.ItemsSource as ObservableCollection<ResourceNode>;
                                if (parentFolderItems != null)
                                {
                                    parentFolderItems.Add(fileOrFolderNode);
                                }
                            }
                            else if (parentFolder.Equals(InitMonitorDirectory, StringComparison.CurrentCultureIgnoreCase))                 //the new added file is in InitMonitorDirectory
                            {
                                this._itemsource.Add(fileOrFolderNode);
                            }
                        }
                    }
                    // Scrolls the list to the new node so that it is visible if it went into the
                    // list on display.
                    this.resListBox.ScrollIntoView(fileOrFolderNode);
                }
            }
        }
        /// <summary>
        /// Image nodes use the file itself as their icon path, so the list shows the picture.
        /// Audio, video and Flash use fixed pack URIs. Unknown or unmapped types return null, and
        /// callers treat null as "skip this file".
        /// </summary>
        private ResourceNode GetSpecialResourceTypeNode(String file)        //只需要修改ResourceNode的显示图标
        {
            ResourceType resType = FileUtility.GetResourceType(file);
            if (resType == ResourceType.Unknown)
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
        /// Adds a new capture folder to the root collection and opens it straight away. It records
        /// the folder both as the capture folder and as the shown directory, and shows the
        /// up-one-level button. The node gets true as its fourth argument, as in SwitchDirectory,
        /// while root folder nodes built elsewhere get false.
        /// </summary>
        public void AddFolderNodeToItemSource(String newFolder)
        {
            ResourceNode folderNode = new ResourceNode(newFolder, "/Main;component/Resources/Images/ResImage/ResourceFolder.png", NodeType.Folder, true);
            this._currentNode = folderNode;
            this._itemsource.Add(folderNode);
            // From here on, the captured files that AddNodeToItemSource routes to the displayed
            // collection go into this node's Children.
            this.resListBox.ItemsSource = this._currentNode.Children;
            AutoCaptureDirectory = newFolder;
            ResourceCurrentDirectory = newFolder;
            this.btnCurrentFolder.IsEnabled = true;
            this.btnCurrentFolder.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Called from the watcher's Deleted event, when the entry is already gone, and from the
        /// Delete menu, when it still exists. A path with no extension is treated as a folder and
        /// any other path as a file. So a file C:\Res\notes takes the folder branch, and a folder
        /// C:\Res\A.v1 takes the file branch.
        /// </summary>
        private void DeleteNodeFormItemSource(String file)
        {
            #region delete folder
            string ext = Path.GetExtension(file);
            if (ext == null || ext == "")
            {
                // Folders are looked up only in the root collection, so only root-level folder
                // nodes are removed here.
                ResourceNode folderNode = ItemSource.Where(o => o.ResourceFile.Equals(file, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                if (folderNode != null)       //folder delete,so all nodes must be delete
                {
                    if (this.IsDeleteNodeSameToDeleteFile)
                    {
                        try
                        {
                            if (Directory.Exists(file))
                            {
                                // Deletes recursively. If the folder is already gone, as after a
                                // watcher event, only the node is removed.
                                Directory.Delete(file, true);
                            }
                            _itemsource.Remove(folderNode);
                        }
                        catch (Exception ex)
                        {
                            // If the delete throws, the exception skips the Remove call and the
                            // folder node stays in the list.
                            MessageBox.Show(ex.Message, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                }
            }
            #endregion

            #region delete file
            if (ext != null && ext != "")
            {
                String parentFolder = System.IO.Path.GetDirectoryName(file);
                // A file directly in the root is looked up in the root collection. The method
                // returns after this branch whether or not a node matched.
                if (InitMonitorDirectory.Equals(parentFolder, StringComparison.CurrentCultureIgnoreCase))
                {
                    ResourceNode fileNode = ItemSource.Where(o => o.ResourceFile.Equals(file, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                    if (fileNode != null)
                    {
                        if (this.IsDeleteNodeSameToDeleteFile)
                        {
                            try
                            {
                                if (File.Exists(file))
                                {
                                    // The file is deleted before its node is removed, so a failed
                                    // delete leaves the node in place.
                                    File.Delete(file);
                                }
                                this._itemsource.Remove(fileNode);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                        }
                    }
                    return;
                }
                else if(ResourceCurrentDirectory.Equals(parentFolder,StringComparison.CurrentCultureIgnoreCase))
                {
                    // A file in the shown folder is looked up in the collection on display.
                    ObservableCollection<ResourceNode> parentFolderItems = this.resListBox.ItemsSource as ObservableCollection<ResourceNode>;
                    if (parentFolderItems != null)
                    {
                        ResourceNode fileNode = parentFolderItems.Where(x => x.ResourceFile.Equals(file, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                        if (this.IsDeleteNodeSameToDeleteFile)
                        {
                            try
                            {
                                // Here the node is removed before the file is deleted, so the node
                                // is gone even if the delete then fails. The root branch above
                                // uses the opposite order.
                                parentFolderItems.Remove(fileNode);
                                if (File.Exists(file))
                                {
                                    File.Delete(file);
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                        }
                    }
                    return;
                }
            }
            #endregion

            //parent and current not match,so we have not manage this node.
        }
        
        /// <summary>
        /// Points the watcher back at the root. Assigning a Path that does not exist throws to the
        /// caller.
        /// </summary>
        public void SwitchInitMonitor()
        {
            this._watcher.Path = InitMonitorDirectory;
        }
        /// <summary>
        /// Points the watcher at another directory. It keeps the IncludeSubdirectories setting and
        /// the handlers attached at start-up.
        /// </summary>
        private void SwitchMonitor(String path)
        {
            this._watcher.Path = path;
        }
        /// <summary>
        /// Returns without change if the directory does not exist. For the root it shows the
        /// Children of a newly built root node, not _itemsource, resets both static directories and
        /// hides the up-one-level button. For any other directory it shows that folder's Children
        /// and changes only ResourceCurrentDirectory, leaving AutoCaptureDirectory as it was.
        /// </summary>
        public void SwitchDirectory(String newDirectory)
        {
            if (!Directory.Exists(newDirectory))
            {
                return;
            }
            if (newDirectory.Equals(InitMonitorDirectory, StringComparison.CurrentCultureIgnoreCase))
            {
                this.resListBox.ItemsSource = null;
                ResourceNode rootNode = new ResourceNode(InitMonitorDirectory, "/Main;component/Resources/Images/ResImage/ResourceFolder.png", NodeType.Folder, true);
                this.resListBox.ItemsSource = rootNode.Children;        
                // This resets the capture folder to the root whatever AutoCapturing is. Back, by
                // contrast, keeps it while a capture is running.
                AutoCaptureDirectory = InitMonitorDirectory;
                ResourceCurrentDirectory = InitMonitorDirectory;
                this._currentNode = null;
                this.btnCurrentFolder.IsEnabled = false;
                this.btnCurrentFolder.Visibility = Visibility.Collapsed;
                return;
            }
            else
            {
                this.btnCurrentFolder.IsEnabled = true;
                this.btnCurrentFolder.Visibility = Visibility.Visible;
            }
            this.resListBox.ItemsSource = null;
            ResourceNode node = new ResourceNode(newDirectory, "/Main;component/Resources/Images/ResImage/ResourceFolder.png", NodeType.Folder, true);
            this.resListBox.ItemsSource = node.Children;
            _currentNode = node;
            ResourceCurrentDirectory = newDirectory;
        }

        #region Menu Control
        /// <summary>
        /// 当前选择资源打开
        /// </summary>
        public void Open()
        {
            if (this.resListBox != null)
            {
                ResourceNode node = this.resListBox.SelectedItem as ResourceNode;
                if (node == null)
                {
                    return;
                }
                String strFilePath = string.Empty;
                strFilePath = node.ResourceFile;
                try
                {
                    // Explorer's "/select," argument opens the folder that contains the path and
                    // highlights the item in it.
                    System.Diagnostics.Process.Start("explorer.exe", @"/select," + strFilePath);
                }
                catch(Exception ex)
                {
                    //node exception
                    QMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
        /// <summary>
        /// 当前选择资源OCR文字识别
        /// </summary>
        public void OCRRecog(string strInputPicPath)
        {
            // ShowDialog blocks until the user closes the OCR window.
            OCRRecogWindow ocr = new OCRRecogWindow();
            ocr.WindowState = WindowState.Maximized;
            ocr.InputPicturePath = strInputPicPath;
            ocr.ShowDialog();
        }
        /// <summary>
        /// 当前选择资源复制
        /// </summary>
        public void Copy()
        {
            // The context menu shows Copy only when an image node is selected (see
            // ContextMenu_Opened).
            if (this.resListBox != null)
            {
                ResourceNode node = this.resListBox.SelectedItem as ResourceNode;
                this.CopyToClipboard(node.ResourceFile);
            }
        }
        /// <summary>
        /// 将文件路径复制到剪切板
        /// </summary>
        /// <param name="file">文件路径</param>
        public void CopyToClipboard(String file)
        {
            // A null path leaves the clipboard as it was.
            if (file == null)
            {
                return;
            }
            StringCollection strColl = new StringCollection();
            strColl.Add(file);
            try
            {
                Clipboard.Clear();
                // Placing the path as a file drop list lets a paste in Explorer copy the file
                // itself. Any exception from the clipboard is ignored, so a failed copy shows no
                // message.
                Clipboard.SetFileDropList(strColl);
            }
            catch (System.Exception)
            {
            }
        }
        
        /// <summary>
        /// 当前选择资源发布
        /// </summary>
        public void Publish()
        {
            if (this.resListBox != null)
            {
                // The context menu shows Publish only while a file node is selected.
                ResourceNode node = this.resListBox.SelectedItem as ResourceNode;
                QDialog qdialog = new QDialog();
                UCPublish s = new UCPublish(qdialog, node.ResourceFile);
                // The dialog is owned by the window that hosts this panel and is shown modally.
                qdialog.Owner = Window.GetWindow(this);
                qdialog.ShowInTaskbar = false;
                qdialog.ShowDialog();
            }
        }

        /// <summary>
        /// 当前选择资源插入到主画布
        /// </summary>
        public void Insert()
        {
            if (this.resListBox != null)
            {
                ResourceNode node = this.resListBox.SelectedItem as ResourceNode;
                if (node == null)
                {
                    return;
                }
                // Uses the same insertion path as a double-click on a file node.
                this.InsertResourceIntoDiagram(node);
            }
        }

        /// <summary>
        /// 当前选择资源文件切换到目录
        /// </summary>
        public void Back()
        {
            // Puts the root collection back into the list and marks the root as the shown
            // directory.
            this.resListBox.ItemsSource = null;
            this.resListBox.ItemsSource = this._itemsource;
            ResourceCurrentDirectory = InitMonitorDirectory;
            // While capturing, AutoCaptureDirectory keeps pointing at the capture folder. New
            // captured files are then no longer added to the list at root level, because the shown
            // directory differs from the capture folder.
            if (!((MainWindow)System.Windows.Application.Current.MainWindow).AutoCapturing)
            {
                AutoCaptureDirectory = InitMonitorDirectory;
            }
            this.btnCurrentFolder.IsEnabled = false;
            this.btnCurrentFolder.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// 菜单事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dispatches on the MenuItem's Name, so these case labels must match the names given
            // in XAML.
            String item=(sender as MenuItem).Name;
            switch (item)
            {
                case "menuInsert":
                    this.Insert();
                    break;
                case "menuOpen":
                    this.Open();
                    break;
                case "menuOCR":
                    ResourceNode node = this.resListBox.SelectedItem as ResourceNode;
                    if (node == null)
                    {
                        break;
                    }
                    this.OCRRecog(node.ResourceFile);
                    break;
                case "menuCopy":
                    this.Copy();
                    break;
                case "menuSendto":
                    this.Publish();
                    break;
                case "menuBack":
                    this.Back();
                    break;
                case "menuDelete":
                    if (this.resListBox != null)
                    {
                        ResourceNode node1 = this.resListBox.SelectedItem as ResourceNode;
                        // The file still exists at this point, so DeleteNodeFormItemSource deletes
                        // it from disk. When the watcher's Deleted event for it arrives later, no
                        // matching node or file remains.
                        if ((node1 != null) && (MessageBox.Show(ResService.GetString("STR_ARE_YOU_SURE_TO_DELETE"), "QCamera", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes))
                        {
                            DeleteNodeFormItemSource(node1.ResourceFile);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        // ContextMenu opened event hanlde
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // With nothing selected, only Back stays possible, and only away from the root. Delete
            // and OCR visibility is never changed here.
            if (this.resListBox.SelectedItem == null)
            {
                this.menuOpen.Visibility = Visibility.Collapsed;
                this.menuInsert.Visibility = Visibility.Collapsed;
                this.menuCopy.Visibility = Visibility.Collapsed;
                this.menuSendto.Visibility = Visibility.Collapsed;
                if (ResourceCurrentDirectory.Equals(InitMonitorDirectory,StringComparison.CurrentCultureIgnoreCase))
                {
                    this.menuBack.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.menuBack.Visibility = Visibility.Visible;
                }
                return;
            }
            this.menuOpen.Visibility = Visibility.Visible;
            ResourceNode node = this.resListBox.SelectedItem as ResourceNode;
            // Folders have NodeType.Folder. Insert, Copy and Publish apply only to files, and Copy
            // only to pictures.
            if (node.RelNodeType == NodeType.Element)//resource has no folder
            {
                this.menuInsert.Visibility = Visibility.Visible;
                this.menuSendto.Visibility = Visibility.Visible;
                if (node.RelResourceType == ResourceType.Image)//reosurce is pic
                {
                    this.menuCopy.Visibility = Visibility.Visible;
                }
                else
                {
                    this.menuCopy.Visibility = Visibility.Collapsed;
                }
            }
            else//resource is folder
            {
                this.menuInsert.Visibility = Visibility.Collapsed;
                this.menuCopy.Visibility = Visibility.Collapsed;
                this.menuSendto.Visibility = Visibility.Collapsed;
            }
            if (ResourceCurrentDirectory.Equals(InitMonitorDirectory,StringComparison.CurrentCultureIgnoreCase))
            {
                this.menuBack.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.menuBack.Visibility = Visibility.Visible;
            }
        }
        #endregion

        /// <summary>
        /// Lists files first and folders after them. A file or folder whose node cannot be built is
        /// skipped. If the root is empty or missing, the list starts empty, but both static
        /// directories are still set to the root.
        /// </summary>
        private void InitResourceListBoxDataSource()
        {
            ObservableCollection<ResourceNode> nodeCollection = new ObservableCollection<ResourceNode>();
            if (!String.IsNullOrEmpty(InitMonitorDirectory) && Directory.Exists (InitMonitorDirectory))
            {
                // Lists only files directly in the root, after FileUtility.FilterFile has
                // processed the list.
                String[] files=FileUtility.FilterFile(Directory.GetFiles(InitMonitorDirectory));
                foreach (String file in files)
                {
                    ResourceNode node =null;
                    try
                    {
                        node = GetSpecialResourceTypeNode(file);
                    }
                    catch
                    {
                        continue;
                    }
                    if (node != null)
                    {
                        nodeCollection.Add(node);
                    }
                }
                String[] folders=Directory.GetDirectories(InitMonitorDirectory);
                foreach (String folder in folders)
                {
                    try
                    {
                        ResourceNode node = new ResourceNode(folder, "/Main;component/Resources/Images/ResImage/ResourceFolder.png", NodeType.Folder, false);
                        nodeCollection.Add(node);
                    }
                    catch
                    {
                        
                    }
                }
            }
            AutoCaptureDirectory = InitMonitorDirectory;
            ResourceCurrentDirectory = InitMonitorDirectory;
            // The list box and _itemsource refer to the same collection, so nodes the watcher adds
            // to _itemsource show up at once while the root is on display.
            this.resListBox.ItemsSource = nodeCollection;
            this._itemsource = nodeCollection;
            this.btnCurrentFolder.IsEnabled = false;
            this.btnCurrentFolder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// InitializeComponent must run first, because the later calls use resListBox, the menu
        /// items and btnCurrentFolder from XAML. The watcher is created here but enabled only once
        /// Loaded fires.
        /// </summary>
        public ResourcePanel()
        {
            this.InitializeComponent();
            this.Loaded += ResourcePanel_Loaded;
            this.resListBox.MouseDoubleClick += resListBox_MouseDoubleClick;
            this.resListBox.TouchDown += resListBox_TouchDown;
            this.InitResourceListBoxDataSource();
            this.InitSystemFileWatcher();
            InitText();        
        }

        /// <summary>
        /// Sets localized captions from ResService. ReLoadText calls it again.
        /// </summary>
        private void InitText()
        {
            this.btnCurrentFolder.Content = ResService.GetString("UP_ONE_LEVEL");
            this.menuOpen.Header = ResService.GetString("OPEN");
            this.menuInsert.Header = ResService.GetString("INSERT_INTO_PAGE");
            this.menuCopy.Header = ResService.GetString("COPY");
            this.menuSendto.Header = ResService.GetString("PUBLISH");
            this.menuBack.Header = ResService.GetString("BACK");
            this.menuDelete.Header = ResService.GetString("DELETE");
            // iDevType is a local that stays 0, so the check below collapses the OCR item whatever
            // the language setting is.
            int iDevType = 0;
            String strLan = SettingService.Get("General", "Language", string.Empty);
            if (strLan == "English" || strLan == "Chinese")
            {
                this.menuOCR.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.menuOCR.Visibility = System.Windows.Visibility.Collapsed;
            }
            if (iDevType == 0)
            {
                this.menuOCR.Visibility = System.Windows.Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Reapplies localized captions to the button and menu items, and recomputes whether the
        /// OCR item is visible.
        /// </summary>
        public void ReLoadText()
        {
            InitText();
        }

        #region DependencyProperty

        /// <summary>
        /// Canvas that receives inserted resources. It defaults to null and must be set by binding
        /// or code before Insert or a double-click on a file node.
        /// </summary>
        public static readonly DependencyProperty DiagramProperty =
                DependencyProperty.Register(
                "Diagram",
                typeof(QCanvas),
                typeof(ResourcePanel),
                new FrameworkPropertyMetadata(null));
                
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
        #endregion


        private void InsertResourceIntoDiagram(ResourceNode node)
        {
            // Only Image, Audio and Video add a canvas node. Other types, Flash included, add
            // nothing. Diagram must be set before this is called.
            if (node.RelResourceType == ResourceType.Image)
            {
                QImageNode imgNode = new QImageNode(node.ResourceFile);
                this.Diagram.Nodes.Add(imgNode);
            }
            else if (node.RelResourceType == ResourceType.Audio)
            {
                QAudioNode audioNode = new QAudioNode(node.ResourceFile);
                this.Diagram.Nodes.Add(audioNode);
            }
            else if (node.RelResourceType == ResourceType.Video)
            {
                QVideoNode videoNode = new QVideoNode(node.ResourceFile);
                this.Diagram.Nodes.Add(videoNode);
            }
        }

        /// <summary>
        /// Expects the ListBox's first visual child to be a Decorator whose Child is a
        /// ScrollViewer. With another template the casts give null and nothing scrolls.
        /// </summary>
        private void SetCurrentPosition(ListBox listbox, double position)
        {
            if (!listbox.HasItems)
            {
                return;
            }
            Decorator border = VisualTreeHelper.GetChild(listbox, 0) as Decorator;
            if (border != null)
            {
                ScrollViewer scrollViewer = border.Child as ScrollViewer;
                if (scrollViewer != null)
                {
                    scrollViewer.ScrollToVerticalOffset(position);
                }
            }
        }

        void resListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button double-click acts.
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }
            if (this.resListBox.SelectedItems.Count == 0)
            {
                return;
            }
            // Acts on the first selected item only.
            ResourceNode node=this.resListBox.SelectedItems[0] as ResourceNode;
            _selNode = node;
            if (node.RelNodeType==NodeType.Element)
            {
                //可以往主画布上插资源文档，则添加
                try
                {
                    this.InsertResourceIntoDiagram(node);
                }
                catch
                {
                    // An exception during insertion is rethrown to the WPF event dispatch
                    // unchanged.
                    throw;
                }
            }

            else if(node.RelNodeType==NodeType.Folder )
            {
                // Shows the folder's contents. _selNode keeps this folder so that the up-one-level
                // button can return to it in the root list.
                SwitchDirectory(node.ResourceFile);
                if(resListBox.Items.Count >0)
                {
                    // Scrolls the newly shown list back to its first item.
                    resListBox.ScrollIntoView(resListBox.Items[0]);
                }
            }
            
        }


        void resListBox_TouchDown(object sender, TouchEventArgs e)
        {
            // Only a touch on a ResourceNode's item opens a folder. Touch never inserts
            // resources.
            FrameworkElement source = e.OriginalSource as FrameworkElement;
            if (source == null || !(source.DataContext is ResourceNode))
            {
                return;
            }
            ResourceNode node = source.DataContext as ResourceNode;
            if (node.RelNodeType == NodeType.Folder)
            {
                // Like a double-click on a folder, but _selNode is not recorded, so going back
                // does not scroll to this folder.
                SwitchDirectory(node.ResourceFile);
                if (resListBox.Items.Count > 0)
                {
                    resListBox.ScrollIntoView(resListBox.Items[0]);
                }
            }
        }

        /// <summary>
        /// Loaded can fire again when the control is re-added to the visual tree, and each time it
        /// just enables the watcher again.
        /// </summary>
        void ResourcePanel_Loaded(object sender, RoutedEventArgs e)
        {
            this.StartMonitor();
        }

        private void btnCurrentFolder_Click(object sender, RoutedEventArgs e)
        {
            // Back restores the root collection, which holds the folder node that was
            // double-clicked, so ScrollIntoView can find it.
            Back();
            if (this._selNode != null)
            {
                this.resListBox.ScrollIntoView(_selNode);
                _selNode = null;
            }

        }
    }
}
