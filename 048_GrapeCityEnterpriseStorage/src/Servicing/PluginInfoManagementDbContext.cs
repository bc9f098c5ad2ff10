/*
 * An EF Core context over the PluginInfo registry table. Its options come from the shared database
 * options builder and an optional logger factory. Its model keys PluginInfo by Id with a unique
 * index on Plugin.
 */
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Models;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// Context for the plugin registry table; its model varies only with the model bytes column
    /// remapping, so its cache key is its type together with that remapping.
    /// </summary>
    internal class PluginInfoManagementDbContext : DbContext, IModelCacheKeyProvider
    {
        private readonly ILoggerFactory _loggerFactory;
        private readonly IDatabaseOptionsBuilder _databaseBuilder;

        public PluginInfoManagementDbContext(StorageLoggerConfig loggerConfig, IDatabaseOptionsBuilder databaseBuilder)
        {
            _loggerFactory = loggerConfig?.LoggerFactory;
            _databaseBuilder = databaseBuilder;
        }

        /// <summary>
        /// Anonymous types compare by value, so contexts with equal remap strings produce equal
        /// keys and reuse one cached model even across different builder instances.
        /// </summary>
        public object ModelCacheKey => new
        {
            ContextType = typeof(PluginInfoManagementDbContext),
            ModelBytesColumnType = _databaseBuilder.RemappPluginInfoModelBytesColumnType
        };

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Without a logger factory, EF keeps its own default logging.
            if (_loggerFactory != null)
                optionsBuilder.UseLoggerFactory(_loggerFactory);
            _databaseBuilder.UseDatabase(optionsBuilder);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<PluginInfo>()
                .HasKey(p => p.Id);

            modelBuilder.Entity<PluginInfo>()
                .HasIndex(p => p.Plugin)
                .IsUnique();

            // A null or empty remap leaves the provider's default column type for Model.
            if (!string.IsNullOrEmpty(_databaseBuilder.RemappPluginInfoModelBytesColumnType))
                modelBuilder.Entity<PluginInfo>().Property(p => p.Model)
                    .HasColumnType(_databaseBuilder.RemappPluginInfoModelBytesColumnType);
        }
    }
}
