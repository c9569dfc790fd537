using System;
using System.Drawing;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// Image that plays an animated GIF: GDI+ advances the frames of AnimatedBitmap, and each new
    /// frame becomes the Source.
    /// </summary>
    public class AnimatedImage : System.Windows.Controls.Image
    {
        private Bitmap animatedBitmap;

        public Bitmap AnimatedBitmap
        {
            get { return animatedBitmap; }
            set
            {
                if (animatedBitmap != null)
                {
                    ImageAnimator.StopAnimate(animatedBitmap, OnFrameChanged);
                }
                animatedBitmap = value;
                ShowFrame();
                if (animatedBitmap != null && ImageAnimator.CanAnimate(animatedBitmap))
                {
                    ImageAnimator.Animate(animatedBitmap, OnFrameChanged);
                }
            }
        }

        /// <summary>
        /// GDI+ reports frame changes on its own thread; the frame is shown on the UI thread.
        /// </summary>
        private void OnFrameChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(ShowFrame));
        }

        private void ShowFrame()
        {
            if (animatedBitmap == null)
            {
                Source = null;
                return;
            }
            ImageAnimator.UpdateFrames(animatedBitmap);
            BitmapImage frame = new BitmapImage();
            using (MemoryStream stream = new MemoryStream())
            {
                // PNG keeps the GIF's transparent pixels.
                animatedBitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Position = 0;
                frame.BeginInit();
                frame.CacheOption = BitmapCacheOption.OnLoad;
                frame.StreamSource = stream;
                frame.EndInit();
            }
            Source = frame;
        }
    }
}
