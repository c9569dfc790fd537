namespace Zalverex.JalteVio.Core.Messaging
{
    using System;

    /// <summary>
    /// subscriber adapter enable you do some simple implementation to subscriber pattern.
    /// </summary>
    public abstract class SubscriberAdapter<T> : PublisherAdapter, ISubscriber
    {
        /// <summary>
        /// Same singleton instance as the base class field.
        /// </summary>
        private TypeMessenger messenger = SingletonManager.GetInstance<TypeMessenger>();
        protected abstract void OnHandleMessage(T message);
        public void Subscribe()
        {
            // Subscribes to the exact type T. The lambda captures only this, so the subscription
            // lasts as long as the adapter does.
            messenger.Subscribe<T>(new Action<T>(msg =>
            {
                Handle(msg);
            }));
        }
        public void Handle(object message)
        {
            // Messages that are null or not of type T are dropped without notice.
            if (IsValid(message)) OnHandleMessage((T)message);
        }

        /// <summary>
        /// Publishes only messages of type T. Anything else is ignored.
        /// </summary>
        public override void OnMessage(object message)
        {
            if (IsValid(message)) base.OnMessage(message);
        }

        public override void OnMessageAsyn(object message)
        {
            if (IsValid(message)) base.OnMessageAsyn(message);
        }

        protected virtual bool IsValid(object message)
        {
            return (null != message && message is T);
        }
    }

}
