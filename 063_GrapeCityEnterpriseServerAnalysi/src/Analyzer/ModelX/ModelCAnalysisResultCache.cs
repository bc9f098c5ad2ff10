/*
 * Builds string cache keys for analysis results and stores or fetches those results in a Redis or
 * in-memory cache, whichever the injected provider selects. ComputeCacheKey drops the SessionId
 * entry from the extension settings and fills a ModelCAnalysisResultCacheKey, whose constructor
 * hashes the query model and the extension settings. It then serializes that struct to JSON, and
 * the resulting string is the key that Set and TryGet expect. Redis entries are stored as
 * serialized text and have their expiry reset on each hit, while in-memory entries keep the result
 * object itself under sliding expiration. When the provider is disabled, writes are skipped and
 * reads always miss.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.AnalysisService.Facade;
using System.Security.Cryptography;
using System.Text;
using GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.Shared;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.ModelX;

/// <summary>
/// Value whose public properties make up the JSON cache key, so a change to any one of them gives a
/// different key.
/// </summary>
internal readonly struct ModelCAnalysisResultCacheKey
{
    public string ModelDocumentId { get; }
    /// <summary>
    /// Part of the key, so after the model document's timestamp changes, lookups miss the results
    /// cached under the earlier timestamp.
    /// </summary>
    public long LastModified { get; }
    public string QueryHash { get; }
    public string ExtensionHash { get; }
    public string UserContextValues { get; }
    public string OrganizationContextValues { get; }

    public ModelCAnalysisResultCacheKey(string modelDocumentId, long lastModified,
        AggregationModel queryModel,
        IReadOnlyDictionary<string, object>? extensionInfo,
        string[]? userContextValues,
        string[]? organizationContextValues)
    {
        ModelDocumentId = modelDocumentId;
        LastModified = lastModified;
        // Hashing runs inside the constructor and briefly sets the Ids on the passed model to null
        // (see ComputeQueryModelHash), so other code reading that model at the same time would see
        // null Ids.
        QueryHash = ComputeQueryModelHash(queryModel);
        ExtensionHash = ComputeExtensionHash(extensionInfo);
        // Null and empty arrays produce the same string. The values are serialized as a JSON array,
        // so ["a,b"] and ["a","b"] give different keys.
        UserContextValues = JsonConvert.SerializeObject(userContextValues ?? new string[0]);
        OrganizationContextValues = JsonConvert.SerializeObject(organizationContextValues ?? new string[0]);
    }

    /// <summary>
    /// 计算分析扩展信息的 Hash 值
    /// </summary>
    /// <param name="extensionInfo"></param>
    /// <returns></returns>
    private static string ComputeExtensionHash(IReadOnlyDictionary<string, object>? extensionInfo)
    {
        // A null dictionary yields an empty hash instead of hashing "{}", so null and an empty
        // dictionary give different keys.
        if (extensionInfo == null)
        {
            return "";
        }
        using var md5 = MD5.Create();

        // Newtonsoft writes dictionary entries in the dictionary's enumeration order, so the same
        // pairs enumerated in a different order can hash differently.
        var jsonString = JsonConvert.SerializeObject(extensionInfo);
        var modelBytes = Encoding.UTF8.GetBytes(jsonString);

        // The raw digest bytes are Base64-encoded, so different digests give different strings.
        return System.Convert.ToBase64String(md5.ComputeHash(modelBytes));
    }

    /// <summary>
    /// 计算 Model 的 Hash 值
    /// </summary>
    /// <param name="queryModel"></param>
    /// <returns></returns>
    private static string ComputeQueryModelHash(AggregationModel queryModel)
    {
        // Pivot and table Ids are set aside and set to null before serializing, so two queries
        // that differ only in those Ids hash the same. For example, pivots "p1" and "p2" with
        // identical definitions give one hash.
        var modelIdList = new List<string>();
        if (queryModel.Pivots != null)
        {
            foreach (var pivot in queryModel.Pivots)
            {
                modelIdList.Add(pivot.Id);
                pivot.Id = null!;
            }
        }

        // Clean "Id" of Tables
        if (queryModel.Tables != null)
        {
            foreach (var table in queryModel.Tables)
            {
                modelIdList.Add(table.Id);
                table.Id = null!;
            }
        }

        string modelMD5;
        using (var md5 = MD5.Create())
        {
            //提取Model JSON
            var jsonString = JsonConvert.SerializeObject(queryModel);
            var modelBytes = Encoding.UTF8.GetBytes(jsonString);

            modelMD5 = System.Convert.ToBase64String(md5.ComputeHash(modelBytes));
        }

        // Restore "Id" of Pivots and Tables
        var index = 0;
        // The Ids were collected pivots first, then tables, so restoring in that same order lets
        // one running index put each Id back on its own item. This relies on the two collections
        // not changing between the passes.
        if (queryModel.Pivots != null)
        {
            foreach (var pivot in queryModel.Pivots)
            {
                pivot.Id = modelIdList[index++];

            }
        }

        if (queryModel.Tables != null)
        {
            foreach (var table in queryModel.Tables)
            {
                table.Id = modelIdList[index++];
            }
        }
        return modelMD5;
    }
}

/// <summary>
/// Registered as a singleton, so one instance serves every caller and it holds no per-request
/// state.
/// </summary>
internal class ModelCAnalysisResultCache : IModelCAnalysisResultCache
{
    private readonly ILogger<ModelCAnalysisResultCache> _logger;

    private readonly IAnalysisResultCacheProvider _cacheProvider;
    
    public ModelCAnalysisResultCache(IAnalysisResultCacheProvider cacheProvider, ILoggerFactory loggerFactory)
    {
        // Falls back to a logger that discards output if the factory returns null.
        _logger = loggerFactory.CreateLogger<ModelCAnalysisResultCache>() ??
                  NullLogger<ModelCAnalysisResultCache>.Instance;

        _cacheProvider = cacheProvider;

        if (cacheProvider.Enabled)
        {
            _logger.LogInformation("DashboardQueryCache is enabled for AnalyticModel (CacheMode).");
        }
    }

    public string ComputeCacheKey(string modelDocumentId, long lastModified, AggregationModel aggregationModel,
        IReadOnlyDictionary<string, object>? extensiveConfigs, string[]? userContextValues, string[]? organizationContextValues)
    {
        //排除extensiveConfigs中的SessionId字段
        IReadOnlyDictionary<string, object>? extensionConfigs = extensiveConfigs;
        // SessionId is removed so that the same query from different sessions maps to one key. A
        // filtered copy is built only when that entry exists; otherwise the caller's dictionary is
        // used as it is.
        if (extensiveConfigs != null && extensiveConfigs.ContainsKey("SessionId"))
        {
            extensionConfigs = extensiveConfigs.Where(x => x.Key != "SessionId").ToDictionary(k => k.Key, v => v.Value);
        }
        var cacheKeyObj = new ModelCAnalysisResultCacheKey(modelDocumentId, lastModified, 
            aggregationModel, extensionConfigs, userContextValues, organizationContextValues);
        // The struct's properties are written as one JSON object, giving a string like
        // {"ModelDocumentId":...,"LastModified":...,...}.
        return JsonConvert.SerializeObject(cacheKeyObj);
    }

    public void Set(string cacheKey, IAnalysisResultData result, long? approximateSize)
    {
        if (!_cacheProvider.Enabled)
        {
            return;
        }

        // For Redis, the result is first turned into a string by AnalysisResultDataSerializer and
        // stored with the configured expiration.
        if (_cacheProvider.CacheType == AnalysisResultCacheType.Redis)
        {
            var serializedResultData = AnalysisResultDataSerializer.Serialize(result);
            _cacheProvider.RedisCache!.Set(cacheKey, serializedResultData, _cacheProvider.ConfiguratedExpiration);
            _logger.LogTrace("AnalyticModel (CacheMode) analysis result was pushed to cache.");
        }
        else if (_cacheProvider.CacheType == AnalysisResultCacheType.InMemory)
        {
            // The in-memory cache keeps the result object itself. Size counts against the cache's
            // SizeLimit, and when no estimate is given, 0x2000 (8192) is used.
            _cacheProvider.MemCache!.Set(cacheKey, result,
                new MemoryCacheEntryOptions
                {
                    SlidingExpiration = _cacheProvider.ConfiguratedExpiration,
                    Size = approximateSize ?? 0x2000,
                });
            _logger.LogTrace("AnalyticModel (CacheMode) analysis result was pushed to cache.");
        }
        else
        {
            // Any other cache type throws instead of skipping the write.
            throw new System.InvalidOperationException("Unsupported DashboardQueryCache cache-type.");
        }
    }

    public bool TryGet(string cacheKey, out IAnalysisResultData? analysisResult)
    {
        // The out value starts as null, so every miss path, including a disabled cache, returns
        // false with a null result.
        analysisResult = null!;
        if (!_cacheProvider.Enabled)
        {
            return false;
        }

        if (_cacheProvider.CacheType == AnalysisResultCacheType.Redis)
        {
            // On a Redis hit, the entry's expiry is reset before deserializing, which gives reads
            // the same sliding behaviour the in-memory cache gets from SlidingExpiration.
            var found = _cacheProvider.RedisCache!.TryGetValue<string>(cacheKey, out var serializedValue);
            if (found)
            {
                //increase cache expiration
                _cacheProvider.RedisCache!.SetExpire(cacheKey, _cacheProvider.ConfiguratedExpiration);
                analysisResult = AnalysisResultDataSerializer.Deserialize(serializedValue);
                _logger.LogTrace("AnalyticModel (DirectQuery) analysis result was retrieved from cache.");
            }

            return found;
        }
        if (_cacheProvider.CacheType == AnalysisResultCacheType.InMemory)
        {
            // The memory cache hands back the object reference that Set stored, so callers share
            // that instance.
            var found = _cacheProvider.MemCache!.TryGetValue(cacheKey, out analysisResult);
            if (found)
            {
                _logger.LogTrace("AnalyticModel (DirectQuery) analysis result was retrieved from cache.");
            }

            return found;
        }

        throw new System.InvalidOperationException("Unsupported DashboardQueryCache cache-type.");
    }
}

internal static class ModelCAnalysisResultCacheInjection
{
    public static IServiceCollection AddModelCAnalysisResultCache(this IServiceCollection services)
    {
        // With singleton lifetime, one instance and its provider reference live as long as the
        // container.
        return services.AddSingleton<IModelCAnalysisResultCache, ModelCAnalysisResultCache>();
    }
}
