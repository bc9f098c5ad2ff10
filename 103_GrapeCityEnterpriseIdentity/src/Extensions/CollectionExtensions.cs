using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.Extensions
{
    /// <summary>
    /// Collection helpers.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// True for null or for a sequence with no items.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }

        /// <summary>
        /// True for null or for a dictionary with no entries.
        /// </summary>
        public static bool IsNullOrEmpty<TKey, TValue>(this IDictionary<TKey, TValue> source)
        {
            return source == null || source.Count == 0;
        }
    }
}
