/*
 * Single shared holder for a loading message. Callers push content into the Content dependency
 * property, which UI can bind to, and then DispatcherUIHelper.DoEvents is called.
 */
using Zalverex.JalteVio.Common;
using System.Windows;
namespace Zalverex.QCamera.Main.WindowUI
{
    //for loading message display
    public class MessageListerner : DependencyObject
    {
        public MessageListerner()
        {
        }

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(MessageListerner), new UIPropertyMetadata(null));

        public void ListenAndNotifyContent(object content)
        {
            Content = content;
            DispatcherUIHelper.DoEvents();
        }

        private static MessageListerner _instance = null;
        /// <summary>
        /// Created on first access without locking; as a DependencyObject it is tied to the thread
        /// that first reads it.
        /// </summary>
        public static MessageListerner Instance
        {
            get { return _instance ?? (_instance = new MessageListerner()); }
        }

    }
}
