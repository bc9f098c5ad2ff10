using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.OData.Internal
{
    internal static class EnumerableExtensions
    {
        /// <summary>
        /// The sequence followed by one more item.
        /// </summary>
        public static IEnumerable<T> ConcatItem<T>(this IEnumerable<T> source, T item) => source.Concat(new[] { item });
    }
}
