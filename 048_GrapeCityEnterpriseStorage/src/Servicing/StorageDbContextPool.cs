/*
 * Hands out StorageDbContext instances, pooled through EF Core's PooledDbContextFactory when a
 * cache size is configured, or created new on each call otherwise. The constructor builds the pool
 * at once, so configuration is read only once.
 */
using GrapeCity.Enterprise.Storage.Configuration;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace GrapeCity.Enterprise.Storage.Servicing;

internal class StorageDbContextPool
{
    private readonly bool _enabled;
    private readonly ILogger _logger;
    private readonly int? _poolSize;
    private readonly IServiceProvider _storageServices;
    private PooledDbContextFactory<StorageDbContext>? _poolFactory;

    public StorageDbContextPool(IServiceProvider storageServices, StorageDataStoreConfig config)
    {
        _storageServices = storageServices;
        // A null DbContextCacheSize disables pooling; for example, a size of 128 gives a pool with
        // a maximum of 128 contexts.
        _enabled = config.DbContextCacheSize.HasValue;
        _poolSize = config.DbContextCacheSize;
        _logger = storageServices.GetService<ILoggerFactory>()?.CreateLogger<StorageDbContextPool>()
                  ?? NullLogger<StorageDbContextPool>.Instance;
        SetupPool();
    }

    private void SetupPool()
    {
        if (!_enabled)
        {
            return;
        }
        // Options are assembled in order: storage extension, optional logger, then the database
        // provider.
        var extension = new StorageDbContextOptionExtension(_storageServices);
        var builder = new DbContextOptionsBuilder<StorageDbContext>();
        ((IDbContextOptionsBuilderInfrastructure)builder).AddOrUpdateExtension(extension);
        if (extension.LoggerFactory != null)
        {
            builder.UseLoggerFactory(extension.LoggerFactory);
        }
        extension.DatabaseOptionsBuilder.UseDatabase(builder);
        // Pool size is applied by replacing the core options found after provider setup with a
        // copy that has WithMaxPoolSize set.
        var oldCoreOptions = builder.Options.FindExtension<CoreOptionsExtension>();
        ((IDbContextOptionsBuilderInfrastructure)builder).AddOrUpdateExtension(oldCoreOptions!.WithMaxPoolSize(_poolSize!.Value));
        _poolFactory = new PooledDbContextFactory<StorageDbContext>(builder.Options);
        _logger.LogInformation("Storage DbContext pool enabled with size set to {@size}.", _poolSize.Value);
    }

    public StorageDbContext Rent()
    {
        // Without a pool, each call builds a new context from the storage services.
        return _poolFactory == null ? new StorageDbContext(_storageServices) : _poolFactory.CreateDbContext();
    }
}
