/*
 * Reads the dashboard query cache settings once and exposes either a Redis client or a
 * size-limited in-memory cache. When the cache is disabled, nothing else is set up and the other
 * properties keep their default values. When it is enabled, EnableMultipleServers set to true
 * selects Redis, and otherwise a MemoryCache is built. The expiration applies to both, and the
 * singleton registration keeps this choice for the whole process.
 */
using NewLife.Caching;
using System;
using Microsoft.Extensions.Caching.Memory;
using MemoryCache = Microsoft.Extensions.Caching.Memory.MemoryCache;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
namespace Grapecity.Enterprise.Server.Dataset.Analyzer.Shared;

internal class AnalysisResultCacheProvider : IAnalysisResultCacheProvider
{
    private readonly bool _enabled;
    private readonly AnalysisResultCacheType _cacheType;
    private readonly Redis _redis;
    private readonly MemoryCache _memCache;
    private readonly TimeSpan _expiration;

    public AnalysisResultCacheProvider(IConfiguration configuration, ILoggerFactory loggerFactory)
    {
        var logger = loggerFactory.CreateLogger<AnalysisResultCacheProvider>() ?? NullLogger<AnalysisResultCacheProvider>.Instance;

        //Cache:DashboardQueryCache:Enabled
        var enabledConfigStr = configuration["Cache:DashboardQueryCache:Enabled"];
        // Unless the value parses as false, caching is on; a missing or unparsable value such as
        // "yes" counts as absent.
        bool? enabledConfig = enabledConfigStr != null && bool.TryParse(enabledConfigStr, out var tem) ? tem : null;

        _enabled = enabledConfig ?? true;

        if (_enabled)
        {
        //Cache:DashboardQueryCache:Expiration
        var expirationConfigStr = configuration["Cache:DashboardQueryCache:Expiration"];
        // In minutes. A missing, unparsable, zero or negative value falls back to 1.
        var expirationConfig = expirationConfigStr != null && int.TryParse(expirationConfigStr, out var tem2) && tem2 > 0 ? tem2 : 1;

        _expiration = TimeSpan.FromMinutes(expirationConfig);

        var enabledMultipleServersStr = configuration["EnableMultipleServers"];
        bool enabledMultipleServers = (enabledMultipleServersStr != null && bool.TryParse(enabledMultipleServersStr, out var tem3)) && tem3;
        if (enabledMultipleServers)
        {
            _cacheType = AnalysisResultCacheType.Redis;
            _redis = new Redis();
            var configString = configuration["Cache:DistributedMemoryCache:ConfigString"];
            // Redis mode has no fallback: an empty connection string stops construction with an
            // exception.
            if (string.IsNullOrEmpty(configString))
                throw new InvalidOperationException("Missing configuration: [Cache:DistributedMemoryCache:ConfigString]");
            _redis.Init(configString);
        }
        else
        {
            _cacheType = AnalysisResultCacheType.InMemory;
            //Cache:DashboardQueryCache:Size
            var cacheSizeConfigStr = configuration["Cache:DashboardQueryCache:Size"];
            // In megabytes, defaulting to 100, so SizeLimit becomes 100 * 1024 * 1024 = 104857600.
            // With a SizeLimit set, MemoryCache requires every entry to state its Size.
            var cacheSizeConfig = cacheSizeConfigStr != null && int.TryParse(cacheSizeConfigStr, out var tem4) && tem4 > 0 ? tem4 : 100;
            _memCache = new MemoryCache(Microsoft.Extensions.Options.Options.Create(new MemoryCacheOptions
            {
                //checks every 30 seconds for expired items
                ExpirationScanFrequency = TimeSpan.FromSeconds(30),
                //specifies the maximum size of the cache in bytes
                SizeLimit = (long)cacheSizeConfig * 1024 * 1024,
            }));

        }
        logger.LogInformation("DashboardQueryCacheProvider initialized. Type = {@cacheType}.", _cacheType);
        }
    }
    public bool Enabled => _enabled;
    public IMemoryCache MemCache => _memCache;


    public AnalysisResultCacheType CacheType => _cacheType;
    public TimeSpan ConfiguratedExpiration => _expiration;
    public Redis RedisCache => _redis;
}

internal static class AnalysisResultCacheProviderInjection
{
    public static IServiceCollection AddAnalysisResultCacheProvider(this IServiceCollection services)
    {
        // As a singleton, one cache instance and one Redis client are shared by every consumer.
        return services.AddSingleton<IAnalysisResultCacheProvider, AnalysisResultCacheProvider>();
    }
}
