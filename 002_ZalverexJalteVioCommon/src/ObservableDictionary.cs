/*
 * Wraps an IDictionary and raises CollectionChanged for each change made through it: Add for new
 * keys, Replace for overwrites, Remove for deletions and Reset for Clear. Reads and enumeration
 * pass straight to the wrapped dictionary. Each change is written first and then announced.
 * OnCollectionChanged moves the announcement onto the dispatcher of a UI-bound listener when the
 * caller is on another thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Threading;


namespace Zalverex.JalteVio.Common
{
    public class ObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, INotifyCollectionChanged
    {
        /// <summary>
        /// The caller's own instance is kept, so changes made on it directly, not through this
        /// wrapper, raise no events.
        /// </summary>
        private readonly IDictionary<TKey, TValue> _dic;
        
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public ObservableDictionary(IDictionary<TKey, TValue> dic)
        {
            if (dic == null)
            {
                throw new ArgumentNullException("dic");
            }
            this._dic = dic;
        }

        public ObservableDictionary(IEqualityComparer<TKey> ieComparer) : this(new Dictionary<TKey,TValue>(ieComparer))
        {
        }

        public ObservableDictionary() : this(new Dictionary<TKey, TValue>())
        {
            
        }

        #region IDictionary<TKey,TValue> 成员

        public void Add(TKey key, TValue value)
        {
            // For a Dictionary, an existing key makes Add throw before any event is raised.
            var ktvpair = new KeyValuePair<TKey, TValue>(key, value);
            _dic.Add(ktvpair);
            NotifyAdd(ktvpair);
        }

        public bool ContainsKey(TKey key)
        {
            return _dic.ContainsKey(key);
        }

        public ICollection<TKey> Keys
        {
            get { return _dic.Keys; }
        }

        public bool Remove(TKey key)
        {
            // The old value is read first so the Remove event carries the pair actually removed; a
            // missing key returns false with no event.
            TValue ov;
            if (!_dic.TryGetValue(key, out ov))
            {
                return false;
            }
            var retValue = _dic.Remove(key);
            NotifyRemove(new KeyValuePair<TKey, TValue>(key, ov));
            return retValue;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _dic.TryGetValue(key, out value);
        }

        public ICollection<TValue> Values
        {
            get { return _dic.Values; }
        }

        public TValue this[TKey key]
        {
            // A missing key yields default(TValue), such as 0 or null, instead of throwing.
            get { return ContainsKey(key) ? _dic[key] : default(TValue); }
            set
            {
                if (_dic.ContainsKey(key))
                {
                    var ov = _dic[key];
                    _dic[key] = value;
                    // The new pair comes before the old: changing key "a" from 1 to 2 reports new
                    // ("a", 2) and old ("a", 1).
                    NotifyReplace(new KeyValuePair<TKey, TValue>(key, value), new KeyValuePair<TKey, TValue>(key, ov));
                }
                else
                {
                    _dic[key] = value;
                    NotifyAdd(new KeyValuePair<TKey, TValue>(key, value));
                }
            }
        }

        #endregion

        #region ICollection<TKey> 成员

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            _dic.Add(item);
            NotifyAdd(item);
        }

        public void Clear()
        {
            _dic.Clear();
            // Reset carries no items, so listeners must read the whole dictionary again.
            NotifyReset();
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return _dic.Contains(item);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            _dic.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return _dic.Count; }
        }

        public bool IsReadOnly
        {
            get { return _dic.IsReadOnly; }
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // The event fires only when both key and value matched and the pair was removed.
            var retValue = _dic.Remove(item);
            if (retValue)
            {
                NotifyRemove(item);
            }
            return retValue;
        }
        #endregion

        #region IEnumerable<KeyValuePair<TKey,TValue>> 成员

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return _dic.GetEnumerator();
        }
        #endregion

        #region IEnumerable 成员

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _dic.GetEnumerator();
        }
        #endregion

        #region private member
        private void NotifyAdd(KeyValuePair<TKey, TValue> item)
        {
            // Events carry the pair without an index.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
        }
        private void NotifyRemove(KeyValuePair<TKey, TValue> item)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item));
        }
        private void NotifyReplace(KeyValuePair<TKey, TValue> newItem, KeyValuePair<TKey, TValue> oldItem)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, newItem, oldItem));
        }
        private void NotifyReset()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Finds the first listener whose target is a DispatcherObject. If the caller is not on
        /// that object's thread, it runs this method again there, synchronously, at DataBind
        /// priority. On that second run CheckAccess passes, and every listener is called on that
        /// thread, including ones without a dispatcher target. The changing thread waits until all
        /// of them return.
        /// </summary>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var handler = CollectionChanged;
            if (handler != null)
            {
                var dispatcher = handler.GetInvocationList().Cast<NotifyCollectionChangedEventHandler>()
                    .Select(h =>
                        new
                        {
                            h,
                            d = h.Target as DispatcherObject
                        })
                    .Where(b => b.d != null && b.d.Dispatcher != null)
                    .Select(b => b.d.Dispatcher).FirstOrDefault();


                if (dispatcher != null && !dispatcher.CheckAccess())
                {
                    dispatcher.Invoke(DispatcherPriority.DataBind,
                        new Action(() => OnCollectionChanged(e)));
                    return;
                }
                // Each delegate is called on its own, in list order, with this wrapper as sender.
                foreach (NotifyCollectionChangedEventHandler nhandler in handler.GetInvocationList())
                {
                    nhandler(this, e);
                }
            }
        } 
        #endregion
    }
}
