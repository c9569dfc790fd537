/*
 * Messenger whose subscriptions are used up by delivery: DoCallback drains the map's own list,
 * invoking and then removing the front entry, so each subscriber runs at most once. The next
 * Publish finds an empty list, which the indexer deletes.
 */
using System;
using System.Collections.Generic;

namespace Zalverex.JalteVio.Core.Messaging
{
    /// <summary>
    /// 单一消息关注者
    /// 对象事执行一次即销毁
    /// 作为内部消息传递比较合适
    /// (备注:例如，由界面按钮发起事件通知界面来改变工具栏状态，此时的消息即一次性的，执行过一次就可以銷毀了)
    /// </summary>
    public class OnceOffMessenger : GeneralMessenger
    {
        protected override void DoCallback(List<WeakAction> actions, bool isAsyn, params object[] args)
        {
            if (null != actions)
            {
                Action cb = () =>
                {
                    while (actions.Count > 0)
                    {
                        Delegate d = actions[0].CreateAction();
                        if (IsMatchParam(d, args))
                        {
                            d.DynamicInvoke(args);
                        }
                        // Removed even when the callback did not match or its target was dead.
                        actions.RemoveAt(0);
                    }
                };
                if (isAsyn)
                    cb.BeginInvoke(null, null);
                else
                    cb.Invoke();
            }
        }
    }
}
