/*
 * Publish/subscribe hub keyed by message values of type T. Subscribe stores each callback as a
 * WeakAction in a lock-guarded map from message to list. Publish looks up that list, and
 * DoCallback rebuilds each delegate and invokes those whose parameter count matches the published
 * arguments, either on the calling thread or asynchronously. Targets are held weakly, so a
 * collected subscriber is skipped at delivery instead of being kept alive by its subscription.
 */
namespace Zalverex.JalteVio.Core.Messaging
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// 关注者的消息收发器 抽象类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class Messenger<T>
    {
        /// <summary>
        /// 关注者曾用于处理消息与待执行方法之间的存储。
        /// </summary>
        protected readonly MessageToActionsMap<T> _messageToActionsMap = new MessageToActionsMap<T>();

        /// <summary>
        /// 订阅消息 注册一个处理该消息的方法
        /// </summary>
        /// <param name="msg">订阅的消息</param>
        /// <param name="callback">处理方法</param>
        public void Subscribe(T msg, Delegate callback)
        {
            // A null callback is ignored without error, while a null reference msg throws
            // ArgumentNullException from AddAction.
            if (null != callback)
                _messageToActionsMap.AddAction(msg, callback);
        }

        /// <summary>
        /// 退订消息 移除这个消息关联的注册方法
        /// </summary>
        /// <param name="msg">要退订的消息</param>
        /// <param name="callback">处理方法</param>
        public void Unsubscribe(T msg, Delegate callback)
        {
            // Both arguments must be non-null; only the first stored entry matching this delegate
            // is removed, so a callback subscribed twice needs two calls.
            _messageToActionsMap.RemoveAction(msg, callback);
        }

        /// <summary>
        /// 退定与此消息相关的所有的注册方法
        /// </summary>
        /// <param name="msg">关联的消息.</param>
        public void Unsubscribe(T msg)
        {
            // Drops the whole list for msg; a null reference msg throws from
            // Dictionary.ContainsKey.
            _messageToActionsMap.RemoveActions(msg);
        }

        /// <summary>
        /// 推送消息 查找与此消息相关的所有注册方法。
        /// </summary>
        /// <param name="msg">消息类型</param>
        /// <param name="args">消息附带数据参数.</param>
        public virtual void Publish(T msg, params object[] args)
        {
            // A null message delivers nothing and does not throw. With no extra arguments args is
            // an empty array, which matches only parameterless callbacks.
            if (null == msg) return;
            var actions = _messageToActionsMap[msg];
            DoCallback(actions, false, args);
        }

        /// <summary>
        /// 推送消息 异步
        /// </summary>
        /// <param name="msg">消息类型</param>
        /// <param name="args">消息附带数据参数.</param>
        public virtual void PublishAsyn(T msg, params object[] args)
        {
            // Same lookup as Publish; only the invocation differs.
            if (null == msg) return;

            var actions = _messageToActionsMap[msg];
            DoCallback(actions, true, args);
        }

        protected virtual bool IsMatchParam(Delegate callback, params object[] args)
        {
            if (null == callback) return false;

            // Only the parameter count is compared, not the types: Publish(msg, 5) matches every
            // one-parameter callback, and argument types are left to DynamicInvoke. A null
            // callback, such as one whose target was collected, fails here and is skipped.
            var parameters = callback.Method.GetParameters();
            if (null == args)
            {
                // args is null only when a caller passes null explicitly; then only parameterless
                // callbacks match.
                return (null == parameters || 0 == parameters.Length);
            }
            else
            {
                if (parameters.Length == args.Length) return true;
                else return false;
            }
        }

        /// <summary>
        /// Walks a copy of the list it is given, so subscribing to the same message while a publish
        /// is running does not change the list during ForEach.
        /// </summary>
        protected virtual void DoCallback(List<WeakAction> actions, bool isAsyn, params object[] args)
        {
            if (null != actions)
            {
                var copy = new List<WeakAction>(actions);
                Action cb = () =>
                {
                    copy.ForEach(action =>
                    {
                        Delegate d = action.CreateAction();
                        if (IsMatchParam(d, args))
                        {
                            // In the synchronous path an exception from a handler, wrapped in
                            // TargetInvocationException, leaves this method, and the remaining
                            // callbacks in the copy are not run.
                            d.DynamicInvoke(args);
                        }
                    });
                };
                // The async path queues the whole loop as one invocation, so handlers still run
                // one after another, just not on the calling thread.
                if (isAsyn)
                    cb.BeginInvoke(null, null);
                else
                    cb.Invoke();
            }
        }

        #region Nested Classes

        /// <summary>
        /// 消息映射类
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        protected class MessageToActionsMap<T1>
        {
            /// <summary>
            /// 消息 映射到多个处理方法
            /// 
            /// 一个消息可以有多个处理方法
            /// </summary>
            readonly Dictionary<T1, List<WeakAction>> _map = new Dictionary<T1, List<WeakAction>>();

            /// <summary>
            /// Duplicates are not checked: subscribing the same delegate twice adds two entries,
            /// and it is invoked twice per publish.
            /// </summary>
            internal void AddAction(T1 msg, Delegate action)
            {
                if (null == msg) throw new ArgumentNullException("msg");
                if (null == action) throw new ArgumentNullException("action");

                lock (_map)
                {
                    if (!_map.ContainsKey(msg))
                        _map[msg] = new List<WeakAction>();

                    _map[msg].Add(new WeakAction(action));
                }
            }

            internal void RemoveAction(T1 msg, Delegate action)
            {
                if (null == msg) throw new ArgumentNullException("msg");
                if (null == action) throw new ArgumentNullException("action");

                lock (_map)
                {
                    var weakActions = _map.ContainsKey(msg) ? _map[msg] : null;
                    if (weakActions != null)
                    {
                        // An entry matches on delegate type, method and target identity. A stored
                        // entry whose target was collected never matches a live target, and a
                        // static method matches only with a null target.
                        var delegateType = action.GetType();
                        var method = action.Method;
                        var target = action.Target;
                        int index = -1;
                        for (var i = 0; i < weakActions.Count; i++)
                        {
                            var weakAction = weakActions[i];

                            if (weakAction._delegateType == delegateType &&
                                weakAction._method == method)
                            {
                                if (weakAction._targetRef == null ? target == null :
                                    weakAction._targetRef.Target == target)
                                {
                                    index = i;
                                    break;
                                }
                            }
                        }

                        // Only the first match is removed. The list stays in the map even when it
                        // is now empty; the indexer deletes it on the next lookup.
                        if (index > -1)
                        {
                            weakActions.RemoveAt(index);
                        }
                    }
                }
            }

            internal void RemoveActions(T1 msg)
            {
                lock (_map)
                {
                    if (_map.ContainsKey(msg))
                    {
                        _map.Remove(msg);
                    }
                }
            }

            /// <summary>
            /// Read under the lock, and it removes empty lists. Returns the stored list itself, which
            /// OnceOffMessenger empties as it delivers.
            /// </summary>
            internal List<WeakAction> this[T1 msg]
            {
                get
                {
                    if (null == msg) return null;

                    lock (_map)
                    {
                        if (!_map.ContainsKey(msg))
                            return null;

                        var actions = _map[msg];
                        if (actions == null || actions.Count == 0)
                        {
                            _map.Remove(msg);
                            return null;
                        }

                        // The lock ends when this returns, so callers that iterate must guard
                        // against concurrent adds and removes, which is why Messenger.DoCallback
                        // copies the list.
                        return actions;
                    }
                }
            }
        }

        /// <summary>
        /// 弱引用方法
        /// </summary>
        protected class WeakAction
        {
            internal Type _delegateType;
            internal readonly MethodInfo _method;
            internal readonly WeakReference _targetRef;
            internal readonly object[] _parameters;
            private readonly object _closure;

            /// <summary>
            /// Keeps only a weak reference to the target, so subscribing does not keep the
            /// subscriber alive. Static methods keep a null _targetRef. A lambda's closure, which
            /// only this delegate refers to, is held strongly.
            /// </summary>
            internal WeakAction(Delegate action)
            {
                if (null != action)
                {
                    // Delegate type, method and target are kept separately so CreateAction can
                    // rebuild an equivalent delegate on each delivery.
                    _delegateType = action.GetType();

                    object target = action.Target;
                    MethodInfo method = action.Method;

                    if (null == target)
                    {
                        _targetRef = null;
                    }
                    else
                    {
                        _targetRef = new WeakReference(target);
                        // A compiler-generated closure is referenced only by the delegate, which
                        // is not itself stored, so without this strong reference the closure could
                        // be collected and the subscription would stop firing almost at once.
                        if (target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
                            _closure = target;
                    }

                    _method = method;
                }
            }

            internal Delegate CreateAction()
            {
                if (null == _targetRef)
                {
                    // Static methods are rebuilt with no target, so collection never drops them.
                    return Delegate.CreateDelegate(_delegateType, _method);
                }
                else
                {
                    try
                    {
                        object target = _targetRef.Target;
                        if (null != target)
                        {
                            return Delegate.CreateDelegate(_delegateType,
                                target, _method);
                        }
                    }
                    catch { }

                    // Reached when the target was collected or binding threw. IsMatchParam then
                    // rejects the null and the entry is skipped, but it stays in the list.
                    return null;
                }
            }
        }
        #endregion
    }

}
