/*
 * Delivers collection-change notifications to each subscriber on that subscriber's own dispatcher
 * thread. A subscriber that is a dispatcher object owned by another thread gets a queued
 * notification, and every other subscriber is called directly with the original arguments.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace Zalverex.QCamera.Main
{
    public class MTObservableCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
        public override event NotifyCollectionChangedEventHandler CollectionChanged;
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventHandler CollectionChanged = this.CollectionChanged;
            if (CollectionChanged != null)
            {
                foreach (NotifyCollectionChangedEventHandler nh in CollectionChanged.GetInvocationList())
                {
                    DispatcherObject dispObj = nh.Target as DispatcherObject;
                    if (dispObj != null)
                    {
                        Dispatcher dispatcher = dispObj.Dispatcher;
                        if (dispatcher != null && !dispatcher.CheckAccess())
                        {
                            // The queued call sends Reset instead of e, at DataBind priority. A
                            // late handler therefore rescans the whole collection rather than
                            // applying index-based changes that may no longer match it.
                            dispatcher.BeginInvoke(
                                (Action)(() => nh.Invoke(this,new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset))),
                                DispatcherPriority.DataBind);
                            continue;
                        }
                    }
                    nh(this, e);
                }
            }
        }
    }
}
