using GrapeCity.Enterprise.Storage.Facade;
using System;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// Version update config.
    /// </summary>
    public interface IVersionUpdateConfig
    {
        /// <summary>
        /// Add a config item for specified type.
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="predicate"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public IVersionUpdateConfig Config<TEntity>(Func<Envelope<TEntity>, bool> predicate, VersionUpdateOptions options);
    }
}
