using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Configuration;
using NewLife;
using StackExchange.Redis;

namespace Grapecity.Enterprise.Server
{
    /// <summary>
    /// Shared run-time configuration for multi-server installations. With EnableMultipleServers
    /// set, a provider is added last: every value written at run time (Configuration[key] = value,
    /// e.g. the plug-in settings saved from the admin portal) is also stored in a Redis hash and
    /// announced on a channel, so the other servers take it over at once; at start the values
    /// already in the hash are loaded. Redis is the one named by Cache:DistributedMemoryCache:
    /// ConfigString ("Server=host;Port=6379;UserName=..;Password=..;Db=0"). Without multi-server
    /// mode nothing is added. Written for the build from the caller in Program.
    /// </summary>
    public static class RedisConfigurationExtensions
    {
        public static IConfigurationBuilder AddRedisIfNeed(this IConfigurationBuilder builder)
        {
            var current = builder.Build();
            var multipleServers = bool.TryParse(current[ConfigurationKeys.EnableMultipleServers], out var multi) && multi;
            if (!multipleServers)
            {
                return builder;
            }
            var configString = current[ConfigurationKeys.DistributedMemoryCache_ConfigString];
            if (string.IsNullOrWhiteSpace(configString))
            {
                throw new Exception("Invalid redis config string configuration.");
            }
            var instance = current[ConfigurationKeys.DistributedMemoryCache_InstanceName];
            builder.Add(new RedisConfigurationSource(configString, string.IsNullOrEmpty(instance) ? "server" : instance));
            return builder;
        }
    }

    internal sealed class RedisConfigurationSource : IConfigurationSource
    {
        public RedisConfigurationSource(string configString, string instanceName)
        {
            ConfigString = configString;
            InstanceName = instanceName;
        }

        public string ConfigString { get; }
        public string InstanceName { get; }

        public IConfigurationProvider Build(IConfigurationBuilder builder) => new RedisConfigurationProvider(this);
    }

    internal sealed class RedisConfigurationProvider : ConfigurationProvider, IDisposable
    {
        private readonly ConnectionMultiplexer _connection;
        private readonly int _database;
        private readonly string _hashKey;
        private readonly RedisChannel _channel;
        private readonly string _origin = Guid.NewGuid().ToString("N");

        public RedisConfigurationProvider(RedisConfigurationSource source)
        {
            var dict = (source.ConfigString.Contains(',') && !source.ConfigString.Contains(';'))
                ? source.ConfigString.SplitAsDictionary("=", ",")
                : source.ConfigString.SplitAsDictionary("=", ";");
            var server = dict["Server"]?.Trim();
            var port = dict["Port"].ToInt();
            if (port > 0 && server != null && !server.Contains(":"))
            {
                server += ":" + port;
            }
            _database = dict["Db"].ToInt();
            _connection = ConnectionMultiplexer.Connect($"{server},user={dict["UserName"]?.Trim()},password={dict["Password"]?.Trim()}");
            _hashKey = source.InstanceName + ":configuration";
            _channel = RedisChannel.Literal(source.InstanceName + ":configuration-changed");
            _connection.GetSubscriber().Subscribe(_channel, (_, message) => OnChanged(message));
        }

        private IDatabase Db => _connection.GetDatabase(_database);

        public override void Load()
        {
            Data = Db.HashGetAll(_hashKey)
                .ToDictionary(e => e.Name.ToString(), e => e.Value.IsNull ? null : e.Value.ToString(), StringComparer.OrdinalIgnoreCase);
        }

        public override void Set(string key, string value)
        {
            base.Set(key, value);
            if (value == null)
            {
                Db.HashDelete(_hashKey, key);
            }
            else
            {
                Db.HashSet(_hashKey, key, value);
            }
            // "origin\nkey": the writer ignores its own announcement.
            _connection.GetSubscriber().Publish(_channel, _origin + "\n" + key);
        }

        private void OnChanged(RedisValue message)
        {
            var text = message.ToString();
            var separator = text.IndexOf('\n');
            if (separator < 0 || text.Substring(0, separator) == _origin)
            {
                return;
            }
            var key = text.Substring(separator + 1);
            var value = Db.HashGet(_hashKey, key);
            if (value.IsNull)
            {
                Data.Remove(key);
            }
            else
            {
                Data[key] = value.ToString();
            }
            OnReload();
        }

        public void Dispose() => _connection.Dispose();
    }
}
