/*
 * Diagram node that shows a still or animated image and can delete itself. Setting ImageFile
 * decides whether the file is an animated GIF, using both the extension and a header check, and
 * then loads either a System.Drawing bitmap into AnimatedBitmap or a WPF BitmapImage into Source;
 * load errors are logged, not thrown. The file constructor sizes the node from whichever image was
 * loaded and keeps its aspect ratio. Saving and loading go through FileUtility's shared media
 * folder, the same way as the audio node.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Serialization;
using MindFusion.Diagramming.Wpf;
using Zalverex.JalteVio.Common;
using System.IO;
using System.Drawing;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// 图像节点
    /// </summary>
    [TemplatePart(Name = PART_IMAGE, Type = typeof(AnimatedImage))]
    [TemplatePart(Name = PART_DeleteSelf, Type = typeof(Button))]
    public class QImageNode : TemplatedNode,InplaceEditable
    {
        private const string PART_IMAGE = "PART_Image";
        private const string PART_DeleteSelf = "PART_DeleteSelf";

        private AnimatedImage _animateImage;
        private Button btnDeleteSelf; //删除按钮  

        private string imageFile;

        /// <summary>
        /// 节点在编辑时使用的矩形
        /// </summary>
        /// <param name="mousePosition"></param>
        /// <returns></returns>
        public Rect GetEditRect(System.Windows.Point mousePosition)
        {
            Rect editRect = new Rect(mousePosition, new System.Windows.Size(0, 0));
            return editRect;
        }

        static QImageNode()
         {
             DefaultStyleKeyProperty.OverrideMetadata(typeof(QImageNode), new FrameworkPropertyMetadata(typeof(QImageNode)));
         }

        /// <summary>
        /// Both template parts are required; a missing delete button or image part throws
        /// NullReferenceException here, and the delete button is checked first.
        /// </summary>
        public QImageNode()
        {  
            _animateImage = this.FindFirstVisualChild<AnimatedImage>(PART_IMAGE);
            btnDeleteSelf = this.FindFirstVisualChild<Button>(PART_DeleteSelf);
            if (btnDeleteSelf == null)
            {
                throw new NullReferenceException(PART_DeleteSelf);
            }
            btnDeleteSelf.Click += btnDeleteSelf_Click;
            if (_animateImage == null)
            {
                throw new NullReferenceException("_animateImage");
            }
            HandlesStyle = HandlesStyle.Resize;
        }

        public QImageNode(string imageFile): this()
        {
            ImageFile = imageFile; 

            // 100×100 is used when no image ended up loaded, for example when loading failed and
            // was only logged.
            double width = 100;
            double height = 100;
            if (IsGif)
            {
                if (_animateImage.AnimatedBitmap != null)
                {
                    // The size comes from the bitmap that matches the load path ImageFile chose,
                    // either AnimatedBitmap or Source.
                    Common.SetRect(_animateImage.AnimatedBitmap.Width, _animateImage.AnimatedBitmap.Height, out width, out height);
                }
            }
            else
            {
                if (_animateImage.Source != null)
                {
                    Common.SetRect(_animateImage.Source.Width, _animateImage.Source.Height, out width, out height);
                }
            }
            SetBounds(new Rect(350, 150, width, height));
            // Set after the bounds so that later resizes keep the image's proportions.
            Constraints.KeepRatio = true;
        }

        public string ImageFile
        {
            get { return imageFile; }
            set
            {
                imageFile = value;

                // A GIF needs both a ".gif" extension and GIF header bytes; a ".gif" file whose
                // header fails the check goes through the BitmapImage path instead.
                if ((Path.GetExtension(imageFile).Equals(".gif", StringComparison.CurrentCultureIgnoreCase)) &&
                    (FileUtility.IsGif(imageFile)))
                {
                    IsGif = true;
                }
                else
                {
                    IsGif = false;
                }

                InitAnimateImageSource();
            }
        }
        public bool IsGif { get; private set; }

        private void InitAnimateImageSource()
        {
            try
            {
                if (IsGif)
                {
                    // Image.FromFile keeps the file open for as long as the bitmap exists.
                    _animateImage.AnimatedBitmap = (Bitmap)(System.Drawing.Image.FromFile(ImageFile));
                }
                else
                {
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(ImageFile, UriKind.RelativeOrAbsolute);
                    // OnLoad reads the whole image at EndInit, so the file is not held open
                    // afterwards.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.EndInit();
                    _animateImage.Source = bitmap;
                    _animateImage.Stretch = System.Windows.Media.Stretch.Fill;
                }
            }
            catch (System.Exception ex)
            {
                // Only the stack trace is logged; the node keeps whatever image it showed before,
                // or none.
                LogService.Error(ex.StackTrace);
            }
        }

        public bool IsMirrored { get; private set; } 
        /// <summary>
        /// Each call toggles a horizontal flip: the first applies an x-scale of −1 and the second
        /// restores the identity matrix.
        /// </summary>
        public void Mirror()
        {
            if (!IsMirrored)
            {
                this.LayoutTransform = new MatrixTransform(-1, 0, 0, 1, 0, 0);
            }
            else
            {
                this.LayoutTransform = new MatrixTransform(1, 0, 0, 1, 0, 0);
            }
            IsMirrored = !IsMirrored;
        }

        /// <summary>
        /// Raises Click on the delete button so that deletion runs through the same handler as a
        /// user click; nothing happens when the button is null.
        /// </summary>
        public void DoDelete()
        {
            if (btnDeleteSelf != null)
            {
                RoutedEventArgs evt = new RoutedEventArgs(Button.ClickEvent);
                btnDeleteSelf.RaiseEvent(evt);
            }
        }

        private void btnDeleteSelf_Click(object sender, RoutedEventArgs e)
        {
            Parent.Nodes.Remove(this);
        }

        /// <summary>
        /// 隐藏删除按钮,选中时候调用
        /// </summary>
        public void HideDeleteButton()
        {
            btnDeleteSelf.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 显示删除按钮，
        /// </summary>
        public void ShowDeleteButton()
        {
            btnDeleteSelf.Visibility = Visibility.Visible;
        }

#region XML 序列化
        protected override void SaveToXml(XmlElement xmlElement, XmlPersistContext context)
        {
            // The copy happens before the base data is written, and the returned name is saved
            // under "FileName".
            string objectName = FileUtility.CopyObjectToMedia(ImageFile);
            base.SaveToXml(xmlElement, context);
            context.WriteString(objectName, "FileName", xmlElement);
        }

        protected override void LoadFromXml(XmlElement xmlElement, XmlPersistContext context)
        {
            // Also resets FileUtility's shared folder, and throws if the base path has no
            // "\slides" segment.
            var fileBaseURL = FileUtility.GetUnzipFileDir(context.FromRelativePath(context.BaseURI));
            base.LoadFromXml(xmlElement, context);
            string objectName = Path.GetFileName(context.ReadString("FileName", xmlElement));
            // Setting ImageFile reloads the image, but the bounds are not recalculated, so the
            // saved size from the base load is kept.
            ImageFile = fileBaseURL + @"\media\" + objectName;
        }
#endregion
    }
}
