/*
 * Collects query filters per entity type and hands them out as configuration. A filter receives a
 * QueryFilterContext holding the session and an envelope query, and returns a context whose Query
 * may be narrowed. QueryFilterRegister stores filters by entity Type in registration order, and
 * StorageQueryFilterConfigurator sends every AddFilter callback to one shared register.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    public sealed class QueryFilterContext<TEntity>
    {
        public Facade.IStorageSession Session { get; }

        /// <summary>
        /// Settable so a filter can replace it, for example with Query.Where(...), and then return
        /// the same context.
        /// </summary>
        public IQueryable<Facade.Envelope<TEntity>> Query { get; set; }


        public QueryFilterContext(Facade.IStorageSession session, IQueryable<Facade.Envelope<TEntity>> query)
        {
            this.Session = session;
            this.Query = query;
        }
    }

    internal class QueryFilterRegister : IQueryFilterRegister
    {
        /// <summary>
        /// Values are object because the lists hold different generic Func types; every item under
        /// typeof(T) is a Func&lt;IServiceProvider, QueryFilterContext&lt;T&gt;,
        /// QueryFilterContext&lt;T&gt;&gt;.
        /// </summary>
        public Dictionary<Type, IList<object>> Filters { get; } = new Dictionary<Type, IList<object>>();

        public IQueryFilterRegister AddFilter<TEntity>(Func<QueryFilterContext<TEntity>, QueryFilterContext<TEntity>> filter)
        {
            if (!this.Filters.TryGetValue(typeof(TEntity), out var filters))
            {
                filters = new List<object>();
                this.Filters.Add(typeof(TEntity), filters);
            }

            // Wraps the filter so it ignores the provider, giving both overloads one stored shape.
            filters.Add(new Func<IServiceProvider, QueryFilterContext<TEntity>, QueryFilterContext<TEntity>>(
                (_, queryFilterContext) => filter(queryFilterContext)));

            return this;
        }

        public IQueryFilterRegister AddFilter<TEntity>(Func<IServiceProvider, QueryFilterContext<TEntity>, QueryFilterContext<TEntity>> filter)
        {
            if (!this.Filters.TryGetValue(typeof(TEntity), out var filters))
            {
                filters = new List<object>();
                this.Filters.Add(typeof(TEntity), filters);
            }

            filters.Add(filter);

            return this;
        }
    }

    internal class StorageQueryFilterConfig
    {
        public IDictionary<Type, IList<object>> Filters { get; set; } = new Dictionary<Type, IList<object>>();
    }

    internal class StorageQueryFilterConfigurator : IStorageQueryFilterConfigurator, IStorageConfigProvider<StorageQueryFilterConfig>
    {
        private readonly QueryFilterRegister _reg = new QueryFilterRegister();

        public IStorageQueryFilterConfigurator AddFilter(Action<IQueryFilterRegister> filter)
        {
            filter(this._reg);
            return this;
        }

        public StorageQueryFilterConfig GetConfig()
        {
            // Passes the register's dictionary itself, not a copy, so filters added after
            // GetConfig appear in configs already returned.
            return new StorageQueryFilterConfig
            {
                Filters = this._reg.Filters
            };
        }

        public void ValidateConfig()
        {
            
        }
    }
}
