/*
 * Messenger keyed by Type. NotifyAll publishes an object under its exact runtime type, with the
 * object as the only argument, so only one-parameter callbacks subscribed to that exact type run;
 * subscribers to base types and interfaces do not receive it.
 */
using System;

namespace Zalverex.JalteVio.Core.Messaging
{
    /// <summary>
    /// 基于Type的消息收发器
    /// </summary>
    public class TypeMessenger: Messenger<Type>
    {
        //接受到某个类型的消息 通知所有注册关联该消息的方法
        public void NotifyAll(object obj)
        {
            if (null != obj)
                Publish(obj.GetType(), obj);
        }

        //接受到某个类型的消息 通知所有注册关联该消息的方法 异步处理
        public void NotifyAllAsyn(object obj)
        {
            if (null != obj)
                PublishAsyn(obj.GetType(), obj);
        }

        //订阅一个类型的消息 
        public void Subscribe<T>(Delegate callback)
        {
            Subscribe(typeof(T), callback);
        }
    }

}
