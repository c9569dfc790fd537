/*
 * Image-based node standing for one media resource file or folder, with display names translated
 * between English and Russian. FileUtility decides a node's resource type from its path. Image
 * files are decoded to a 76 by 80 thumbnail, other elements show a fixed icon, and folders can
 * fill Children with one node per filtered file. Once a non-image node of known type is loaded
 * into the visual tree, it gets a ResoureAdorner badge. The language setting read through
 * SettingService controls both the name translation and whether image names in the demo resources
 * folder are shown.
 */
namespace Zalverex.JalteVio.Controls
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Zalverex.JalteVio.Common;
    using System.Windows.Input;

    #endregion
    [Serializable]
    public class ResourceNode : Image, IResourceNode, IVisible, INotifyPropertyChanged
    {
        #region 国际化接口
          
        /// <summary>
        /// Name maps filled by the static constructor: the Russian map turns English category names
        /// into Russian, and the English map turns those same Russian names back.
        /// </summary>
        public static Dictionary<string, string> RussianLanguageDict = new Dictionary<string, string>();
        public static Dictionary<string, string> EnglishLanguageDict = new Dictionary<string, string>();
        static ResourceNode()
        {
            // Dictionary.Add throws on a duplicate key, so each name may appear only once per map.
            RussianLanguageDict.Clear();
            RussianLanguageDict.Add("Arrow", "Стрелки");
            RussianLanguageDict.Add("Emoticons", "Эмодзи");
            RussianLanguageDict.Add("Math Symbols", "Математические символы");
            RussianLanguageDict.Add("Music Notes", "Музыкальные символы");
            RussianLanguageDict.Add("Mustache", "Усы");
            RussianLanguageDict.Add("Numbers", "Цифры");
            RussianLanguageDict.Add("Sale", "Ярлыки");
            RussianLanguageDict.Add("Thought Bubbles", "Баблы для текста");
            RussianLanguageDict.Add("Warning", "Баблы взрыва");
            RussianLanguageDict.Add("Weather", "Погода");

            EnglishLanguageDict.Add("Стрелки", "Arrow");
            EnglishLanguageDict.Add("Эмодзи", "Emoticons");
            EnglishLanguageDict.Add("Математические символы", "Math Symbols");
            EnglishLanguageDict.Add("Музыкальные символы", "Music Notes");
            EnglishLanguageDict.Add("Усы", "Mustache");
            EnglishLanguageDict.Add("Цифры", "Numbers");
            EnglishLanguageDict.Add("Ярлыки", "Sale");
            EnglishLanguageDict.Add("Баблы для текста", "Thought Bubbles");
            EnglishLanguageDict.Add("Баблы взрыва", "Warning");
            EnglishLanguageDict.Add("Погода", "Weather");
        }
        /// <summary>
        /// Under the Russian setting, English names such as Arrow become their Russian form; under
        /// any other setting, those Russian names are turned back into English. A name in neither
        /// map, such as a plain file name, is returned unchanged.
        /// </summary>
        public string GetResString(string strEnglish)
        {
            string language=SettingService.Get("General", "Language","English");
            bool isRussian = false;
            if (language == "Russian")
            {
                isRussian = true;
            }
            if (isRussian == true)
            {
                if (RussianLanguageDict.ContainsKey(strEnglish))
                    return RussianLanguageDict[strEnglish];
                else
                    return strEnglish;
            }
            else
            {
                if (EnglishLanguageDict.ContainsKey(strEnglish))
                    return EnglishLanguageDict[strEnglish];
                else
                    return strEnglish;
            }
        }
        #endregion
        
        //屏蔽文件夹无法清晰显示名称
        private bool CanShowName(string folder)
        {
            // Returns false only when the language is Russian and the folder sits directly under
            // Demo_Material\Resources in the application directory; any other folder, a root
            // included, keeps its names.
            string language = SettingService.Get("General", "Language", "English");
            if (language != "Russian")
                return true;
            DirectoryInfo info = new DirectoryInfo(folder);
            if (info.Parent == null)
                return true;
            string parentDirectory = info.Parent.FullName;
            // The parent's FullName is matched to this path by exact, case-sensitive string
            // equality.
            string resourceDirectory = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Demo_Material\\Resources");
            if (parentDirectory.Equals(resourceDirectory))
                return false;
            return true;
        }
        #region Private Variable

        /// <summary>
        /// Created by InitFolderNodeDataSource on first use; stays null for nodes that never load
        /// children.
        /// </summary>
        private ObservableCollection<ResourceNode> _children;
        private string _resourcefile = string.Empty;
        private string _nodeName = string.Empty;
        private NodeType _relnodetype = NodeType.Unknown;
        private ResourceType _relresourcetype = ResourceType.Unknown;
        #endregion

        #region Construct and Variable
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceNode"/> class.
        /// </summary>
        public ResourceNode()
        {
        }

        /// <summary>
        /// Builds a 76 by 80 node. Folders show displayImage and, when asked, load their files as
        /// children. Image elements decode the file itself and ignore displayImage, which may then
        /// be null. Other elements show displayImage.
        /// </summary>
        public ResourceNode(string file, string displayImage, NodeType type, bool bLoadChildren = false)
        {
            this.Width = 76;
            this.Height = 80;
            this.Stretch = Stretch.Fill;
            this.SetValue(Stylus.IsPressAndHoldEnabledProperty, false);
            _resourcefile = file;
            // The name is the last path part, passed through GetResString so category folder names
            // follow the language.
            _nodeName = this.GetResString(System.IO.Path.GetFileName(file));
            _relnodetype = type;
            ResourceType res = FileUtility.GetResourceType(file);
            _relresourcetype = res;
            if (type == NodeType.Folder)
            {
                BitmapImage bitmapimage = null;
                bitmapimage = new BitmapImage(new Uri(displayImage, UriKind.RelativeOrAbsolute));
                this.Source = bitmapimage;
                if (bLoadChildren)
                {
                    InitFolderNodeDataSource(file);
                }
            }
            else
            {
                BitmapImage bitmapimage = null;
                try
                {
                    if (_relresourcetype == ResourceType.Image)
                    {
                        bitmapimage = new BitmapImage();
                        bitmapimage.BeginInit();
                        // OnLoad reads the whole image at EndInit. The decode sizes come from the
                        // 76 by 80 set above, so only a bitmap of that size is kept.
                        bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapimage.UriSource = new Uri(_resourcefile, UriKind.RelativeOrAbsolute);
                        bitmapimage.DecodePixelWidth = (int)this.Width;//设置显示时候显示分辨率大小
                        bitmapimage.DecodePixelHeight = (int)this.Height;
                        bitmapimage.EndInit();
                    }
                    else
                    {
                        bitmapimage = new BitmapImage(new Uri(displayImage, UriKind.RelativeOrAbsolute));
                    }
                    this.Source = bitmapimage;
                }
                catch
                {
                    throw;
                }

            }

            //给节点设置标签
            this.ToolTip = ResourceName;
            // The badge is added on Loaded because an adorner layer can only be found once the
            // element is inside a visual tree.
            this.Loaded += new RoutedEventHandler(ResourceNode_Loaded);
        }

        /// <summary>
        /// Builds an element node from a bitmap that is already loaded. The name is the raw file
        /// name without translation, and bLoadChildren treats file as a folder to list.
        /// </summary>
        public ResourceNode(string file, BitmapImage bitmapImage, bool bLoadChildren = false)
        {
            this.Width = 76;
            this.Height = 80;
            this.Stretch = Stretch.Fill;
            this.SetValue(Stylus.IsPressAndHoldEnabledProperty, false);
            _resourcefile = file;
            _nodeName = System.IO.Path.GetFileName(file);
            _relnodetype = NodeType.Element;
            ResourceType res = FileUtility.GetResourceType(file);
            _relresourcetype = res;
            if (bLoadChildren)
            {
                InitFolderNodeDataSource(file);
            }
            this.Source = bitmapImage;
            this.ToolTip = ResourceName;
            this.Loaded += new RoutedEventHandler(ResourceNode_Loaded);
        }

        private void ResourceNode_Loaded(object sender, RoutedEventArgs e)
        {

            // Images get no badge; video, flash, audio and other known types get a ResoureAdorner,
            // which shows an image only for video and flash.
            if (_relresourcetype != ResourceType.Image && _relresourcetype != ResourceType.Unknown)
            {
                new ResoureAdorner(this, this._relresourcetype);
            }
        }

        #endregion

        #region IResourceNode

        public string ResourceFile
        {
            get
            {
                return this._resourcefile;
            }
            set
            {
                this._resourcefile = value;
            }
        }

        public string ResourceName
        {
            get
            {
                return this._nodeName;
            }
            set
            {
                this._nodeName = value;
                // Only ResourceName raises PropertyChanged; the other setters just store the
                // value.
                this.OnPropertyChanged("ResourceName");
            }
        }

        public ResourceType RelResourceType
        {
            get
            {
                return _relresourcetype;
            }
            set
            {
                _relresourcetype = value;
            }
        }

        public NodeType RelNodeType
        {
            get
            {
                return _relnodetype;
            }
            set
            {
                _relnodetype = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

        }

        public ObservableCollection<ResourceNode> Children
        {
            get
            {
                return _children;
            }
            set
            {
                if (this._children != value)
                {
                    _children = value;
                }
            }
        }
        #endregion
        /// <summary>
        /// Explicit implementation, reached only through an IVisible reference; it is a plain
        /// stored flag.
        /// </summary>
        bool IVisible.IsVisible
        {
            get;
            set;
        }

        /// <summary>
        /// Creates Children if needed, then appends one node for each top-level file that
        /// FileUtility.FilterFile keeps; subfolders are not listed. Images get their own thumbnail,
        /// video and flash share one icon, and audio uses another. Existing children are kept, and
        /// a null or empty folder leaves Children created but unchanged.
        /// </summary>
        public void InitFolderNodeDataSource(string folder)
        {
            if (_children == null)
            {
                _children = new ObservableCollection<ResourceNode>();
            }

            if (!string.IsNullOrEmpty(folder))
            {
                string[] resFiles = FileUtility.FilterFile(Directory.GetFiles(folder));
                bool bShowName = CanShowName(folder);
                foreach (string resFile in resFiles)
                {
                    ResourceNode resNode = null;
                    ResourceType res = FileUtility.GetResourceType(resFile);
                    if (res == ResourceType.Image)
                    {
                        resNode = new ResourceNode(resFile, null, NodeType.Element);
                        if (!bShowName)
                        {
                            // In the Russian demo resources folder the image name is blanked. The
                            // child's tooltip was already set from its name in its constructor, so
                            // the tooltip keeps the file name.
                            resNode._nodeName = "";
                        }
                    }
                    else if (res == ResourceType.Video || res == ResourceType.Flash)
                    {
                        resNode = new ResourceNode(resFile, @"/Resources/Images/ResImage/video.png", NodeType.Element);
                    }
                    else if (res == ResourceType.Audio)
                    {
                        resNode = new ResourceNode(resFile, @"/Resources/Images/ResImage/audio.png", NodeType.Element);
                    }
                    Children.Add(resNode);
                }
            }
        }

        /// <summary>
        /// The object parameter matches a parameterized thread start signature. The listing runs on
        /// the node's Dispatcher thread because it creates UI elements, and Invoke waits until it
        /// finishes.
        /// </summary>
        public void initThreadFunction(object folder)
        {
            string strFolder = (string)folder;
            this.Dispatcher.Invoke(new Action(() => InitFolderNodeDataSource(strFolder)));
        }
    }
}
