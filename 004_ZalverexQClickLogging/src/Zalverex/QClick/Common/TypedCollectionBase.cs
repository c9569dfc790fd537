/*
 * Keeps every item in one ArrayList. The IList members that add or replace an item first pass it
 * to CheckItem, which asks the derived class's IsValidItemType. Lookups, removal, counting and
 * enumeration go straight to the list. Derived classes that write to m_items themselves get no
 * check.
 */
using System;
using System.Collections;

namespace Zalverex.QClick.Common
{
    /// <summary>
    /// Base of the typed collections: an ArrayList that derived classes fill through m_items, and
    /// an IList view that lets in only items of the type the derived class accepts.
    /// </summary>
    [Serializable]
    public abstract class TypedCollectionBase : IList
    {
        protected ArrayList m_items = new ArrayList();

        /// <summary>
        /// CheckItem passes any item here as it is, including null when null is added, so the
        /// override decides whether null is allowed.
        /// </summary>
        protected abstract bool IsValidItemType(object item);

        public int Count
        {
            get { return m_items.Count; }
        }

        public void Clear()
        {
            m_items.Clear();
        }

        public void RemoveAt(int index)
        {
            m_items.RemoveAt(index);
        }

        public IEnumerator GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        protected object CheckItem(object item)
        {
            // Throws before the list is touched, so a refused Add, Insert or indexer set leaves
            // the collection unchanged.
            if (!IsValidItemType(item))
                throw new ArgumentException("Item type is not valid for " + GetType().Name);
            return item;
        }

        #region Explicit IList Members

        object IList.this[int index]
        {
            get { return m_items[index]; }
            set { m_items[index] = CheckItem(value); }
        }

        /// <summary>
        /// Returns the index ArrayList.Add reports, which is the new last position.
        /// </summary>
        int IList.Add(object value) { return m_items.Add(CheckItem(value)); }
        void IList.Insert(int index, object value) { m_items.Insert(index, CheckItem(value)); }
        /// <summary>
        /// Contains, IndexOf and Remove do no type check, so a value of another type is simply not
        /// found.
        /// </summary>
        bool IList.Contains(object value) { return m_items.Contains(value); }
        int IList.IndexOf(object value) { return m_items.IndexOf(value); }
        void IList.Remove(object value) { m_items.Remove(value); }
        bool IList.IsFixedSize { get { return false; } }
        bool IList.IsReadOnly { get { return false; } }
        void ICollection.CopyTo(Array array, int index) { m_items.CopyTo(array, index); }
        /// <summary>
        /// Reports no synchronization; callers sharing the collection across threads can lock
        /// SyncRoot, which is the inner list's.
        /// </summary>
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return m_items.SyncRoot; } }

        #endregion
    }
}
