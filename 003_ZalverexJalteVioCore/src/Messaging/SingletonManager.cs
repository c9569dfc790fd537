namespace Zalverex.JalteVio.Core.Messaging
{
    using System;
    using System.Collections.Generic;
    /// <summary>
    /// 单例对象管理器
    /// </summary>
    public static class SingletonManager
    {
        /// <summary>
        /// The dictionary is shared across types and guarded by a single lock on the dictionary
        /// itself.
        /// </summary>
        private static Dictionary<Type, object> cache = new Dictionary<Type, object>();

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T GetInstance<T>(params object[] args)
        {
            Type type = typeof(T);
            // Locks on the shared dictionary, which is private to this class.
            lock (cache)
            {
                if (!cache.ContainsKey(type))
                {
                    // args are used only on the first call for a type. Later calls get the cached
                    // instance and ignore args.
                    T obj = (T)Activator.CreateInstance(type, args);
                    cache.Add(type, obj);
                }
                return (T)cache[type];
            }
        }
    }

}
