/*
 * Reflection helpers that find the nearest class shared by a set of objects and build a List of
 * that element type at run time, filling it through the list's Add method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Zalverex.JalteVio.Common.Utilities
{
	public static class TypeUtilities
	{
		public static IEnumerable CreateDynamicallyTypedList(this IEnumerable source)
		{
				Type commonBaseClass = GetCommonBaseClass(source);
				Type listType = typeof(List<>).MakeGenericType(new Type[]
				{
					commonBaseClass
				});
				System.Reflection.MethodInfo method = listType.GetMethod("Add");
				object obj = listType.GetConstructor(Type.EmptyTypes).Invoke(null);
				foreach (object o in source)
				{
					method.Invoke(obj, new object[]
					{
						o
					});
				}
				return (IEnumerable)obj;
		}

		public static Type GetCommonBaseClass(IEnumerable e)
		{
			return TypeUtilities.GetCommonBaseClass((from o in e.Cast<object>()
													select o.GetType()).ToArray<Type>());
		}

		/// <summary>
		/// Starts with the first type. Each later type either replaces the result when it is a base
		/// of it, or the result climbs BaseType until it accepts that type. Example: FileStream and
		/// MemoryStream give Stream; an empty array gives object.
		/// </summary>
		public static Type GetCommonBaseClass(Type[] types)
		{
			if (types.Length == 0)
			{
				return typeof(object);
			}
			Type result = types[0];
			for (int i = 1; i < types.Length; i++)
			{
				if (types[i].IsAssignableFrom(result))
				{
					result = types[i];
					continue;
				}
				while (!result.IsAssignableFrom(types[i]))
				{
					result = result.BaseType;
				}
			}
			return result;
		}
	}
}
