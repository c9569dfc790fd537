/*
 * Drives one screen-capture session through a single mask window that is kept between uses.
 * StartCapture creates that window on the first call and reinitialises the same instance on later
 * calls, then shows it on top with a timeout and an optional size. Each public On* method first
 * releases the window's resources through StopCapture and then raises its event, if anyone
 * subscribed, with the bitmap wrapped in ScreenCaptureEventArgs. The field is never cleared, so a
 * released window is reused by the next start.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Zalverex.JalteVio.UI
{
    public class ScreenCapture
    {
        /// <summary>
        /// 弹出框，预留扩展功能
        /// </summary>
        private MaskWindow _mask;

        /// <summary>
        /// 截取自定义区域完成之后发生的事件
        /// </summary>
        public event EventHandler<ScreenCaptureEventArgs> ScreenCaptureCompleted;

        /// <summary>
        /// 截取指定区域，复方到剪贴板后发生的事件
        /// </summary>
        public event EventHandler<ScreenCaptureEventArgs> ScreenCaptureCopied;

        /// <summary>
        /// 截取指定区域，发布到大屏幕后发生的事件
        /// </summary>
        public event EventHandler<ScreenCaptureEventArgs> screenCapturePublished;

        /// <summary>
        /// 截图取消后触发的事件
        /// </summary>
        public event EventHandler<EventArgs> ScreenCaptureCancelled;

        /// <summary>
        /// 调用该方法可启动截图功能
        /// </summary>
        public void StartCapture(int timeOutSeconds)
        {
            // A null size means Show receives no default capture area.
            this.StartCapture(timeOutSeconds, null);
        }

        /// <summary>
        /// 调用该方法可启动截图功能
        /// </summary>
        public void StartCapture(int timeOutSeconds, Size? defaultSize)
        {
            // StopCapture only releases resources and leaves the field set, so every start after
            // the first takes the Init branch on the same window.
            if (this._mask == null)
                this._mask = new MaskWindow(this);
            else
                this._mask.Init();

            // Both flags are set on every start, including on a reused window, before Show
            // receives the timeout and optional size.
            this._mask.Topmost = true;
            this._mask.ShowInTaskbar = false;
            this._mask.Show(timeOutSeconds, defaultSize);
        }

        /// <summary>
        /// 截图结束后调用该方法
        /// </summary>
        private void StopCapture()
        {
            // The field is null only if no capture was ever started, and then there is nothing to
            // release.
            if (this._mask != null)
            {
                this._mask.ReleaseResource();
            }
        }

        /// <summary>
        /// 截取指定区域完成触发的事件
        /// </summary>
        public void OnScreenCaptureCompleted(object sender, System.Drawing.Bitmap bmp)
        {
            // Resources are released before subscribers run, so handlers see the capture already
            // ended.
            StopCapture();
            if (this.ScreenCaptureCompleted != null)
                this.ScreenCaptureCompleted(sender, new ScreenCaptureEventArgs(bmp));
        }

        /// <summary>
        /// 截取区域后保存产生的事件
        /// </summary>
        public void OnScreenCaptureCompleted(object sender, System.Drawing.Bitmap bmp, string path)
        {
            // Raises the same event as the overload without a path. Handlers can tell the two
            // apart by SavedPath, which stays null when the one-argument constructor is used.
            StopCapture();
            if (this.ScreenCaptureCompleted != null)
                this.ScreenCaptureCompleted(sender, new ScreenCaptureEventArgs(bmp, path));
        }

        /// <summary>
        /// 截取指定区域复制到剪贴板产生的事件
        /// </summary>
        public void OnScreenCaptureCopied(object sender, System.Drawing.Bitmap bmp)
        {
            StopCapture();
            if (this.ScreenCaptureCopied != null)
                this.ScreenCaptureCopied(sender, new ScreenCaptureEventArgs(bmp));
        }

        /// <summary>
        /// 截取指定区域上传服务端的事件
        /// </summary>
        public void OnScreenCaptruePublished(object sender, System.Drawing.Bitmap bmp)
        {
            // Raises the lowercase-named screenCapturePublished event.
            StopCapture();
            if (this.screenCapturePublished != null)
                this.screenCapturePublished(sender, new ScreenCaptureEventArgs(bmp));
        }

        /// <summary>
        /// 取消截取指定区域的事件
        /// </summary>
        public void OnScreenCaptureCancelled(object sender)
        {
            // EventArgs.Empty carries no bitmap.
            StopCapture();
            if (this.ScreenCaptureCancelled != null)
                this.ScreenCaptureCancelled(sender, EventArgs.Empty);
        }
    }
}
