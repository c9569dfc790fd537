/*
 * Holds the data for one entry in an image preview list: the file path, a selection flag, layout
 * sizes, a display name cut to 12 characters, and a thumbnail. LoadThumbnail decodes the file at
 * Path to ImageWidth by ImageHeight pixels and stores the result in Thumbnail. Path and both image
 * sizes must be set before calling it, otherwise it returns without loading anything.
 */
using System.Windows.Media.Imaging;

namespace Zalverex.QCamera.Main
{

    /// <summary>
    /// 图片项
    /// 图片预览界面每一个图片项的数据对象
    /// 本类定义组成图片项的主要数据项，
    /// 并提供生成缩略图的方法
    /// </summary>
    public class ImageItem
    {
        /// <summary>
        /// 本项图片的路径
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// 是否被选中标志
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// 本项目的缩略图对象
        /// </summary>
        public BitmapImage PicBitmapImage { get; set; }


        /// <summary>
        /// 截取文件名超过几个字符
        /// </summary>
        private string SetStringLength(string text, int leng)
        {
            // Longer text keeps its first leng characters plus an ellipsis. For example,
            // holiday_photo_01.jpg with leng 12 becomes holiday_phot... A null text would throw
            // here, so ItemName checks Path before calling.
            if (text.Length > leng)
            {
                text = text.Substring(0, leng) + "...";
                return text;
            }
            else
                return text;
            
        }

        /// <summary>
        /// 获取文件的文件名
        /// </summary>
        private static string GetFileName(string fileName)
        {
            //如果File为空
            if (fileName == null || fileName == "") return "";

            // With no backslash, LastIndexOf gives -1 and +1 makes it 0, so the whole string is
            // returned. For dir\a.jpg the result is a.jpg.
            return fileName.Substring(fileName.LastIndexOf("\\") + 1);
        }

        /// <summary>
        /// 获取文件扩展名
        /// </summary>
        private static string GetEndFile(string fileName)
        {
            return fileName.Substring(fileName.LastIndexOf(".") + 1);
        }

        /// <summary>
        /// 获取文件名不要后缀
        /// </summary>
        private static string GetFileNameEx(string fileName)
        {
            try
            {
                // For dir\photo.jpg, the name is photo.jpg and the extension jpg is found at index
                // 6, so the length is 6 - 1 = 5 and the result is photo. For a name without a dot
                // the length comes out negative, Substring throws, and the catch returns an empty
                // string.
                return GetFileName(fileName).Substring(0, GetFileName(fileName).LastIndexOf(GetEndFile(fileName)) - 1);
            }
            catch
            {
                return "";
            }
        }

        #region 属性定义
        /// <summary>
        /// 获取图片缩略图
        /// </summary>
        public BitmapImage Thumbnail { get; set; }

        /// <summary>
        /// 人工制定本项图片文件名
        /// </summary>
        public string ItemName 
        {
            get
            {

                if (!string.IsNullOrEmpty(Path))
                {
                    return SetStringLength(GetFileName(this.Path), 12);
                }
                else
                {
                    return "";
                }
            }
        }

        public int ItemWidth { get; set; }

        public int ItemHeight { get; set; }

        public int ImageWidth { get; set; }
        public int ImageHeight { get; set; }
        public int TextHeight { get; set; }

        public System.Windows.Media.Stretch StrethMethod { get; set; }


        #endregion
        public void LoadThumbnail()
        {
            // Without a path or with a zero size, nothing is decoded and Thumbnail keeps its
            // previous value.
            if (string.IsNullOrEmpty(this.Path)) return;

            if (this.ImageWidth == 0 || this.ImageHeight == 0) return;

            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // Because both decode sizes are set, the image is scaled to exactly these dimensions
            // and its aspect ratio is not kept.
            image.DecodePixelWidth = this.ImageWidth;
            image.DecodePixelHeight = this.ImageHeight;
            // A relative path is rejected by the Uri constructor with a UriFormatException.
            image.UriSource = new System.Uri(this.Path);
            // OnLoad reads the whole file during EndInit, so the file is not held open afterwards.
            image.CacheOption = BitmapCacheOption.OnLoad;

            image.EndInit();
            // A frozen bitmap is read-only and can be used from threads other than the one that
            // created it.
            image.Freeze();
            this.Thumbnail = image;
        }
    }
}
