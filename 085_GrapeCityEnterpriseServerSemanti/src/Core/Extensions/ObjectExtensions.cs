using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Server.Semantic.Core.Extensions
{
    /// <summary>
    /// Small helpers the semantic library calls on sequences, strings and possibly-null objects.
    /// </summary>
    internal static class ObjectExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrEmpty<T>(this ICollection<T> items)
        {
            return items == null || items.Count == 0;
        }

        /// <summary>
        /// The function's result for a non-null object, else the default value.
        /// </summary>
        public static TResult IfNotNull<T, TResult>(this T value, Func<T, TResult> func, TResult defaultValue) where T : class
        {
            return value != null ? func(value) : defaultValue;
        }
    }
}
