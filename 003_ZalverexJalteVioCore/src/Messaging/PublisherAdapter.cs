namespace Zalverex.JalteVio.Core.Messaging
{
    /// <summary>
    /// the publisher adapter enable you do some simple implementations to subscriber pattern.
    /// </summary>
    public abstract class PublisherAdapter : IPublisher
    {
        /// <summary>
        /// Shares the process-wide TypeMessenger with every other adapter, so all publishers and
        /// subscribers meet on one instance.
        /// </summary>
        private TypeMessenger messenger = SingletonManager.GetInstance<TypeMessenger>();

        public virtual void OnMessage(object message)
        {
            // Routed by the runtime type of message. A subscriber to a base type or interface is
            // not reached.
            if (null != message) messenger.NotifyAll(message);
        }

        /// <summary>
        /// Delivery runs on a thread-pool thread, and handler exceptions do not come back to the
        /// caller.
        /// </summary>
        public virtual void OnMessageAsyn(object message)
        {
            if (null != message) messenger.NotifyAllAsyn(message);
        }

        public virtual void Dispose()
        {
        }
    }
}
