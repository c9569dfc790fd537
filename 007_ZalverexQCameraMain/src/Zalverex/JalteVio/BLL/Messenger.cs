using System;
using System.Collections.Generic;

namespace Zalverex.JalteVio.BLL
{
    /// <summary>
    /// Passes messages by their type: Send&lt;T&gt; calls, in registration order, every action that
    /// was registered for T. The toolbar buttons use it to close each other's pop-outs.
    /// </summary>
    public class Messenger
    {
        private static readonly Messenger defaultInstance = new Messenger();
        private readonly Dictionary<Type, List<Delegate>> registrations = new Dictionary<Type, List<Delegate>>();

        public static Messenger Default
        {
            get { return defaultInstance; }
        }

        /// <summary>The recipient is the object the action belongs to.</summary>
        public void Register<T>(object recipient, Action<T> action)
        {
            lock (registrations)
            {
                List<Delegate> actions;
                if (!registrations.TryGetValue(typeof(T), out actions))
                {
                    actions = new List<Delegate>();
                    registrations.Add(typeof(T), actions);
                }
                actions.Add(action);
            }
        }

        public void Send<T>(T message)
        {
            List<Delegate> actions;
            lock (registrations)
            {
                if (!registrations.TryGetValue(typeof(T), out actions))
                {
                    return;
                }
                // A copy, so an action may register more without breaking this loop.
                actions = new List<Delegate>(actions);
            }
            foreach (Action<T> action in actions)
            {
                action(message);
            }
        }
    }
}
