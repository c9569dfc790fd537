/*
 * Stores LogTargetReference pairs of target and location filter in the base class's m_items list,
 * with typed add, insert, remove, search and index access plus shallow cloning.
 */
using System;
using System.Collections;

using Zalverex.QClick.Common;

namespace Zalverex.QClick.Logging
{
	[Serializable]
	public class LogTargetCollection : TypedCollectionBase, ICloneable
	{
		#region Methods

		public int Add(LogTargetReference value)
		{
			return m_items.Add(value);
		}

		public LogTargetCollection Clone()
		{
			LogTargetCollection target = new LogTargetCollection();

			// Shallow copy: the clone shares the same LogTargetReference objects, so changing a
			// reference's Target or LocationFilter shows up in both collections.
			target.m_items = (ArrayList) (this.m_items.Clone());

			return target;
		}

		public bool Contains(LogTargetReference value)
		{
			return m_items.Contains(value);
		}

		public int IndexOf(LogTargetReference value)
		{
			return m_items.IndexOf(value);
		}

		public void Insert(int index, LogTargetReference value)
		{
			m_items.Insert(index, value);
		}

		protected override bool IsValidItemType(object item)
		{
			return item is LogTargetReference;
		}

		public void Remove(LogTargetReference value)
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

		public LogTargetReference this[int index]
		{
			get{return (LogTargetReference) m_items[index];}

			set{m_items[index] = value;}
		}

		#endregion
	}
}
