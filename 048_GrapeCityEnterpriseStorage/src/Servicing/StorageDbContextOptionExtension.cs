/*
 * Carries the storage services that a StorageDbContext's options need, attached to EF Core options
 * as an extension. It resolves them once from the storage service provider at construction. Its
 * info object tells EF Core the extension is not a database provider and that all instances share
 * one internal service provider.
 */
using GrapeCity.Enterprise.Storage.Configuration;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Storage.Servicing;

internal class StorageDbContextOptionExtension : IDbContextOptionsExtension
{
    public StorageDbContextOptionExtension(IServiceProvider storageServices)
    {
        // Optional: null when no StorageLoggerConfig is registered. The three services below are
        // required, and GetRequiredService throws if one is missing.
        LoggerFactory = storageServices.GetService<StorageLoggerConfig>()?.LoggerFactory;
        DatabaseOptionsBuilder = storageServices.GetRequiredService<IDatabaseOptionsBuilder>();
        DataPluginConfig = storageServices.GetRequiredService<StorageDataPluginConfig>();
        ModelBuilderProvider = storageServices.GetRequiredService<IModelBuilderProvider>();
    }

    public ILoggerFactory LoggerFactory { get; private set; }

    public IDatabaseOptionsBuilder DatabaseOptionsBuilder { get; private set; }

    public StorageDataPluginConfig DataPluginConfig { get; private set; }

    public IModelBuilderProvider ModelBuilderProvider { get; private set; }

    public void Validate(IDbContextOptions options)
    {
    }

    /// <summary>
    /// Registers nothing into EF Core's internal services; the extension only carries values.
    /// </summary>
    public void ApplyServices(IServiceCollection services)
    {
    }

    public DbContextOptionsExtensionInfo Info => new StorageDbContextOptionsExtensionInfo(this);
}

internal class StorageDbContextOptionsExtensionInfo : DbContextOptionsExtensionInfo
{
    public StorageDbContextOptionsExtensionInfo(IDbContextOptionsExtension extension) : base(extension)
    {
    }

    public override bool IsDatabaseProvider => false;
    public override string LogFragment => string.Empty;

    /// <summary>
    /// A constant hash and ShouldUseSameServiceProvider returning true make EF Core treat option
    /// sets with this extension as compatible for its internal service provider cache.
    /// </summary>
    public override int GetServiceProviderHashCode()
    {
        return 0;
    }

    public override void PopulateDebugInfo(IDictionary<string, string> debugInfo)
    {
    }

    public override bool ShouldUseSameServiceProvider(DbContextOptionsExtensionInfo other)
    {
        return true;
    }
}
