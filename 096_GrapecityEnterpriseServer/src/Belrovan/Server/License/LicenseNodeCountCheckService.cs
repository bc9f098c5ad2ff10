using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server;
using GrapeCity.Enterprise.Identity.Services.License;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NewLife;
using StackExchange.Redis;

namespace Belrovan.Server.License
{
    /// <summary>
    /// Multi-server mode only (registered when EnableMultipleServers is set): the number of running
    /// servers must stay within the licensed node count. Every server writes a heartbeat into a
    /// Redis hash (the Cache:DistributedMemoryCache Redis) every 30 seconds; servers not seen for
    /// 90 seconds do not count. The licensed count (103 ILicenseInfoService.GetLicenseNodeCount, the
    /// sum over the licences in force) is cached in Redis for 10 minutes; ClearLicenseNodeCountCache
    /// drops it when a licence is added, changed or removed (UseLicenseValidation). When more
    /// servers run than licensed, the ones that started last stop themselves (logged as critical),
    /// so the earliest servers keep running. Licences that state no node count set no limit here
    /// (the other licence checks still apply). Written for the build from the callers (Startup,
    /// AppExtensions.UseLicenseValidation, ServicesExtensions).
    /// </summary>
    public sealed class LicenseNodeCountCheckService : IDisposable
    {
        private static readonly TimeSpan Interval = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan Stale = TimeSpan.FromSeconds(90);
        private static readonly TimeSpan CountCacheLifetime = TimeSpan.FromMinutes(10);

        private readonly IServiceProvider _serviceProvider;
        private readonly ILogger<LicenseNodeCountCheckService> _logger;
        private readonly Lazy<ConnectionMultiplexer> _connection;
        private readonly int _database;
        private readonly string _nodesKey;
        private readonly string _countKey;
        private readonly string _nodeId = $"{Environment.MachineName}:{Environment.ProcessId}:{Guid.NewGuid():N}";
        private readonly long _firstSeen = DateTime.UtcNow.Ticks;
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();

        public LicenseNodeCountCheckService(IServiceProvider serviceProvider, IConfiguration configuration, ILogger<LicenseNodeCountCheckService> logger)
        {
            _serviceProvider = serviceProvider;
            _logger = logger;
            var configString = configuration[ConfigurationKeys.DistributedMemoryCache_ConfigString];
            if (string.IsNullOrWhiteSpace(configString))
            {
                throw new Exception("Invalid redis config string configuration.");
            }
            var dict = (configString.Contains(',') && !configString.Contains(';'))
                ? configString.SplitAsDictionary("=", ",")
                : configString.SplitAsDictionary("=", ";");
            var server = dict["Server"]?.Trim();
            var port = dict["Port"].ToInt();
            if (port > 0 && server != null && !server.Contains(":"))
            {
                server += ":" + port;
            }
            _database = dict["Db"].ToInt();
            var connectionString = $"{server},user={dict["UserName"]?.Trim()},password={dict["Password"]?.Trim()}";
            _connection = new Lazy<ConnectionMultiplexer>(() => ConnectionMultiplexer.Connect(connectionString));
            var instance = configuration[ConfigurationKeys.DistributedMemoryCache_InstanceName];
            var prefix = string.IsNullOrEmpty(instance) ? "server" : instance;
            _nodesKey = prefix + ":license:server-nodes";
            _countKey = prefix + ":license:node-count";

            _ = Task.Run(() => RunAsync(_cts.Token));
        }

        private IDatabase Db => _connection.Value.GetDatabase(_database);

        /// <summary>Drops the cached licensed node count, so the next check reads the licences again.</summary>
        public void ClearLicenseNodeCountCache() => Db.KeyDelete(_countKey);

        private async Task RunAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    Check();
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "License node count check failed.");
                }
                try
                {
                    await Task.Delay(Interval, token);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
        }

        private void Check()
        {
            var db = Db;
            var now = DateTime.UtcNow.Ticks;
            db.HashSet(_nodesKey, _nodeId, $"{_firstSeen}|{now}");

            var live = db.HashGetAll(_nodesKey)
                .Select(e => (id: e.Name.ToString(), parts: e.Value.ToString().Split('|')))
                .Where(e => e.parts.Length == 2 && long.TryParse(e.parts[0], out _) && long.TryParse(e.parts[1], out _))
                .Select(e => (e.id, first: long.Parse(e.parts[0]), last: long.Parse(e.parts[1])))
                .ToList();
            foreach (var stale in live.Where(e => now - e.last > Stale.Ticks))
            {
                db.HashDelete(_nodesKey, stale.id);
            }
            var running = live.Where(e => now - e.last <= Stale.Ticks).OrderBy(e => e.first).ThenBy(e => e.id, StringComparer.Ordinal).ToList();

            var licensed = LicensedNodeCount(db);
            if (licensed == null)
            {
                return;
            }
            var position = running.FindIndex(e => e.id == _nodeId);
            if (position >= licensed.Value)
            {
                _logger.LogCritical("{Running} servers are running but the licence allows {Licensed}; this server stops.", running.Count, licensed.Value);
                db.HashDelete(_nodesKey, _nodeId);
                _cts.Cancel();
                _serviceProvider.GetService<IHostApplicationLifetime>()?.StopApplication();
            }
        }

        private int? LicensedNodeCount(IDatabase db)
        {
            var cached = db.StringGet(_countKey);
            if (cached.HasValue)
            {
                return int.TryParse(cached.ToString(), out var value) && value > 0 ? value : null;
            }
            using var scope = _serviceProvider.CreateScope();
            var count = scope.ServiceProvider.GetService<ILicenseInfoService>()?.GetLicenseNodeCount();
            db.StringSet(_countKey, (count ?? 0).ToString(), CountCacheLifetime);
            return count > 0 ? count : null;
        }

        public void Dispose()
        {
            _cts.Cancel();
            try { Db.HashDelete(_nodesKey, _nodeId); } catch (Exception) { }
            if (_connection.IsValueCreated)
            {
                _connection.Value.Dispose();
            }
        }
    }
}
