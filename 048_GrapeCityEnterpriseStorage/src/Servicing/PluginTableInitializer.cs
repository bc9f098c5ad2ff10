/*
 * Runs the plugin table setup callback and, when configuration asks for it, holds the database
 * lock around the callback so only one session factory runs it at a time.
 */
using GrapeCity.Enterprise.Storage.Configuration;
using System;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal class PluginTableInitializer : IPluginTableInitializer
    {
        private readonly IDbLockFactory _dbLockFactory;
        private readonly bool _preventConcurrentInit;

        public PluginTableInitializer(IDbLockFactory dbLockFactory, StorageDataStoreConfig config)
        {
            _dbLockFactory = dbLockFactory;
            _preventConcurrentInit = config.PreventMultiFactoryConcurrentInitialization;
        }
        public void Initialize(Action initPluginTables)
        {
            if (_preventConcurrentInit)
            {
                // Blocks on the async acquire with the default 10-minute wait, so a timeout
                // surfaces as an AggregateException from Result. The using releases the lock even
                // if the callback throws.
                using (_dbLockFactory.WaitAndAcquireLock(null).Result)
                {
                    initPluginTables();
                }
            }
            else
            {
                initPluginTables();
            }
        }
    }
}
