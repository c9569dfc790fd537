using System;
using System.Collections.Generic;
using System.Windows;
using System.Drawing;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.InteropServices;

using Zalverex.JalteVio.Common;
using Zalverex.QCamera.Main.Controls;
using System.Windows.Shapes;
using System.Windows.Media;

namespace Zalverex.QCamera.Main.WindowUI
{
    /// <summary>
    /// CaptureWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CaptureWindow : Window
    {
        private double startX;
        private double startY;
        private Double width;
        private Double height;
        private Boolean isMouseDown;
        private bool isCpaturing;

        public CaptureWindow()
        {
            InitializeComponent();
            this.PreviewMouseDown += new MouseButtonEventHandler(CaptureWindow_PreviewMouseDown);
            this.PreviewMouseMove += new MouseEventHandler(CaptureWindow_PreviewMouseMove);
        }

        /// <summary>
        /// While the button is down, each move replaces the canvas content with one rectangle
        /// between the start point and the pointer.
        /// </summary>
        private void CaptureWindow_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (isMouseDown)
            {
                Double endX = e.GetPosition(null).X;
                Double endY = e.GetPosition(null).Y;
                System.Windows.Shapes.Rectangle captureRect = new System.Windows.Shapes.Rectangle();
                SolidColorBrush b = new SolidColorBrush(Colors.White);
                captureRect.Stroke = b;
                captureRect.Fill = b;
                captureRect.StrokeThickness=1;
                captureRect.Width = Math.Abs(endX - startX);
                captureRect.Height = Math.Abs(endY - startY);

                _opCanvas.Children.Clear();
                _opCanvas.Children.Add(captureRect);
                Canvas.SetLeft(captureRect, Math.Min(startX, endX));
                Canvas.SetTop(captureRect, Math.Min(startY, endY));
                // Release is detected on the next move with the button up, not by a MouseUp
                // handler. isCpaturing then blocks further selections.
                if (e.LeftButton!=MouseButtonState.Pressed)
                {
                    // The size of the selection positions the Cancel button at its corner.
                    width = Math.Abs(e.GetPosition(null).X - startX);
                    height = Math.Abs(e.GetPosition(null).Y - startY);
                    isMouseDown = false;
                    isCpaturing = true;

                    captureRect.MouseLeftButtonDown += new MouseButtonEventHandler(captureRect_MouseLeftButtonDown);
                    AddAdorner(captureRect, width, height);
                }
            }
        }

        void captureRect_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CaptureWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!isCpaturing)
            {
                isMouseDown = true;
                startX = e.GetPosition(null).X;
                startY = e.GetPosition(null).Y;
            }
        }

        public void CaptureScreen(double x, double y, double width, double height)
        {
            // Coordinates are rounded to whole pixels. A zero width or height makes the Bitmap
            // constructor throw.
            int x1 = Convert.ToInt32(x);
            int y1 = Convert.ToInt32(y);
            int width1 = Convert.ToInt32(width);
            int height1 = Convert.ToInt32(height);

            Bitmap bmp_out = new global::System.Drawing.Bitmap(width1, height1, global::System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            global::System.Drawing.Graphics.FromImage(bmp_out).CopyFromScreen(x1, y1, 0, 0,
                new global::System.Drawing.Size(width1, height1),
                global::System.Drawing.CopyPixelOperation.SourceCopy);

            // The per-user image type defaults to ".Png".
            String extension = SettingService.Get("Config-" + Environment.UserName, "ImageType", ".Png");

            // The name is an 18-digit timestamp (4+2+2+2+2+2+4), using a 12-hour clock.
            String path = String.Format(ResourcePanel.ResourceCurrentDirectory + "\\{0}" + extension, DateTime.Now.ToString("yyyyMMddhhmmssffff"));
            bmp_out.Save(path);

            AnimationAdorner adorner = new AnimationAdorner((Application.Current.MainWindow as MainWindow).diagram, path);
            adorner.BeginAni();
        }

        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        public void AddAdorner(UIElement element, double offsetWidth, double offsetHeight)
        {
            // Existing adorners are removed first, so only one Cancel button is attached.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            Adorner[] adorners = layer.GetAdorners(element);

            if (null != adorners && adorners.Length > 0)
            {
                foreach (Adorner adorner in adorners)
                {
                    layer.Remove(adorner);
                }
            }

            var captureButton = new Button();
            captureButton.Content = "Cancel";
            captureButton.Width = 100;
            captureButton.Height = 28;
            captureButton.Click += new RoutedEventHandler(btn_Click);
            UIElementAdorner adorner1 = new UIElementAdorner(element, captureButton);
            layer.Add(adorner1);
            // Right-aligns the button with the selection and places it 5 px below. For example, a
            // width of 300 puts it at x = 200.
            adorner1.SetOffsets(offsetWidth - captureButton.Width, offsetHeight + 5);
        }

        internal class NativeMethods
        {
            [DllImport("user32.dll")]
            public static extern IntPtr GetDesktopWindow();

            [DllImport("user32.dll")]
            public static extern IntPtr GetWindowDC(IntPtr hwnd);

            [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
            public static extern IntPtr GetForegroundWindow();

            [DllImport("gdi32.dll")]
            public static extern UInt64 BitBlt(
                IntPtr hDestDC, // handle to destination DC
                int x,			// x-coord of destination upper-left corner
                int y,			// y-coord of destination upper-left corner
                int nWidth,		// width of destination rectangle
                int nHeight,	// height of destination rectangle
                IntPtr hSrcDC,	// handle to source DC
                int xSrc,		// x-coordinate of source upper-left corner
                int ySrc,		// y-coordinate of source upper-left corner
                int dwRop		// raster operation code
                );
        }
    }
}
