/*
 * Shows one media resource as a thumbnail tile. Its context menu can add the resource to a
 * library, delete it from an XML index, or insert it onto a drawing canvas. The creator sets the
 * string and flag properties and then calls IniData, which loads the thumbnail and trims the menu
 * according to ShowSystemResourceMenu. Item_Click routes menu clicks by item name. Deletion uses
 * IsDelete to choose between absolute paths with the customer index and paths relative to
 * Demo_Material\Resources with the system index. Inserting walks up the visual tree to the hosting
 * QResource to reach its canvas.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Xml;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Zalverex.JalteVio.Common;
using System.Xml.Linq;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// QRImage.xaml 的交互逻辑
    /// </summary>
    public partial class QRImage : UserControl
    {
        public string Id
        {
            get { return this._id; }
            set { this._id = value; }
        }
        /// <summary>
        /// 图像地址
        /// </summary>
        public string ImageSource
        {
            get { return this._imageSource; }
            set { this._imageSource = value; }
        }

        /// <summary>
        /// 图像下的文本
        /// </summary>
        public string ImageText
        {
            get { return this._imageText; }
            set { this._imageText = value; }
        }

        /// <summary>
        /// 鼠标悬停此图像上出现的文字
        /// </summary>
        public string ImageToolTip
        {
            get { return this._tooltip; }
            set { this._tooltip = value; }
        }

        /// <summary>
        /// 加载后的缩略图地址
        /// </summary>
        public string ThumbnailPath
        {
            get { return this._thumbnailPath; }
            set { this._thumbnailPath = value; }
        }

        /// <summary>
        /// 媒体资源标签属性
        /// </summary>
        public string Keywords
        {
            get { return this._keywords; }
            set { this._keywords = value; }
        }

        /// <summary>
        /// 是否显示资源右键菜单
        /// </summary>
        public bool ShowSystemResourceMenu
        {
            get { return this._showSystemResourceMenu; }
            set { this._showSystemResourceMenu = value; }
        }

        /// <summary>
        /// 是否删除
        /// </summary>
        public bool IsDelete
        {
            get { return this._isDelete; }
            set { this._isDelete = value; }
        }

        /// <summary>
        /// 设置小图片宽度
        /// </summary>
        public double ImageWidth
        {
            // Reads and writes the imgSource element, so this and ImageHeight work only after
            // InitializeComponent has created it.
            get { return this.imgSource.Width; }
            set { this.imgSource.Width = value; }
        }


        /// <summary>
        /// 设置小图片高度
        /// </summary>
        public double ImageHeight
        {
            get { return this.imgSource.Height; }
            set { this.imgSource.Height = value; }
        }

        /// <summary>
        /// These backing fields raise no change notification, and none of them affects the display
        /// until IniData runs.
        /// </summary>
        private string _id;
        private string _imageSource;
        private string _imageText;
        private string _tooltip;
        private string _thumbnailPath;
        private string _keywords;//媒体资源标签属性
        private bool _showSystemResourceMenu;//是否显示资源右键菜单
        /// <summary>
        /// True for customer or browsed resources, whose paths are absolute. False for system
        /// resources, whose paths are relative to Demo_Material\Resources.
        /// </summary>
        private bool _isDelete; //是否删除文件，存储路径不同

        public QRImage()
        {
            InitializeComponent();
            // Has to follow InitializeComponent because ImageWidth writes to imgSource. Callers
            // may override the 105 default, as QResource does with 80.
            this.ImageWidth = 105;
        }

        /// <summary>
        /// Chains to the default constructor so the XAML parts exist before the fields are set.
        /// ThumbnailPath still has to be set before IniData.
        /// </summary>
        public QRImage(string _imageSource, string _imageText, string _tooltip)
            : this()
        {
            this._imageSource = _imageSource;
            this._imageText = _imageText;
            this._tooltip = _tooltip;
        }

        #region 初如化
        public void IniData()
        {
            // With OnLoad the whole image is read into memory at EndInit, so the tile does not
            // keep the thumbnail file open afterwards. The Uri constructor throws if the thumbnail
            // path is null.
            BitmapImage thumbnail = new BitmapImage();
            thumbnail.BeginInit();
            thumbnail.UriSource = new Uri(this._thumbnailPath, UriKind.RelativeOrAbsolute);
            thumbnail.CacheOption = BitmapCacheOption.OnLoad;
            thumbnail.EndInit();
            this.imgSource.Source = thumbnail;
            this.imgSource.ToolTip = this._tooltip;
            // When the resource menu is shown, only the add item is removed. Otherwise delete,
            // edit, rename, add and both separators are removed, leaving the other items defined
            // in the XAML. The removal lasts for the life of this control.
            if (this._showSystemResourceMenu)
            {
                this.menu.ContextMenu.Items.Remove(this.menuItemAdd);
            }
            else
            {
                this.menu.ContextMenu.Items.Remove(this.menuItemDelete);
                this.menu.ContextMenu.Items.Remove(this.menuItemEdit);
                this.menu.ContextMenu.Items.Remove(this.menuItemRename);
                this.menu.ContextMenu.Items.Remove(this.sep1);
                this.menu.ContextMenu.Items.Remove(this.sep2);
                this.menu.ContextMenu.Items.Remove(this.menuItemAdd);
            }

        }
        #endregion
        /// <summary>
        /// 点击资源右键菜单，添加、编辑等
        /// </summary>
        private void Item_Click(object sender, RoutedEventArgs e)
        {
            // Dispatches on the clicked item's Name, so these strings must match the names given
            // in the XAML. Edit and rename are recognised but do nothing.
            switch ((sender as MenuItem).Name)
            {
                case "menuItemAdd":
                    AddToLibrary(_imageText, _thumbnailPath, _imageSource);
                    break;
                case "menuItemDelete":
                    DeleteFromLibrary();
                    break;
                case "menuItemEdit":
                    break;
                case "menuItemInsert":
                    InsertToPage();
                    break;
                case "menuItemRename":
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 添加到库
        /// </summary>
        private void AddToLibrary(string fileName, string thumbnailPath, string filePath)
        {
            AddResource wndAddResource = new AddResource(fileName, thumbnailPath, filePath);           
            wndAddResource.ShowDialog();           
        }
        /// <summary>
        /// 从库中删除
        /// </summary>
        private void DeleteFromLibrary()
        {
            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver stops the index load from fetching external DTDs or entities.
            xmlDoc.XmlResolver = null;
            string savedFilePath;

            //删除.xml记录并删除资源文件
            if (_isDelete)
            {
                // Failures such as a missing or locked file are swallowed, so the index entry
                // below is still removed.
                try
                {
                    File.Delete(this._imageSource);
                    File.Delete(this._thumbnailPath);
                }
                catch (Exception ex) { }

                savedFilePath = JalteVioCommon.CustomerResourceFilePath;
            }
            else 
            {
                try
                {
                    // The base directory is concatenated and then combined with the stored
                    // relative path, the same way the category loader in QResource builds these
                    // paths.
                    File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory + @"Demo_Material\Resources\", this._imageSource));
                    File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory + @"Demo_Material\Resources\", this._thumbnailPath));
                }
                catch (Exception ex) { }

                savedFilePath = AppDomain.CurrentDomain.BaseDirectory + @"Demo_Material\Resources\SystemResourcesIndex.xml";
            }
            
            xmlDoc.Load(savedFilePath);

            // Every direct child of the root whose Id attribute equals this tile's id is removed,
            // and then the whole document is written back to the same file.
            foreach (XmlElement item in xmlDoc.DocumentElement.ChildNodes)
            {
                if (item.GetAttribute("Id") == _id)
                {
                    item.ParentNode.RemoveChild(item);
                }
            }

            xmlDoc.Save(savedFilePath);
        }
        /// <summary>
        /// 编辑资源
        /// </summary>
        private void EditResource()
        {
        }

        /// <summary>
        /// 插入到页面
        /// </summary>
        private void InsertToPage()
        {
            // Builds the node from the full ImageSource, whereas a double-click in QResource uses
            // ThumbnailPath. This needs a QResource ancestor, found starting from Parent, whose
            // MainQCanvas has been set.
            QImageNode imgNode = new QImageNode(this.ImageSource);
            ((GetAncestorByType(this.Parent, typeof(QResource)) as QResource).MainQCanvas).Nodes.Add(imgNode);
        }

        /// <summary>
        /// 重命名
        /// </summary>
        private void RenameResource()
        {
        }

        //查找该用户控件的父用户控件QResource，以便调用其中方法
        public static DependencyObject GetAncestorByType(DependencyObject element, Type type)
        {
            if (element == null)
            {
                return null;
            }
            // Compares exact runtime types, so a subclass of the requested type does not match.
            // The recursion returns null once it passes the root of the visual tree.
            if (element.GetType() == type)
            {
                return element;
            }
            return GetAncestorByType((DependencyObject)VisualTreeHelper.GetParent(element), type);
        }
    }
}
