/*
 * Keeps one predicate and options pair per entity type and answers which version-update options
 * apply to a given envelope. Config overwrites any earlier pair for the same type.
 * GetVersionUpdatePolicy returns the options only when a non-null predicate exists and returns
 * true for the envelope; otherwise it returns null.
 */
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal class VersionUpdatePolicy : IVersionUpdateConfig
    {
        private  Dictionary<Type, (object, VersionUpdateOptions)> _predicates = new Dictionary<Type, (object, VersionUpdateOptions)>();

        public IVersionUpdateConfig Config<TEntity>(Func<Envelope<TEntity>, bool> predicate, VersionUpdateOptions options)
        {
            // The predicate is stored as object so a single dictionary can hold every entity type;
            // it is cast back to its typed Func at lookup.
            _predicates[typeof(TEntity)] = (predicate, options);
            return this;
        }

        public VersionUpdateOptions? GetVersionUpdatePolicy<TEntity>(Envelope<TEntity> envelope)
        {
            if (_predicates.TryGetValue(typeof(TEntity), out (object Predicate, VersionUpdateOptions Options) config)
                && config.Predicate != null && ((Func<Envelope<TEntity>, bool>)config.Predicate).Invoke(envelope))
            {
                return config.Options;
            }            
            return null;
        }
    }
}
