/*
 * Async versions of the common query operators over a source of TSource; every method returns a
 * Task and takes a CancellationToken that defaults to none. Filters and selectors for the query
 * operators are expression trees, so an implementation can inspect them, while the dictionary key
 * and element selectors are plain delegates that can only be called. Result types follow the
 * selector type: nullable selectors give nullable results, and averages of int and long come back
 * as double.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Storage.Facade
{
    /// <summary>
    /// 异步接口
    /// </summary>
    /// <typeparam name="TSource"></typeparam>
    public interface IAsyncQueryable<TSource>
    {
        /// <summary>
        /// Without a predicate this asks only whether the source has an element; the overload below
        /// asks whether some element meets the condition.
        /// </summary>
        Task<bool> AnyAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task<bool> AnyAsync(Expression<Func<TSource, bool>> predicate,
            CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// There is only a predicate form, since a condition is needed to test every element
        /// against.
        /// </summary>
        Task<bool> AllAsync(Expression<Func<TSource, bool>> predicate,
            CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Count results are int, capped at 2,147,483,647; for larger sources LongCountAsync
        /// returns a long instead.
        /// </summary>
        Task<int> CountAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task<int> CountAsync(Expression<Func<TSource, bool>> predicate,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<long> LongCountAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task<long> LongCountAsync(Expression<Func<TSource, bool>> predicate,
            CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// The First, Last and Single families each come as a pair, one over the whole source and
        /// one with a predicate expression, and all of them return a single TSource.
        /// </summary>
        Task<TSource> FirstAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task<TSource> FirstAsync(Expression<Func<TSource, bool>> predicate,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<TSource> FirstOrDefaultAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task<TSource> FirstOrDefaultAsync(Expression<Func<TSource, bool>> predicate,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<TSource> LastAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task<TSource> LastAsync(Expression<Func<TSource, bool>> predicate,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<TSource> LastOrDefaultAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task<TSource> LastOrDefaultAsync(Expression<Func<TSource, bool>> predicate,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<TSource> SingleAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task<TSource> SingleAsync(Expression<Func<TSource, bool>> predicate,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<TSource> SingleOrDefaultAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task<TSource> SingleOrDefaultAsync(Expression<Func<TSource, bool>> predicate,
            CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Without a selector the minimum is of TSource itself; the generic overload returns the
        /// selected TResult, for example an int property of each item.
        /// </summary>
        Task<TSource> MinAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task<TResult>
            MinAsync<TResult>(Expression<Func<TSource, TResult>> selector,
                CancellationToken cancellationToken = default(CancellationToken));

        Task<TSource> MaxAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task<TResult>
            MaxAsync<TResult>(Expression<Func<TSource, TResult>> selector,
                CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// The Sum overloads pair each numeric type with its nullable form and return that same
        /// type, so an int selector yields an int sum and an int? selector an int? sum.
        /// </summary>
        Task<decimal> SumAsync(Expression<Func<TSource, decimal>> selector,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<decimal?> SumAsync(Expression<Func<TSource, decimal?>> selector,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<int> SumAsync(Expression<Func<TSource, int>> selector,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<int?> SumAsync(Expression<Func<TSource, int?>> selector,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<long> SumAsync(Expression<Func<TSource, long>> selector,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<long?> SumAsync(Expression<Func<TSource, long?>> selector,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<double> SumAsync(Expression<Func<TSource, double>> selector,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<double?> SumAsync(Expression<Func<TSource, double?>> selector,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<float> SumAsync(Expression<Func<TSource, float>> selector,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<float?> SumAsync(Expression<Func<TSource, float?>> selector,
            CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Averages of decimal return decimal and of float return float, while int and long
        /// selectors return double, so a mean such as 1.5 for the values 1 and 2 fits the result
        /// type.
        /// </summary>
        Task<decimal> AverageAsync(Expression<Func<TSource, decimal>> selector,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<decimal?> AverageAsync(Expression<Func<TSource, decimal?>> selector,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<double> AverageAsync(Expression<Func<TSource, int>> selector,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<double?> AverageAsync(Expression<Func<TSource, int?>> selector,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<double> AverageAsync(Expression<Func<TSource, long>> selector,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<double?> AverageAsync(Expression<Func<TSource, long?>> selector,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<double> AverageAsync(Expression<Func<TSource, double>> selector,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<double?> AverageAsync(Expression<Func<TSource, double?>> selector,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<float> AverageAsync(Expression<Func<TSource, float>> selector,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<float?> AverageAsync(Expression<Func<TSource, float?>> selector,
            CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Takes an item of TSource rather than an expression; how items are compared is left to
        /// the implementation.
        /// </summary>
        Task<bool> ContainsAsync(TSource item, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// ToListAsync and ToArrayAsync hand back the whole result as a List or an array.
        /// </summary>
        Task<List<TSource>> ToListAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task<TSource[]> ToArrayAsync(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// keySelector is a Func, not an Expression, so it cannot be read as an expression tree and
        /// must be called on each item.
        /// </summary>
        Task<Dictionary<TKey, TSource>> ToDictionaryAsync<TKey>(Func<TSource, TKey> keySelector,
            CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Lets the caller choose key equality, for example StringComparer.OrdinalIgnoreCase so
        /// that "A" and "a" count as one key.
        /// </summary>
        Task<Dictionary<TKey, TSource>> ToDictionaryAsync<TKey>(Func<TSource, TKey> keySelector,
            IEqualityComparer<TKey> comparer, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// elementSelector picks the stored value for each item, giving Dictionary&lt;TKey,
        /// TElement&gt; instead of a dictionary of the items themselves.
        /// </summary>
        Task<Dictionary<TKey, TElement>> ToDictionaryAsync<TKey, TElement>(Func<TSource, TKey> keySelector,
            Func<TSource, TElement> elementSelector, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Combines the element selector with a caller-chosen key comparer.
        /// </summary>
        Task<Dictionary<TKey, TElement>> ToDictionaryAsync<TKey, TElement>(Func<TSource, TKey> keySelector,
            Func<TSource, TElement> elementSelector, IEqualityComparer<TKey> comparer,
            CancellationToken cancellationToken = default(CancellationToken));
    }
}
