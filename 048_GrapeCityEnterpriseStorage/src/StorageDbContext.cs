/*
 * Entity Framework context whose model is assembled from the configured data plugins. It can be
 * built from prepared options, taking its dependencies from StorageDbContextOptionExtension, or
 * from the storage service provider, resolving them there and configuring the database itself in
 * OnConfiguring.
 */
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;

namespace GrapeCity.Enterprise.Storage;

internal class StorageDbContext : DbContext, IModelCacheKeyProvider
{
    private readonly ILoggerFactory _loggerFactory;
    private readonly IDatabaseOptionsBuilder _databaseOptionsBuilder;
    private readonly StorageDataPluginConfig _dataPluginConfig;

    private readonly IModelBuilderProvider _modelBuilderProvider;

    private readonly bool _runOnConfiguring;


    public IStorageSession Session { get; internal set; }

    /// <summary>
    /// Pairs the context type with the database options builder instance, so contexts built with
    /// different builders get different keys.
    /// </summary>
    public object ModelCacheKey => (typeof(StorageDbContext), _databaseOptionsBuilder);

    public StorageDbContext(DbContextOptions<StorageDbContext> options)
    : base(options)
    {
        var extension = options.FindExtension<StorageDbContextOptionExtension>();
        _loggerFactory = extension.LoggerFactory;
        _databaseOptionsBuilder = extension.DatabaseOptionsBuilder;
        _dataPluginConfig = extension.DataPluginConfig;
        _modelBuilderProvider = extension.ModelBuilderProvider;
        // Options passed in are already configured, so OnConfiguring must leave them alone.
        _runOnConfiguring = false;
    }

    internal StorageDbContext(IServiceProvider storageServices)
    {
        _loggerFactory = storageServices.GetService<StorageLoggerConfig>()?.LoggerFactory;
        _databaseOptionsBuilder = storageServices.GetRequiredService<IDatabaseOptionsBuilder>();
        _dataPluginConfig = storageServices.GetRequiredService<StorageDataPluginConfig>();
        _modelBuilderProvider = storageServices.GetRequiredService<IModelBuilderProvider>();
        // No options are passed to the base here, so OnConfiguring has to apply the logger and
        // database provider.
        _runOnConfiguring = true;
    }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        if (_runOnConfiguring)
        {
            if (_loggerFactory != null)
            {
                optionsBuilder.UseLoggerFactory(_loggerFactory);
            }

            _databaseOptionsBuilder.UseDatabase(optionsBuilder);
        }
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Each plugin's builder delegate adds its entities to the shared ModelBuilder, in the
        // order DataPlugins lists them.
        foreach (var plugin in _dataPluginConfig.DataPlugins)
        {
            _modelBuilderProvider.CreateModelBuilder(plugin.PluginName)(modelBuilder);
        }
    }
}
