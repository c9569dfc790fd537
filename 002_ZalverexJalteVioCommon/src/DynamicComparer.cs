/*
 * Parses the sort expression once into an ordered list of property and direction pairs; Compare
 * then walks that list so that the first property whose two values differ decides the order, and
 * later properties only break ties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Zalverex.JalteVio.Common
{
    /// <summary>
    /// Compares objects by public properties named in a sort expression such as
    /// "CreationTime DESC" or "Name, Length DESC" (ASC is the default direction).
    /// </summary>
    public class DynamicComparer<T> : IComparer<T>
    {
        /// <summary>
        /// List order is the sort priority; the bool is true for a descending property.
        /// </summary>
        private readonly List<KeyValuePair<PropertyInfo, bool>> fields = new List<KeyValuePair<PropertyInfo, bool>>();

        public DynamicComparer(string sortExpression)
        {
            foreach (string part in sortExpression.Split(','))
            {
                string[] words = part.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                PropertyInfo property = typeof(T).GetProperty(words[0]);
                if (property == null)
                    throw new ArgumentException("No property " + words[0] + " in " + typeof(T).Name, "sortExpression");
                // Any second word other than DESC, such as ASC, leaves the property ascending.
                bool descending = words.Length > 1 && words[1].Equals("DESC", StringComparison.OrdinalIgnoreCase);
                fields.Add(new KeyValuePair<PropertyInfo, bool>(property, descending));
            }
        }

        public int Compare(T x, T y)
        {
            foreach (KeyValuePair<PropertyInfo, bool> field in fields)
            {
                // Comparer.Default puts null before any value; for "Name, Length DESC" with equal
                // names, lengths 5 and 10 give -1, which is negated, so 10 sorts first.
                int result = Comparer.Default.Compare(field.Key.GetValue(x, null), field.Key.GetValue(y, null));
                if (result != 0)
                    return field.Value ? -result : result;
            }
            return 0;
        }
    }
}
