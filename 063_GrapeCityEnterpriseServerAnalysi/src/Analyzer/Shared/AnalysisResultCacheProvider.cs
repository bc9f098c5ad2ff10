/*
 * Reads the dashboard query cache settings once, at construction, and exposes the chosen store to
 * callers. When multiple servers are enabled, the store is a Redis client; otherwise it is a
 * size-limited in-process MemoryCache. Only the store matching CacheType is non-null. When caching
 * is disabled, no store is created, the expiration stays zero and both store properties return
 * null.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.Shared;

class AnalysisResultCacheProvider: IAnalysisResultCacheProvider
{
    private readonly bool _enabled;
    private readonly AnalysisResultCacheType _cacheType;
    private readonly NewLife.Caching.Redis _redis;
    private readonly MemoryCache _memCache;
    private readonly TimeSpan _expiration;

    public AnalysisResultCacheProvider(IConfiguration configuration, ILoggerFactory loggerFactory)
    {

        var logger = loggerFactory?.CreateLogger<AnalysisResultCacheProvider>() ?? NullLogger<AnalysisResultCacheProvider>.Instance;

        var queryCacheEnabled = configuration["Cache:DashboardQueryCache:Enabled"];
        // Caching stays on unless the setting parses as false. A missing or unparseable value such
        // as "yes" leaves it enabled; only "false", in any letter case, turns it off.
        var enabled = queryCacheEnabled != null && bool.TryParse(queryCacheEnabled, out var b) && !b;
        _enabled = !enabled;

        if (_enabled)
        {
            var expirationString = configuration["Cache:DashboardQueryCache:Expiration"];
            // A missing, non-numeric or non-positive value falls back to one minute; "5" gives a
            // five-minute expiration.
            var expirationVal = !string.IsNullOrEmpty(expirationString) && int.TryParse(expirationString, out var v) && v > 0 ? v : 1;
            _expiration = TimeSpan.FromMinutes(expirationVal);

            var isMultipleServerString = configuration["EnableMultipleServers"];
            // Redis mode needs this setting to parse as true; anything else selects the in-memory
            // cache.
            var isMultipleServers = isMultipleServerString != null && bool.TryParse(isMultipleServerString, out var m) && m;
            if (isMultipleServers)
            {
                _cacheType = AnalysisResultCacheType.Redis;
                _redis = new NewLife.Caching.Redis();
                var connectionString = configuration["Cache:DistributedMemoryCache:ConfigString"];
                // Redis mode throws at construction when no connection string is configured, so a
                // missing setting stops the provider from being built.
                if (string.IsNullOrEmpty(connectionString))
                {
                    throw new InvalidOperationException("Missing configuration: [Cache:DistributedMemoryCache:ConfigString]");
                }
                _redis.Init(connectionString);
            }
            else
            {
                _cacheType = AnalysisResultCacheType.InMemory;
                var sizeString = configuration["Cache:DashboardQueryCache:Size"];
                // Size is read as megabytes and defaults to 100 when missing or not positive; 100
                // becomes a SizeLimit of 104,857,600 bytes.
                var sizeVal = !string.IsNullOrEmpty(sizeString) && int.TryParse(sizeString, out var s) && s > 0 ? s : 100;
                _memCache = new MemoryCache(new MemoryCacheOptions
                {
                    ExpirationScanFrequency = TimeSpan.FromSeconds(30),
                    // Note: 本系统查询结果不大，因此该选项暂时不会生效，仅作为一个兜底兼容
                    SizeLimit = sizeVal * 1024L * 1024,
                });
            }

            logger.LogInformation("DashboardQueryCacheProvider is ready. Type = {@cacheType}.", _cacheType);
        }
           
    }
    public bool Enabled => this._enabled;

    public IMemoryCache MemCache => _memCache;

    public AnalysisResultCacheType CacheType => this._cacheType;

    public TimeSpan ConfiguratedExpiration => this._expiration;

    public NewLife.Caching.Redis RedisCache => this._redis;
}
