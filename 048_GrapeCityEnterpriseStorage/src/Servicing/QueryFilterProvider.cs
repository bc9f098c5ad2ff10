/*
 * Applies the query filters configured for an entity type to an envelope query, in the order the
 * configuration stores them. Each filter receives the session's service provider and the context
 * returned by the filter before it, and the final context's query is returned.
 */
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Facade;
using System.Linq;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal class QueryFilterProvider : IQueryFilterProvider
    {
        private readonly StorageQueryFilterConfig _filterConfig;

        public QueryFilterProvider(StorageQueryFilterConfig filterConfig)
        {
            _filterConfig = filterConfig;
        }

        public IQueryable<Envelope<TEntity>> Filter<TEntity>(IQueryable<Envelope<TEntity>> query, IStorageSession session)
        {
            // Filters are stored as objects keyed by entity type and cast back to the typed
            // delegate on each call.
            var hasValue = _filterConfig.Filters.TryGetValue(typeof(TEntity), out var funcs);
            if (hasValue && funcs.Any())
            {
                var context = new QueryFilterContext<TEntity>(session, query);
                foreach (var func in funcs)
                {
                    // A stored filter of another delegate type makes the as cast yield null, and
                    // Invoke then throws NullReferenceException.
                    context = (func as System.Func<System.IServiceProvider, QueryFilterContext<TEntity>, QueryFilterContext<TEntity>>).Invoke(session.Services, context);
                }

                return context.Query;
            }

            return query;
        }

        public bool HasFilters<TEntity>()
        {
            // True for a registered type even when its filter list is empty; Filter then returns
            // the query unchanged.
            return _filterConfig.Filters.ContainsKey(typeof(TEntity));
        }
    }
}
