using System;

namespace Zalverex.JalteVio.Core.Messaging
{
    /// <summary>
    /// Interface of subscriber, One should implement this interface when create subscriber.
    /// </summary>
    public interface ISubscriber : IDisposable
    {
        /// <summary>
        /// Called when Subscribe is invoked.
        /// </summary>
        void Subscribe();
        /// <summary>
        /// Process the message.
        /// </summary>
        /// <param name="message">The message.</param>
        void Handle(object message);
    }

    /// <summary>
    /// Interface of publisher.
    /// </summary>
    public interface IPublisher : IDisposable
    {
        /// <summary>
        /// Publishes message on the calling thread.
        /// </summary>
        void OnMessage(object message);
        /// <summary>
        /// Publishes message on a background thread. Handler exceptions are not returned to the
        /// caller.
        /// </summary>
        void OnMessageAsyn(object message);
    }
}
