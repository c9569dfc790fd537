/*
 * A button control that lets the user pick one existing image file and exposes its full path
 * through ImagePath. The setter forwards each path to the static imagePathAction event, which
 * OpenImageEditor subscribes to in order to set the canvas background.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System;
using System.Windows.Threading;
using Microsoft.Win32;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    ///添加本地图片类
    /// </summary>
    public partial class OpenImageControl : UserControl
    {
        private static System.Uri sendImageUrl; //添加图片的地址
        /// <summary>
        /// Static, so a path picked in any instance reaches every subscriber.
        /// </summary>
        public static event Action<string> imagePathAction;  //用于绑定画布
        public string ImagePath  //图片路径
        {
            get
            {
                return (string)this.GetValue(ImagePathProperty);
            }
            set
            {
                // The CLR setter raises the event on every assignment, even when the same path is
                // picked again.
                this.SetValue(ImagePathProperty, value);
                if (imagePathAction != null)
                {
                    imagePathAction(value);
                }
            }
        }
        public static DependencyProperty ImagePathProperty =
           DependencyProperty.Register("ImagePath",
           typeof(string),
           typeof(OpenImageControl),
           null);
        private Window _openImageWindow; 
        public OpenImageControl()
        {
            InitializeComponent();
        }
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.CheckFileExists = true; ;
            openFileDialog.DefaultExt = ".jpg";
            openFileDialog.Filter = "Picture Files (*.jpg, *.bmp, *.png, *.gif)|*.jpg;*.bmp;*.png;*.gif";
            openFileDialog.Multiselect = false;
            openFileDialog.Title = "Select Picture";
            // ShowDialog returns a nullable bool; Equals(true) treats a cancel (false) and null
            // the same way.
            if (openFileDialog.ShowDialog().Equals(true))
            {
                // Any exception thrown while the path is set, including one from an
                // imagePathAction subscriber, is caught and discarded here.
                try
                {
                    ImagePath = openFileDialog.FileName;
                }
                catch(Exception ex)
                {

                }
            }
        }
    }
}
