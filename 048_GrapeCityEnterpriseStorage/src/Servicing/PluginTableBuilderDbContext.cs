/*
 * Creates EF Core contexts whose model comes from a caller's ModelBuilder callback. Each context
 * class is closed over a runtime identity type, so every identity type yields a distinct context
 * CLR type.
 */
using GrapeCity.Enterprise.Storage.Configuration;
using System;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal static class PluginTableBuilderDbContext
    {
        public static DbContext CreateDbContext(Type dynamicIdentityType, Action<ModelBuilder> modelBuilderAction,
            StorageLoggerConfig loggerConfig, IDatabaseOptionsBuilder databaseOptionBuilder)
        {
            // Activator picks the constructor taking the callback, the logger factory and the
            // builder. loggerConfig is dereferenced here, so it must not be null.
            return (DbContext)Activator.CreateInstance(typeof(PluginTableBuilderDbContext<>).MakeGenericType(dynamicIdentityType),
                modelBuilderAction, loggerConfig.LoggerFactory, databaseOptionBuilder);
        }
    }
    /// <summary>
    ///     插件数据库建构
    /// </summary>
    /// <typeparam name="TDynamicIdentity">动态产生的插件Identity</typeparam>
    internal class PluginTableBuilderDbContext<TDynamicIdentity> : DbContext, IModelCacheKeyProvider
    {
        private readonly ILoggerFactory _loggerFactory;
        private readonly Action<ModelBuilder> _modelBuilderAction;
        private readonly IDatabaseOptionsBuilder _databaseOptionBuilder;

        public PluginTableBuilderDbContext(Action<ModelBuilder> modelBuilderAction, ILoggerFactory loggerFactory, IDatabaseOptionsBuilder databaseOptionBuilder)
        {
            _loggerFactory = loggerFactory;
            _modelBuilderAction = modelBuilderAction;
            _databaseOptionBuilder = databaseOptionBuilder;
        }

        /// <summary>
        /// The key is the closed context type plus the builder instance. The callback is not part
        /// of the key, so contexts sharing both reuse one cached model.
        /// </summary>
        public object ModelCacheKey => (GetType(), _databaseOptionBuilder);

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Without a logger factory, EF keeps its own default logging.
            if (_loggerFactory != null)
                optionsBuilder.UseLoggerFactory(_loggerFactory);
            _databaseOptionBuilder.UseDatabase(optionsBuilder);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // All entity configuration comes from the callback, which runs only when EF builds a
            // model not already cached under this context's key.
            _modelBuilderAction(modelBuilder);
        }
    }
}
