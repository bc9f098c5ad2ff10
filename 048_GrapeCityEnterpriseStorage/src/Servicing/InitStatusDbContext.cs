/*
 * Entity Framework context over the lock table that maps only InitStatus; DbLockFactory creates a
 * fresh instance for each acquire, check, refresh loop and release.
 */
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal class InitStatusDbContext: DbContext, IModelCacheKeyProvider
    {
        private readonly ILoggerFactory _loggerFactory;

        private readonly IDatabaseOptionsBuilder _databaseBuilder;

        /// <summary>
        /// loggerConfig may be null, as DbLockFactory passes it, and then no logger factory is
        /// attached to EF.
        /// </summary>
        public InitStatusDbContext(StorageLoggerConfig loggerConfig, IDatabaseOptionsBuilder databaseBuilder)
        {
            _loggerFactory = loggerConfig?.LoggerFactory;
            _databaseBuilder = databaseBuilder;
        }
        public object ModelCacheKey => typeof(InitStatusDbContext);

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (_loggerFactory != null)
            {
                optionsBuilder.UseLoggerFactory(_loggerFactory);
            }
            _databaseBuilder.UseDatabase(optionsBuilder);
        }
        /// <summary>
        /// Keying on Engine allows one lock row per engine key, and the Start concurrency token
        /// makes an update or delete fail once another writer has changed Start since it was read.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            _ = modelBuilder.Entity<InitStatus>()
                            .HasKey(p => p.Engine);
            _ = modelBuilder.Entity<InitStatus>()
                            .Property(i => i.Start)
                            .IsConcurrencyToken();
        }
    }
}
