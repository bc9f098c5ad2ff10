/*
 * Registers query filters per entity type, each mapping a QueryFilterContext to a new one,
 * optionally with an IServiceProvider; calls chain.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    public interface IQueryFilterRegister
    {
        IQueryFilterRegister AddFilter<TEntity>(Func<QueryFilterContext<TEntity>, QueryFilterContext<TEntity>> filter);
        IQueryFilterRegister AddFilter<TEntity>(Func<IServiceProvider, QueryFilterContext<TEntity>, QueryFilterContext<TEntity>> filter);
    }
}
