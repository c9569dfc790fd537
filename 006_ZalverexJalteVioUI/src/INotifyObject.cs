/*
 * Property-change notifier contract that adds a way to raise a change for a named property.
 */
using System.ComponentModel;

namespace Zalverex.JalteVio.UI
{
    /// <summary>
    /// 属性变化时通知UI的对象
    /// </summary>
    public interface INotifyObject : INotifyPropertyChanged
    {
        void UpdateProperty(string PropertyName);
    }
}
