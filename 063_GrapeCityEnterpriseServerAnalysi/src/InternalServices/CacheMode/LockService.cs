/*
 * Holds one exclusive lock taken on a model's data schema, together with details of the user who
 * requested it, so the lock can later be released and the cache checked. A LockService is built
 * per request from the HTTP context and filled by RegisterLockInfo. Later it is either released
 * directly, or serialized through LockServiceSerializable and rebuilt from a service provider. A
 * rebuilt instance gets its user info from the serialized copy, because no HTTP context is passed
 * to it. Release and CompareAndClearCache both act on the schema named from the registered model
 * id.
 */
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode;

internal class LockService : ILockService
{
    private readonly CacheModeManager _cacheModeManager;
    private readonly IMonetDbClusterClient _monetDbClusterClient;
    private readonly ILogger _logger;

    private UserInfo _userInfo;
    private string _modelId;
    private string _lockNo;
    public LockService(CacheModeManager cacheModeManager, IMonetDbClusterClient monetDbClusterClient, IHttpContextAccessor httpContextAccessor, ILoggerFactory loggerFactory)
    {
        _cacheModeManager = cacheModeManager;
        _monetDbClusterClient = monetDbClusterClient;
        _logger = loggerFactory?.CreateLogger<LockService>() ?? Microsoft.Extensions.Logging.Abstractions.NullLogger<LockService>.Instance;
        InitUserInfo(httpContextAccessor?.HttpContext);
    }

    public void RegisterLockInfo(string modelId, string lockNo)
    {
        // When no HTTP context was present, _userInfo is null and the lock time is not recorded.
        _userInfo?.GetLockTime.Add(DateTime.Now);
        _modelId = modelId;
        _lockNo = lockNo;
    }

    public UserInfo UserInfo { get => _userInfo; private set => _userInfo = value; }
    public string ModelDocId { get => _modelId; private set => _modelId = value; }
    public string LockNo { get => _lockNo; private set => _lockNo = value; }
    public ILogger Logger => _logger;

    public async Task<bool> Release()
    {
        // With nothing registered there is no lock to give back, so the call counts as released.
        if (string.IsNullOrEmpty(_modelId) || string.IsNullOrEmpty(_lockNo))
        {
            return true;
        }
        var schemaName = PatchSchemaName();

        try
        {
            var node = await _monetDbClusterClient.FindMonetDbNodeAsync(schemaName);
            // If the lock number is not held on the node, the release is treated as already done
            // and true is returned.
            if (await _monetDbClusterClient.CheckExclusiveLock(schemaName, _lockNo, node))
            {
                var result = await _monetDbClusterClient.ReleaseExclusiveLock(schemaName, _lockNo, node);
                return result.Released;
            }
            else
            {
                return true;
            }
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "[LockService] release exclusive lock failed");
            return false;
        }
    }

    public async System.Threading.Tasks.Task CompareAndClearCache()
    {
        if (string.IsNullOrEmpty(_modelId))
        {
            return;
        }

        _logger.LogTrace("begin to compare and clear cache on analysis document {id}", _modelId);
        var schemaName = PatchSchemaName();
        await _cacheModeManager.CompareAndClearCache(_modelId, schemaName);
        _logger.LogTrace("compare and clear cache on analysis document {id} is finished", _modelId);
    }

    /// <summary>
    /// Prefixes the model id with N; for example, model id abc gives schema Nabc. Release and
    /// CompareAndClearCache must use the same name.
    /// </summary>
    private string PatchSchemaName()
    {
        return "N" + _modelId;
    }

    private void InitUserInfo(HttpContext httpContext)
    {
        if (httpContext == null) return;
        var user = httpContext.User;
        // Missing userid or email claims become empty strings, and a missing remote address leaves
        // IPAddress null.
        _userInfo = new UserInfo
        {
            Key = user.Claims.FirstOrDefault(c => c.Type == "userid")?.Value ?? "",
            FriendlyName = user.Identity.Name,
            Email = user.Claims.FirstOrDefault(c => c.Type == "email")?.Value ?? "",
            Roles = user.Claims.Where(c => c.Type == "role").Select(c => c.Value).ToArray(),
            UserAgent = httpContext.Request.Headers["User-Agent"].FirstOrDefault(),
            IPAddress = httpContext.Connection.RemoteIpAddress?.ToString(),
            ActiveTime = DateTime.Now,
        };
    }

    public LockServiceSerializable Serialize()
    {
        return new LockServiceSerializable
        {
            UserInfo = _userInfo,
            LockNo = _lockNo,
            ModelId = _modelId,
        };
    }

    ILockServiceSerializable ILockService.Serialize() => Serialize();

    internal class LockServiceSerializable : ILockServiceSerializable
    {
        public UserInfo UserInfo { get; set; }

        public string ModelId { get; set; }

        public string LockNo { get; set; }

        /// <summary>
        /// Resolves the dependencies again from the provider, since the services are not part of
        /// the serialized form, and then sets the stored values through the private setters.
        /// </summary>
        public LockService Deserialize(IServiceProvider serviceProvider)
        {
            var _cacheModeManager = serviceProvider.GetRequiredService<CacheModeManager>();
            var _monetDbClusterClient = serviceProvider.GetRequiredService<IMonetDbClusterClient>();
            var _loggerFactory = serviceProvider.GetRequiredService<ILoggerFactory>();
            var lockService = new LockService(_cacheModeManager, _monetDbClusterClient, null, _loggerFactory);
            lockService.UserInfo = this.UserInfo;
            lockService.ModelDocId = this.ModelId;
            lockService.LockNo = this.LockNo;

            return lockService;
        }

        ILockService ILockServiceSerializable.Deserialize(IServiceProvider serviceProvider) => Deserialize(serviceProvider);
    }
}
