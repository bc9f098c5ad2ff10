/*
 * Lets a sequence be de-duplicated by a projected key. The extension wraps the selector in a
 * comparer that compares and hashes only the key, using the default comparer of V. LINQ's Distinct
 * then keeps the first element seen for each key, for example people deduplicated by Email.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    internal class CommonEqualityComparer<T, V> : IEqualityComparer<T>
    {
        private Func<T, V> keySelector;

        public CommonEqualityComparer(Func<T, V> keySelector)
        {
            this.keySelector = keySelector;
        }

        public bool Equals(T x, T y)
        {
            return EqualityComparer<V>.Default.Equals(this.keySelector(x), this.keySelector(y));
        }

        public int GetHashCode(T obj)
        {
            return EqualityComparer<V>.Default.GetHashCode(this.keySelector(obj));
        }
    }

    internal static class DistinctExtensions
    {
        public static IEnumerable<T> Distinct<T, V>(this IEnumerable<T> source, Func<T, V> keySelector)
        {
            return source.Distinct(new CommonEqualityComparer<T, V>(keySelector));
        }
    }
}
