/*
 * Extension methods that walk the WPF visual tree with VisualTreeHelper, upward along parents or
 * downward through children. The ancestor searches start at the parent, never at the object
 * itself, and return null once they pass the root. The descendant searches are depth-first in
 * child order, so each child is tested before its own subtree and before its later siblings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
namespace Zalverex.JalteVio.Common.Utilities
{
	public static class VisualTreeExtensions
	{
		public static T GetVisualAncestor<T>(this DependencyObject d) where T : class
		{
			for (DependencyObject dependencyObject = VisualTreeHelper.GetParent(d); dependencyObject != null; dependencyObject = VisualTreeHelper.GetParent(dependencyObject))
			{
				T t = dependencyObject as T;
				if (t != null)
				{
					return t;
				}
			}
			return null;
		}

		/// <summary>
		/// Matches the exact run-time type only; a subclass of type does not count, unlike the
		/// as-cast in the generic overload.
		/// </summary>
		public static DependencyObject GetVisualAncestor(this DependencyObject d, Type type)
		{
			for (DependencyObject dependencyObject = VisualTreeHelper.GetParent(d); dependencyObject != null; dependencyObject = VisualTreeHelper.GetParent(dependencyObject))
			{
				if (dependencyObject.GetType() == type)
				{
					return dependencyObject;
				}
			}
			return null;
		}

		public static T GetVisualDescendent<T>(this DependencyObject d) where T : DependencyObject
		{
			return d.GetVisualDescendents<T>().FirstOrDefault<T>();
		}

		/// <summary>
		/// Runs lazily, walking the tree only as results are enumerated, so GetVisualDescendent
		/// stops at the first hit.
		/// </summary>
		public static IEnumerable<T> GetVisualDescendents<T>(this DependencyObject d) where T : DependencyObject
		{
			int childrenCount = VisualTreeHelper.GetChildrenCount(d);
			for (int index = 0; index < childrenCount; ++index)
			{
				DependencyObject child = VisualTreeHelper.GetChild(d, index);
				if (child is T)
				{
					yield return (T)child;
				}
				foreach (T t in child.GetVisualDescendents<T>())
				{
					yield return t;
				}
			}
		}
		/// <summary>
		/// Same order as GetVisualDescendent, done through direct recursion.
		/// </summary>
		public static T FindVisualChild<T>(this DependencyObject parent) where T : DependencyObject
		{
			int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < childrenCount; i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(parent, i);
				T t = child as T;
				if (t != null)
					return t;
				T descendant = FindVisualChild<T>(child);
				if (descendant != null)
					return descendant;
			}
			return null;
		}  
	}
}
