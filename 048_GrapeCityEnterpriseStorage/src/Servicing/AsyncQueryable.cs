using System.Linq.Expressions;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// Asynchronous view of a storage queryable; each call runs through EF Core's asynchronous
    /// query operators.
    /// </summary>
    internal class AsyncQueryable<TSource> : IAsyncQueryable<TSource>
    {
        private readonly IQueryable<TSource> _queryable;

        public AsyncQueryable(IQueryable<TSource> queryable)
        {
            _queryable = queryable;
        }

        public Task<bool> AnyAsync(CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.AnyAsync(_queryable, cancellationToken);

        public Task<bool> AnyAsync(Expression<Func<TSource, bool>> predicate, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.AnyAsync(_queryable, predicate, cancellationToken);

        public Task<bool> AllAsync(Expression<Func<TSource, bool>> predicate, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.AllAsync(_queryable, predicate, cancellationToken);

        public Task<int> CountAsync(CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.CountAsync(_queryable, cancellationToken);

        public Task<int> CountAsync(Expression<Func<TSource, bool>> predicate, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.CountAsync(_queryable, predicate, cancellationToken);

        public Task<long> LongCountAsync(CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.LongCountAsync(_queryable, cancellationToken);

        public Task<long> LongCountAsync(Expression<Func<TSource, bool>> predicate, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.LongCountAsync(_queryable, predicate, cancellationToken);

        public Task<TSource> FirstAsync(CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.FirstAsync(_queryable, cancellationToken);

        public Task<TSource> FirstAsync(Expression<Func<TSource, bool>> predicate, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.FirstAsync(_queryable, predicate, cancellationToken);

        public Task<TSource> FirstOrDefaultAsync(CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.FirstOrDefaultAsync(_queryable, cancellationToken);

        public Task<TSource> FirstOrDefaultAsync(Expression<Func<TSource, bool>> predicate, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.FirstOrDefaultAsync(_queryable, predicate, cancellationToken);

        public Task<TSource> LastAsync(CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.LastAsync(_queryable, cancellationToken);

        public Task<TSource> LastAsync(Expression<Func<TSource, bool>> predicate, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.LastAsync(_queryable, predicate, cancellationToken);

        public Task<TSource> LastOrDefaultAsync(CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.LastOrDefaultAsync(_queryable, cancellationToken);

        public Task<TSource> LastOrDefaultAsync(Expression<Func<TSource, bool>> predicate, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.LastOrDefaultAsync(_queryable, predicate, cancellationToken);

        public Task<TSource> SingleAsync(CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.SingleAsync(_queryable, cancellationToken);

        public Task<TSource> SingleAsync(Expression<Func<TSource, bool>> predicate, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.SingleAsync(_queryable, predicate, cancellationToken);

        public Task<TSource> SingleOrDefaultAsync(CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.SingleOrDefaultAsync(_queryable, cancellationToken);

        public Task<TSource> SingleOrDefaultAsync(Expression<Func<TSource, bool>> predicate, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.SingleOrDefaultAsync(_queryable, predicate, cancellationToken);

        public Task<TSource> MinAsync(CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.MinAsync(_queryable, cancellationToken);

        public Task<TResult> MinAsync<TResult>(Expression<Func<TSource, TResult>> selector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.MinAsync(_queryable, selector, cancellationToken);

        public Task<TSource> MaxAsync(CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.MaxAsync(_queryable, cancellationToken);

        public Task<TResult> MaxAsync<TResult>(Expression<Func<TSource, TResult>> selector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.MaxAsync(_queryable, selector, cancellationToken);

        public Task<decimal> SumAsync(Expression<Func<TSource, decimal>> selector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.SumAsync(_queryable, selector, cancellationToken);

        public Task<decimal?> SumAsync(Expression<Func<TSource, decimal?>> selector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.SumAsync(_queryable, selector, cancellationToken);

        public Task<int> SumAsync(Expression<Func<TSource, int>> selector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.SumAsync(_queryable, selector, cancellationToken);

        public Task<int?> SumAsync(Expression<Func<TSource, int?>> selector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.SumAsync(_queryable, selector, cancellationToken);

        public Task<long> SumAsync(Expression<Func<TSource, long>> selector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.SumAsync(_queryable, selector, cancellationToken);

        public Task<long?> SumAsync(Expression<Func<TSource, long?>> selector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.SumAsync(_queryable, selector, cancellationToken);

        public Task<double> SumAsync(Expression<Func<TSource, double>> selector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.SumAsync(_queryable, selector, cancellationToken);

        public Task<double?> SumAsync(Expression<Func<TSource, double?>> selector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.SumAsync(_queryable, selector, cancellationToken);

        public Task<float> SumAsync(Expression<Func<TSource, float>> selector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.SumAsync(_queryable, selector, cancellationToken);

        public Task<float?> SumAsync(Expression<Func<TSource, float?>> selector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.SumAsync(_queryable, selector, cancellationToken);

        public Task<decimal> AverageAsync(Expression<Func<TSource, decimal>> selector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.AverageAsync(_queryable, selector, cancellationToken);

        public Task<decimal?> AverageAsync(Expression<Func<TSource, decimal?>> selector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.AverageAsync(_queryable, selector, cancellationToken);

        public Task<double> AverageAsync(Expression<Func<TSource, int>> selector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.AverageAsync(_queryable, selector, cancellationToken);

        public Task<double?> AverageAsync(Expression<Func<TSource, int?>> selector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.AverageAsync(_queryable, selector, cancellationToken);

        public Task<double> AverageAsync(Expression<Func<TSource, long>> selector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.AverageAsync(_queryable, selector, cancellationToken);

        public Task<double?> AverageAsync(Expression<Func<TSource, long?>> selector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.AverageAsync(_queryable, selector, cancellationToken);

        public Task<double> AverageAsync(Expression<Func<TSource, double>> selector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.AverageAsync(_queryable, selector, cancellationToken);

        public Task<double?> AverageAsync(Expression<Func<TSource, double?>> selector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.AverageAsync(_queryable, selector, cancellationToken);

        public Task<float> AverageAsync(Expression<Func<TSource, float>> selector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.AverageAsync(_queryable, selector, cancellationToken);

        public Task<float?> AverageAsync(Expression<Func<TSource, float?>> selector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.AverageAsync(_queryable, selector, cancellationToken);

        public Task<bool> ContainsAsync(TSource item, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.ContainsAsync(_queryable, item, cancellationToken);

        public Task<List<TSource>> ToListAsync(CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.ToListAsync(_queryable, cancellationToken);

        public Task<TSource[]> ToArrayAsync(CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.ToArrayAsync(_queryable, cancellationToken);

        public Task<Dictionary<TKey, TSource>> ToDictionaryAsync<TKey>(Func<TSource, TKey> keySelector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.ToDictionaryAsync(_queryable, keySelector, cancellationToken);

        public Task<Dictionary<TKey, TSource>> ToDictionaryAsync<TKey>(Func<TSource, TKey> keySelector, IEqualityComparer<TKey> comparer, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.ToDictionaryAsync(_queryable, keySelector, comparer, cancellationToken);

        public Task<Dictionary<TKey, TElement>> ToDictionaryAsync<TKey, TElement>(Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.ToDictionaryAsync(_queryable, keySelector, elementSelector, cancellationToken);

        public Task<Dictionary<TKey, TElement>> ToDictionaryAsync<TKey, TElement>(Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, IEqualityComparer<TKey> comparer, CancellationToken cancellationToken = default(CancellationToken))
            => EntityFrameworkQueryableExtensions.ToDictionaryAsync(_queryable, keySelector, elementSelector, comparer, cancellationToken);
    }
}
