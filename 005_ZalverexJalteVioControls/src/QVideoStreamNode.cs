/*
 * Shows a video stream as a series of still frames inside a diagram node. Callers hand over
 * encoded image bytes, which are decoded into a BitmapImage and set on an Image from the node's
 * template, always through that Image's dispatcher. The constructor finds the Image by its part
 * name and throws if it is absent. It also removes the resize handles, locks the node and gives it
 * a negative z-order.
 */
using MindFusion.Diagramming.Wpf;
using Zalverex.JalteVio.Common;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// 视频节点
    /// </summary>
    public class QVideoStreamNode : TemplatedNode
    {
        private const string PART_VideoStreamImage = "PART_VideoStreamImage";
        private Image imgVideoStream;
        static QVideoStreamNode()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QVideoStreamNode),
                new FrameworkPropertyMetadata(typeof(QVideoStreamNode)));
        }

        public QVideoStreamNode() 
        {
            imgVideoStream = VisualTreeHelperExtension.FindFirstVisualChild<Image>(this, PART_VideoStreamImage);
            if (null == imgVideoStream)
                throw new NullReferenceException(PART_VideoStreamImage);

            HandlesStyle = HandlesStyle.None;
            Locked = true;
            ZIndex = -101;
        }


        /// <summary>
        /// 图片数组转Image
        /// </summary>
        /// <param name="bytes"></param>
        private void byteArrayToImage(byte[] bytes, int length)
        {
            // Only the first length bytes are decoded, so a buffer larger than the frame can be
            // passed.
            MemoryStream ms = new MemoryStream(bytes, 0, length);
            System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            image.StreamSource = ms;
            image.EndInit();
            imgVideoStream.Source = image;
        }

        public void SetImageData(byte[] data, int length)
        {
            Action<byte[], int> byteToIma = byteArrayToImage;
            // BeginInvoke queues the decode on the UI thread and returns at once. The array is
            // read only when the queued call runs, so the caller must leave data unchanged until
            // then.
            imgVideoStream.Dispatcher.BeginInvoke(byteToIma, new object[] { data, length });
        }

        private void NullImage()
        {
            imgVideoStream.Source = null;
        }
        public void SetNullImage()
        {
            Action byteToIma = NullImage;
            // This goes into the same dispatcher queue as the frames at the same default priority,
            // so it runs after any frames queued before it.
            imgVideoStream.Dispatcher.BeginInvoke(byteToIma, new object[] {});
        }
    }
}
