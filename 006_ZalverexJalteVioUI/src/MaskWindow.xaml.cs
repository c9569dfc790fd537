using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Zalverex.JalteVio.UI
{
    /// <summary>
    /// Borderless window over the whole virtual screen. It shows a still picture of the screen,
    /// taken by Init, under the MaskCanvas on which the user drags out the region to capture.
    /// </summary>
    public partial class MaskWindow : Window
    {
        private readonly ScreenCapture screenCapture;
        private System.Drawing.Bitmap screenBitmap;
        private readonly DispatcherTimer timeOutTimer = new DispatcherTimer();

        public MaskWindow(ScreenCapture screenCapture)
        {
            InitializeComponent();
            this.screenCapture = screenCapture;
            maskCanvas.MaskWindowOwner = this;
            // A capture left alone for the time-out, counted from the last mouse move, ends as cancelled.
            timeOutTimer.Tick += (s, e) => maskCanvas.ExitCapture();
            MouseMove += (s, e) => { if (timeOutTimer.IsEnabled) { timeOutTimer.Stop(); timeOutTimer.Start(); } };
            Init();
        }

        internal ScreenCapture ScreenCaptureOwner
        {
            get { return screenCapture; }
        }

        /// <summary>
        /// Takes the picture of the screen and lays the window over it; called before each show.
        /// </summary>
        public void Init()
        {
            System.Drawing.Rectangle screen = System.Windows.Forms.SystemInformation.VirtualScreen;
            screenBitmap = new System.Drawing.Bitmap(screen.Width, screen.Height);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(screenBitmap))
            {
                g.CopyFromScreen(screen.X, screen.Y, 0, 0, screen.Size);
            }
            using (MemoryStream ms = new MemoryStream())
            {
                screenBitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                ms.Position = 0;
                Background = new ImageBrush(BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad));
            }

            Left = SystemParameters.VirtualScreenLeft;
            Top = SystemParameters.VirtualScreenTop;
            Width = SystemParameters.VirtualScreenWidth;
            Height = SystemParameters.VirtualScreenHeight;
            // Screen pixels per window unit, so selections map to the picture under other DPIs.
            maskCanvas.ScaleX = screen.Width / Width;
            maskCanvas.ScaleY = screen.Height / Height;
            maskCanvas.UpdateSelectionRegion(Rect.Empty);
        }

        /// <summary>
        /// Shows the mask; with a default size a selection of that size starts in the middle.
        /// </summary>
        public void Show(int timeOutSeconds, Size? defaultSize)
        {
            if (timeOutSeconds > 0)
            {
                timeOutTimer.Interval = TimeSpan.FromSeconds(timeOutSeconds);
                timeOutTimer.Start();
            }
            Show();
            Activate();
            if (defaultSize.HasValue)
            {
                Size size = defaultSize.Value;
                maskCanvas.ShowIndicator(new Rect((Width - size.Width) / 2, (Height - size.Height) / 2, size.Width, size.Height));
            }
        }

        /// <summary>
        /// Cuts the region, in window units, out of the screen picture.
        /// </summary>
        internal System.Drawing.Bitmap GetCapture(Rect region)
        {
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(
                (int)Math.Round(region.X * maskCanvas.ScaleX), (int)Math.Round(region.Y * maskCanvas.ScaleY),
                Math.Max(1, (int)Math.Round(region.Width * maskCanvas.ScaleX)), Math.Max(1, (int)Math.Round(region.Height * maskCanvas.ScaleY)));
            rect.Intersect(new System.Drawing.Rectangle(0, 0, screenBitmap.Width, screenBitmap.Height));
            return screenBitmap.Clone(rect, screenBitmap.PixelFormat);
        }

        /// <summary>
        /// Hides the mask and frees the screen picture; Init makes it ready again.
        /// </summary>
        public void ReleaseResource()
        {
            timeOutTimer.Stop();
            maskCanvas.CancelIndicator();
            Hide();
            Background = null;
            if (screenBitmap != null)
            {
                screenBitmap.Dispose();
                screenBitmap = null;
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                maskCanvas.ExitCapture();
            }
        }
    }
}
