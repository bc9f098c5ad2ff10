/*
 * Chainable registration of cache keys for an entity: either the standard cache, or a named custom
 * key computed from an envelope by one expression or by several.
 */
using System;
using System.Linq.Expressions;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    public interface IEnvelopeCacheRegister<TEntity>
    {
        IEnvelopeCacheRegister<TEntity> RegisterStandardCache();
        IEnvelopeCacheRegister<TEntity> RegisterCustomCache(string cacheKeyName, Expression<Func<Facade.Envelope<TEntity>, string>> keyValueCalculator);
        IEnvelopeCacheRegister<TEntity> RegisterCustomCache(string cacheKeyName, params Expression<Func<Facade.Envelope<TEntity>, string>>[] keyValueCalculators);
    }
}
