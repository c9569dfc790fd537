/*
 * Tests for the messengers, which deliver a value published under a message name to each Action
 * subscribed under that name. They check delivery in and off the calling thread, single delivery
 * by the once-off messenger, a handler removing itself during delivery, and how a subscription
 * affects garbage collection. The garbage-collection tests use NoInlining helpers and a separate
 * thread so that no stack slot in the test keeps a subscriber alive.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;
using Zalverex.JalteVio.Core.Messaging;

namespace QCamera.Tests
{
    public class MessagingTests
    {
        class Receiver
        {
            public int Count;
            public string Last;
            public readonly ManualResetEventSlim Got = new ManualResetEventSlim();
            /// <summary>
            /// Setting Got lets a test wait for delivery that happens on another thread.
            /// </summary>
            public void On(string s) { Count++; Last = s; Got.Set(); }
        }

        [Fact]
        public void SubscriberReceivesSyncAndAsync()
        {
            var messenger = new GeneralMessenger();
            var r = new Receiver();
            messenger.Subscribe("msg", new Action<string>(r.On));
            messenger.Publish("msg", "one");
            // Publish delivers before it returns, so the value is there at once.
            Assert.Equal("one", r.Last);

            // Reset first, or the Set from the synchronous publish would satisfy the wait.
            r.Got.Reset();
            messenger.PublishAsyn("msg", "two");
            // PublishAsyn may return before delivery, so the test waits up to five seconds for the
            // handler.
            Assert.True(r.Got.Wait(5000));
            Assert.Equal("two", r.Last);
        }

        [Fact]
        public void OnceOffMessengerDeliversOnce()
        {
            var messenger = new OnceOffMessenger();
            var r = new Receiver();
            messenger.Subscribe("msg", new Action<string>(r.On));
            messenger.Publish("msg", "a");
            messenger.Publish("msg", "b");
            // The second publish must be dropped once the first delivery has happened.
            Assert.Equal(1, r.Count);
        }

        [Fact]
        public void HandlerUnsubscribingItselfDoesNotStopDeliveryToOthers()
        {
            var messenger = new GeneralMessenger();
            var other = new Receiver();
            Action<string> once = null;
            // This handler removes itself while Publish is running; the subscriber added after it
            // must still be called exactly once.
            once = s => messenger.Unsubscribe("msg", once);
            messenger.Subscribe("msg", once);
            messenger.Subscribe("msg", new Action<string>(other.On));
            messenger.Publish("msg", "a");
            Assert.Equal(1, other.Count);
        }

        /// <summary>
        /// NoInlining keeps the Receiver a local of this frame only, so after return only the
        /// messenger and the WeakReference point at it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static WeakReference SubscribeThrowaway(GeneralMessenger messenger)
        {
            var r = new Receiver();
            messenger.Subscribe("msg", new Action<string>(r.On));
            return new WeakReference(r);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SubscribeClosure(GeneralMessenger messenger, Receiver r)
        {
            // Once this returns, the closure object is referenced only by the messenger, though
            // the Receiver it calls is still held by the test.
            messenger.Subscribe("msg", new Action<string>(s => r.On(s)));
        }

        [Fact]
        public void LambdaCapturingALocalKeepsReceivingAfterCollection()
        {
            var messenger = new GeneralMessenger();
            var r = new Receiver();
            // Subscribed on another thread, whose stack is gone before the collection.
            var t = new Thread(() => SubscribeClosure(messenger, r));
            t.Start();
            t.Join();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            messenger.Publish("msg", "kept");
            // Delivery after a full collection shows the messenger kept the closure, even with no
            // other reference to it.
            Assert.Equal("kept", r.Last);
        }

        [Fact]
        public void CollectedSubscriberReceivesNothing()
        {
            var messenger = new GeneralMessenger();
            WeakReference weak = SubscribeThrowaway(messenger);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // The subscription alone must not keep the Receiver alive; publishing afterwards must
            // then complete without calling it.
            Assert.False(weak.IsAlive);
            messenger.Publish("msg", "late");
        }
    }
}
