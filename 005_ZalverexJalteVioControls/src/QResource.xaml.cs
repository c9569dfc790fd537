/*
 * Browses media resources from a file-system folder or from XML index files grouped by category,
 * shows each one as a QRImage tile in lstImages, and lets the user place them on the QCanvas.
 * Every loader fills the shared allResources list with ResourceData, sets pageCount to the item
 * count and calls LoadResouces, which rebuilds the tiles. Folder mode also arms a
 * FileSystemWatcher, whose Created handler rescans on the watcher's thread and sends the refresh
 * back through the Dispatcher. Category mode is driven by the combo box's SelectionChanged
 * handler, so code that resets the combo detaches that handler first to keep a folder listing from
 * being replaced. Menu items import and export resource packages and open a category manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.IO;
using System.Threading;

using Zalverex.JalteVio.Common;
using System.Xml;
using System.Xml.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using MindFusion.Diagramming.Wpf;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// QResource.xaml 的交互逻辑
    /// </summary>
    public partial class QResource : UserControl
    {
        public QResource()
        {
            InitializeComponent();
        }

        #region 属性

        /// <summary>
        /// 此窗体的父窗体，为画图区域
        /// </summary>
        public QCanvas MainQCanvas
        {
            // The host must set this before a tile is double-clicked or inserted, because both add
            // nodes to this canvas.
            get { return mainQCanvas; }
            set { mainQCanvas = value; }
        }

        /// <summary>
        /// 资源文件夹的路径
        /// </summary>
        public string FolderPath
        {
            get { return folderPath; }
            set { folderPath = value; }
        }

        private QCanvas mainQCanvas;
        private string folderPath;
        /// <summary>
        /// Starts at 6, but every loader overwrites it with the item count, so each load puts all
        /// items on a single page.
        /// </summary>
        private int pageCount = 6;
        private int currentPage;
        /// <summary>
        /// Holds the ResourceData entries from the current source. Search filters this list, and
        /// watcher refreshes replace its contents.
        /// </summary>
        private ArrayList allResources = new ArrayList();
        /// <summary>
        /// 文件系统观察类用于监视指定目录中文件或子目录的更改。可监视本地计算机上或网络中的目录。
        /// </summary>
        FileSystemWatcher fWatcher = new FileSystemWatcher();  

        /// <summary>
        /// 指示此窗体是否第一次被加载到UI中，用来实现首次加载效率优化，值为TRUE表示为首次加载
        /// </summary>
        private bool isFirstLoad = true;

        /// <summary>
        /// 是否为用于视频展台，是的情况下，参数显示柄都将隐藏
        /// </summary>
        private bool isCamera;
        /// <summary>
        /// Read only during the first Loaded event, so it has to be set before the control is
        /// shown.
        /// </summary>
        public bool IsCamera
        {
            get { return isCamera; }
            set { isCamera = value; }
        }

        #endregion

        #region 事件处理函数

        /// <summary>
        /// 选择文件夹
        /// </summary>
        private void OpenFolderDialog()
        {
            // FolderOpenDialog wraps the WPF window handle so the WinForms dialog gets an owner.
            // This needs the control to be attached to an HwndSource.
            System.Windows.Forms.FolderBrowserDialog m_oFolderDiaolog = new System.Windows.Forms.FolderBrowserDialog();

            System.Windows.Forms.IWin32Window dlg = new FolderOpenDialog(
                (System.Windows.PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource).Handle);


            if (m_oFolderDiaolog.ShowDialog(dlg) == System.Windows.Forms.DialogResult.OK)
            {
                // The handler is detached while the combo is reset to index 0, so the category
                // loader does not overwrite the folder listing. Here only image patterns are
                // scanned and subfolders are skipped.
                cmb_GalleryType.SelectionChanged -= cmb_GalleryType_SelectionChanged;
                cmb_GalleryType.SelectedIndex = 0;
                allResources.Clear();
                ArrayList resources = GetAllFilesByFolder(m_oFolderDiaolog.SelectedPath, "*.jpg|*.jpeg|*.png|*.gif|*.bmp", false);
                allResources.AddRange(resources);
                pageCount = allResources.Count;
                LoadResouces(0, allResources);
                cmb_GalleryType.SelectionChanged += cmb_GalleryType_SelectionChanged;
                // Points the watcher at the chosen folder so that newly created files reach
                // fWatcher_Created.
                fWatcher.Path = m_oFolderDiaolog.SelectedPath;
                fWatcher.EnableRaisingEvents = true;
                fWatcher.IncludeSubdirectories = false;
                fWatcher.Created += fWatcher_Created;
            }
        }

        /// <summary>
        /// 获取文件夹下所有文件
        /// </summary>
        /// <param name="folderName"></param>
        /// <param name="fileFilterList"></param>
        /// <param name="isContainSubFolder"></param>
        /// <returns></returns>
        public ArrayList GetAllFilesByFolder(string folderName, string fileFilterList, bool isContainSubFolder)
        {
            // Returns one ResourceData per matched file, grouped in pattern order. With
            // "*.jpg|*.png", all .jpg files come before all .png files.
            ArrayList allFiles = new ArrayList();
            ResourceData data;
            string[] filter = fileFilterList.Split('|');

            foreach (string item in filter)
            {
                try
                {
                    string[] files = Directory.GetFiles(folderName, item);
                    // For each i, entries i and j are swapped whenever file j has a later creation
                    // time than file i. The first pass leaves the newest file at index 0.
                    for (int i = 0; i < files.Length; i++)
                    {
                        for (int j = files.Length - 1; j >= 1; j--)
                        {
                            FileInfo fileInfo = new FileInfo(files[j]);
                            FileInfo fileInfoBefore = new FileInfo(files[i]);
                            if (fileInfo.CreationTime > fileInfoBefore.CreationTime)
                            {
                                string filetemp = files[j];
                                files[j] = files[i];
                                files[i] = filetemp;
                            }
                        }
                    }
                    for (int i = 0; i < files.Length; i++)
                    {
                        // Folder items get Id "0" and take the file name after the last backslash
                        // as both title and keywords. Each file is its own thumbnail.
                        // IsBrowseFolder true makes QRImage strip the library menu items, and
                        // IsDelete true marks the paths as absolute.
                        data = new ResourceData();
                        data.Id = "0";
                        data.Title = files[i].ToString().Substring(files[i].ToString().LastIndexOf('\\') + 1);
                        data.Source = files[i];
                        data.Thumbnail = files[i];
                        data.Keywords = files[i].ToString().Substring(files[i].ToString().LastIndexOf('\\') + 1);
                        data.IsBrowseFolder = true;
                        data.IsDelete = true;
                        allFiles.Add(data);
                    }

                    //如果是目录搜索，要访问子目录
                    if (isContainSubFolder)
                    {
                        string[] subFolders = Directory.GetDirectories(folderName);
                        for (int i = 0; i < subFolders.Length; i++)
                        {
                            //每一次递归都产生新的 fileList，不会出现文件列表的重复问题
                            ArrayList subFiles =
                                GetAllFilesByFolder(subFolders[i], item, isContainSubFolder);
                            allFiles.AddRange(subFiles);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // If one pattern fails, for example because the folder is missing or access is
                    // denied, the error is logged and the remaining patterns are still tried.
                    LogService.Error(ex.Message);
                }
            }

            return allFiles;
        }

        /// <summary>
        /// 获取文件夹下所有文件
        /// </summary>
        /// <param name="folderName"></param>
        /// <param name="isContainSubFolder"></param>
        /// <returns></returns>
        public ArrayList GetAllFilesByFolder(string folderName, bool isContainSubFolder)
        {
            // The "*" pattern matches every file in the folder.
            return (GetAllFilesByFolder(folderName, "*", isContainSubFolder));
        }

        /// <summary>
        /// 首次加载窗体，在此处初如化数据，首次加载完成后isFirstLoad为FALSE
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control is re-added to the visual tree, and this flag
            // limits the setup to the first time.
            if (isFirstLoad)
            {
                //用于视频展台
                if (isCamera)
                {
                    // Collapses the two dock panels and lets their rows shrink to fit their
                    // content.
                    row0.Height = GridLength.Auto;
                    row1.Height = GridLength.Auto;
                    dockPanel1.Visibility = Visibility.Collapsed;
                    dockPanel2.Visibility = Visibility.Collapsed;
                }

                if (FolderPath != null && FolderPath != "")
                {
                    // The startup folder is scanned recursively with image, audio, video and .swf
                    // patterns, unlike the image-only, non-recursive browse from the menu.
                    allResources.AddRange(
                        GetAllFilesByFolder(FolderPath,
                                            "*.jpg|*.jpeg|*.png|*.gif|*.bmp" + "|" + "*.wav|*.mp3|*.wma" + "|" + "*.mp4|*.rmvb|*.mov" + "|*.swf",
                                            true));
                    pageCount = allResources.Count;
                    LoadResouces(0, allResources);
                    fWatcher.Path = FolderPath;
                    fWatcher.EnableRaisingEvents = true;
                    fWatcher.IncludeSubdirectories = false;
                    fWatcher.Created += fWatcher_Created;
                }
                // Categories are bound before the SelectionChanged handler is attached, so the
                // index-0 selection made there does not replace the folder listing already shown.
                BindResourceCategory();
                cmb_GalleryType.SelectionChanged += cmb_GalleryType_SelectionChanged;
                isFirstLoad = false;
            }
        }

        /// <summary>
        /// 窗体大小发生变化
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        /// <summary>
        /// 类别切换时重新加载数据
        /// </summary>
        private void cmb_GalleryType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CategoryData cd = cmb_GalleryType.SelectedItem as CategoryData;
            // Turning off the watcher and detaching its handler stops a later file creation from
            // replacing this category list with a folder scan.
            fWatcher.EnableRaisingEvents = false;
            fWatcher.Created -= fWatcher_Created;
            allResources.Clear();
            ResourceData data;
            // Because SelectedValuePath is "ID", this is the category ID that is compared with
            // each Resource element's CategoryId attribute.
            string selectedCategoryID = cmb_GalleryType.SelectedValue.ToString();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            //获取加载的资源索引文件列表
            if (cd.IsDelete)
            {
                // Customer categories use the index at CustomerResourceFilePath, whose paths are
                // absolute. System categories use SystemResourcesIndex.xml, whose paths are
                // relative and get prefixed below.
                xmlDoc.Load(JalteVioCommon.CustomerResourceFilePath);
            }
            else
            {
                xmlDoc.Load(AppDomain.CurrentDomain.BaseDirectory + @"Demo_Material\Resources\SystemResourcesIndex.xml");
            }

            foreach (XmlNode xn in xmlDoc.DocumentElement.ChildNodes)
            {
                // Only Resource elements of the selected category are read, and each needs an Id
                // attribute. The Title, Source, Thumbnail and Keywords children may appear in any
                // order, and a missing child leaves that field null.
                if (xn.Name == "Resource" && xn.Attributes["CategoryId"].Value == selectedCategoryID)
                {
                    data = new ResourceData();
                    data.Id = xn.Attributes["Id"].Value;
                    data.IsBrowseFolder = false;//为false表示此分类联动两个区域，显示增删菜单
                    // Tells QRImage which file locations and which index its delete command uses.
                    data.IsDelete = cd.IsDelete;
                    foreach (XmlNode item in xn.ChildNodes)
                    {
                        if (item.Name.Equals("Title"))
                        {
                            data.Title = item.InnerText;
                        }
                        if (item.Name.Equals("Source"))
                        {
                            if (cd.IsDelete)
                            {
                                data.Source = item.InnerText;
                            }
                            else
                            {
                                // For example, a stored "img\a.png" becomes the base directory
                                // followed by Demo_Material\Resources\img\a.png.
                                data.Source = AppDomain.CurrentDomain.BaseDirectory + @"Demo_Material\Resources\" + item.InnerText;
                            }
                        }
                        if (item.Name.Equals("Thumbnail"))
                        {
                            if (cd.IsDelete)
                            {
                                data.Thumbnail = item.InnerText;
                            }
                            else
                            {
                                data.Thumbnail = AppDomain.CurrentDomain.BaseDirectory + @"Demo_Material\Resources\" + item.InnerText;
                            }
                        }
                        if (item.Name.Equals("Keywords"))
                        {
                            data.Keywords = item.InnerText;
                        }
                    }
                    allResources.Add(data);
                }
            }
            pageCount = allResources.Count;
            LoadResouces(0, allResources);
        }

        /// <summary>
        /// 加载指定页的资源数据
        /// </summary>
        /// <param name="index">页码</param>
        private void LoadResouces(int index, ArrayList resources)
        {
            txtCount.Text = resources.Count.ToString();
            // maxIndex is 1 for a non-empty list and 0 otherwise, so only page 0 can load. An
            // empty list takes the else branch and shows 0 to 0.
            int maxIndex = resources.Count == 0 ? 0 : 1;
            if (index > -1 && index < maxIndex)
            {
                lstImages.Items.Clear();
                currentPage = index;
                // Example: 7 resources with pageCount 7 and index 0 pass 7 >= 7, so loadCount is 7
                // and the labels read 1 to 7. A search with pageCount 10 and 3 matches fails 3 >=
                // 10, so loadCount is 3.
                int loadCount = resources.Count - index * pageCount >= pageCount ? pageCount : resources.Count - index * pageCount;

                foreach (ResourceData data in resources.GetRange(index * pageCount, loadCount))
                {
                    string imageSource = data.Source;
                    string imageText = data.Title;
                    string imageTooltip = data.Title;
                    string thumbnailPath = data.Thumbnail;
                    string keywords = data.Keywords;

                    //如果标题过长，截取
                    if (imageText.Length > 18)
                    {
                        // A title longer than 18 characters keeps its first 15 and gains "...", so
                        // a 20-character title shows as 18. The full title stays in the tooltip.
                        imageText = imageText.Substring(0, 15) + "...";
                    }

                    QRImage image = new QRImage();

                    //自定义菜单中的mp3没有后缀名，需单独显示带mp3的默认图片
                    if (imageSource.Substring(imageSource.LastIndexOf('.') + 1) == "mp3")
                    {
                        // The extension test takes the text after the last dot, so a source with
                        // no dot at all is compared whole.
                        thumbnailPath = AppDomain.CurrentDomain.BaseDirectory + @"Demo_Material\audio_demo.png";
                    }
                    image.Id = data.Id;
                    image.ImageSource = imageSource;
                    image.ImageText = imageText;
                    image.ThumbnailPath = thumbnailPath;
                    image.ImageToolTip = imageTooltip;
                    image.Keywords = keywords;
                    // Folder items get the reduced menu, and index items get the full resource
                    // menu.
                    image.ShowSystemResourceMenu = !data.IsBrowseFolder;
                    image.IsDelete = data.IsDelete;
                    image.ImageWidth = 80;
                    image.ImageHeight = 90;
                    // Has to follow the property assignments, because IniData reads the thumbnail
                    // path, tooltip and menu flag.
                    image.IniData();
                    lstImages.Items.Add(image);
                }
                txtStart.Text = (index * pageCount + 1).ToString();
                txtEnd.Text = (index * pageCount + loadCount).ToString();
            }
            else if (maxIndex == 0)
            {
                lstImages.Items.Clear();
                txtStart.Text = "0";
                txtEnd.Text = "0";
            }
        }

        /// <summary>
        /// 双击图片，增加节点
        /// </summary>
        private void lstImages_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBox lstBox = (ListBox)sender;
            // A double-click whose original source is the ScrollViewer itself, rather than a tile,
            // is ignored even when an item is still selected.
            if (lstBox.SelectedItem != null && e.OriginalSource.GetType() != typeof(ScrollViewer))
            {
                // Uses the thumbnail path, so an mp3 item places the audio placeholder picture set
                // in LoadResouces, not the sound file.
                QImageNode imgNode = new QImageNode((lstBox.SelectedItem as QRImage).ThumbnailPath);
                this.MainQCanvas.Nodes.Add(imgNode);
            }
        }

        /// <summary>
        /// 实时搜索资源
        /// </summary>
        private void txtSearch_KeyUp(object sender, KeyEventArgs e)
        {
            ArrayList searched = new ArrayList();
            // Runs on every key release over the full allResources list. Matching is
            // case-sensitive, and an empty box matches every item, which restores the full list.
            string searchText = txtSearch.Text.Trim();

            foreach (ResourceData data in allResources)
            {
                if (data.Title.Substring(data.Title.LastIndexOf('\\') + 1).Contains(searchText))
                {
                    searched.Add(data);
                }
            }
            // The full count is always at least the number of matches, so all matches fit on page
            // 0.
            pageCount = allResources.Count;
            LoadResouces(0, searched);
        }

        /// <summary>
        /// 打开菜单管理器
        /// </summary>
        private void btnManager_Click(object sender, RoutedEventArgs e)
        {
            menuManager.IsOpen = true;
        }

        #endregion

        #region 其它辅助函数

        /// <summary>
        /// 隐藏btnManager的系统菜单
        /// </summary>
        private void btnManager_Initialized(object sender, EventArgs e)
        {
            // Clears the button's own context menu, so the manager menu opens only through the
            // click handler.
            btnManager.ContextMenu = null;
        }

        /// <summary>
        /// 绑定资源类别
        /// </summary>
        private void BindResourceCategory()
        {
            // With the handler attached, setting SelectedIndex to 0 raises SelectionChanged and
            // reloads the first category. Callers that want to keep the current listing detach the
            // handler first.
            cmb_GalleryType.ItemsSource = ResourceCategory.LoadAllCategoryData(); //读入资源资源类别
            cmb_GalleryType.SelectedValuePath = "ID";
            cmb_GalleryType.DisplayMemberPath = "Name";
            cmb_GalleryType.SelectedIndex = 0;
        }
        #endregion
        /// <summary>
        /// Subscribed by folder loads and unsubscribed by category selection. It rescans the whole
        /// watched folder before waiting for the new file to be released, recursing only when the
        /// watched folder is the startup FolderPath.
        /// </summary>
        void fWatcher_Created(object sender, FileSystemEventArgs e)
        {
            // This runs on a watcher thread; allResources is replaced on the UI thread below.
            ArrayList tempResource = GetAllFilesByFolder(fWatcher.Path, "*.jpg|*.jpeg|*.png|*.gif|*.bmp" +
                                "|" + "*.wav|*.mp3|*.wma" + "|" + "*.mp4|*.rmvb|*.mov" +
                                "|*.swf", fWatcher.Path == FolderPath);
            //判断文件是否正在被使用，如果在被使用，读取此文件会出现异常
            while (!IsReady(e.FullPath))
            {
                // If the file disappears while still locked, the wait ends without refreshing the
                // list.
                if (!File.Exists(e.FullPath))
                {
                    return;
                }
                // Checks once a second, blocking this thread, until the file can be opened
                // exclusively.
                Thread.Sleep(1000);
            }

            // allResources and the tiles are changed only on the Dispatcher thread. Background
            // priority lets pending input and rendering run first.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new Action(() =>
                {
                    allResources.Clear();
                    allResources.AddRange(tempResource);
                    pageCount = allResources.Count;
                    LoadResouces(0, allResources);
                }));
        }
        bool IsReady(String filename)
        {
            // If the file can be opened for exclusive access it means that the file
            // is no longer locked by another process.
            FileInfo file = new FileInfo(filename);
            FileStream stream = null;
            try
            {
                // FileShare.None fails while any other handle is open. FileNotFoundException
                // derives from IOException, so a missing file also returns false.
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return false;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            return true;
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Dispatches on the menu item's name. Several names are recognised but do nothing.
            switch ((sender as MenuItem).Name)
            {
                case "menuItemManager":
                    ResourceManager();
                    break;
                case "menuItemMediaTypes":
                    break;
                case "menuItemImport":
                    OpenResourcePackage();
                    break;
                case "menuItemExport":
                    ExportResource();
                    break;
                case "menuItemPicture":
                    break;
                case "menuItemMovies":
                    break;
                case "menuItemSounds":
                    break;
                case "menuItemMyFolder":
                    OpenFolderDialog();
                    break;
                case "menuItemDownload":
                    break;
                default:
                    break;
            }
        }

        private void ResourceManager()
        {
            ManageResource mr = new ManageResource();
            // Handlers are attached before the modal ShowDialog, so they fire while the manager
            // window is open.
            mr.CategoryChanging += windowMR_CategoryChanging;
            mr.CategoryChanged += windowMR_CategoryChanged;
            mr.ShowDialog();
        }

        /// <summary>
        /// 导入资源数据包
        /// </summary>
        private void OpenResourcePackage()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "Zalverex Resources Package (*.qrp)|*.qrp";

            if (dlg.ShowDialog() == true && System.IO.Path.GetExtension(dlg.FileName).ToLower() == ".qrp")
            {
                // Every import extracts into this same folder under the system temp path.
                string tempPath = System.IO.Path.GetTempPath() + "Zalverex-Resource-Package";

                ///如果临时资源包存在，则删除并创建新文件夹
                try
                {
                    // A folder left by an earlier import is deleted and recreated. Errors here are
                    // ignored, and extraction still goes ahead.
                    if (Directory.Exists(tempPath))
                    {
                        Directory.Delete(tempPath, true);
                        Directory.CreateDirectory(tempPath);
                    }
                }
                catch { }

                ZipHelper.UnZipFile(dlg.FileName, tempPath, false);
                XDocument xdSysRes;
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // DTDs are ignored and no resolver is set, so reading the index pulls in no
                // external content.
                readerSettings.DtdProcessing = DtdProcessing.Ignore;
                readerSettings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(tempPath + @"\ResourcesIndex.xml", readerSettings))
                {
                    xdSysRes = XDocument.Load(reader);
                }
                // The root element needs a Name attribute. "resources" in any letter case marks a
                // system package, and any other name a custom package that goes to the import
                // window. For example, Pack1.qrp gives the default package name "Pack1".
                if (xdSysRes.Root.Attribute("Name").Value.ToLower() != "resources")
                {
                    ImportResource wndImpRes = new ImportResource();
                    wndImpRes.ZipPath = tempPath;
                    wndImpRes.XDoc = xdSysRes;
                    wndImpRes.DefaultPackageName = System.IO.Path.GetFileNameWithoutExtension(dlg.FileName);
                    wndImpRes.ShowDialog();

                    //更新界面资源列表
                    cmb_GalleryType.SelectionChanged -= cmb_GalleryType_SelectionChanged;
                    // Rebinding with the handler detached refreshes the categories without
                    // reloading tiles.
                    BindResourceCategory();
                    cmb_GalleryType.SelectionChanged += cmb_GalleryType_SelectionChanged;
                }
                else
                {
                    ResourceImpAndExp impAndExp = new ResourceImpAndExp(dlg.FileName);
                    // On success the categories are rebound in the same way. On failure only a
                    // warning is shown.
                    if (impAndExp.ImportSysResource(xdSysRes, tempPath))//导入系统资源数据包
                    {
                        QMessageBox.Show("Import successfully", "Information",
                                                         MessageBoxButton.OK, MessageBoxImage.Information);
                        //更新界面资源列表
                        cmb_GalleryType.SelectionChanged -= cmb_GalleryType_SelectionChanged;
                        BindResourceCategory();
                        cmb_GalleryType.SelectionChanged += cmb_GalleryType_SelectionChanged;
                    }
                    else
                    {
                        QMessageBox.Show("Import failed ", "Warning",
                                                         MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// 导出资源数据包
        /// </summary>
        private void ExportResource()
        {
            ExportResource wndExp = new ExportResource();
            wndExp.ShowDialog();
        }

        private void windowMR_CategoryChanging(object sender, EventArgs e)
        {
            // The list stays empty after the manager closes, because CategoryChanged rebinds
            // categories with the selection handler detached and so reloads no tiles.
            lstImages.Items.Clear();
        }

        private void windowMR_CategoryChanged(object sender, EventArgs e)
        {
            //删除重新绑定资源分类
            cmb_GalleryType.SelectionChanged -= cmb_GalleryType_SelectionChanged;
            // Repeats the steps of BindResourceCategory, here with the selection handler detached.
            cmb_GalleryType.ItemsSource = ResourceCategory.LoadAllCategoryData(); //读入资源资源类别
            cmb_GalleryType.SelectedValuePath = "ID";
            cmb_GalleryType.DisplayMemberPath = "Name";
            cmb_GalleryType.SelectedIndex = 0;
            cmb_GalleryType.SelectionChanged += cmb_GalleryType_SelectionChanged;
        }
    }
}
