/*
 * Stores ILogCategory objects in the base class's m_items list and offers typed add, insert,
 * remove, search and index access plus shallow cloning; Log addresses its level categories through
 * the indexer.
 */
using System;
using System.Collections;

using Zalverex.QClick.Common;

namespace Zalverex.QClick.Logging
{
	[Serializable]
	public class LogCategoryCollection : TypedCollectionBase, ICloneable
	{
		#region Methods

		public int Add(ILogCategory value)
		{
			return m_items.Add(value);
		}

		public LogCategoryCollection Clone()
		{
			LogCategoryCollection target = new LogCategoryCollection();

			// ArrayList.Clone copies only the list, so the clone holds the same category objects.
			target.m_items = (ArrayList) (this.m_items.Clone());

			return target;
		}

		public bool Contains(ILogCategory value)
		{
			return m_items.Contains(value);
		}

		public int IndexOf(ILogCategory value)
		{
			return m_items.IndexOf(value);
		}

		public void Insert(int index, ILogCategory value)
		{
			m_items.Insert(index, value);
		}

		protected override bool IsValidItemType(object item)
		{
			return item is ILogCategory;
		}

		public void Remove(ILogCategory value)
		{
			m_items.Remove(value);
		}

		#endregion

		#region Explicit ICloneable Members

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		#endregion

		#region Properties

		public ILogCategory this[int index]
		{
			// The cast throws InvalidCastException if another type was stored, and an index
			// outside the list throws ArgumentOutOfRangeException.
			get{return (ILogCategory) m_items[index];}

			set{m_items[index] = value;}
		}

		#endregion
	}
}
