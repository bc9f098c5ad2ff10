/*
 * Creates Redis clients from configuration, but only when multiple servers are enabled.
 */
using System;
using Microsoft.Extensions.Configuration;
using NewLife.Caching;

namespace Grapecity.Enterprise.Server.Dataset
{
    internal class FullRedisClientFactory : IFullRedisClientFactory
    {
        private readonly IConfiguration _configuration;

        public FullRedisClientFactory(IConfiguration configuration)
        {
            _configuration = configuration;
            // Only a value that parses as true enables this. A missing or unparsable setting
            // counts as false.
            MultiServerEnabled = bool.TryParse(configuration["EnableMultipleServers"], out var enableMultipleServers) &&
                                 enableMultipleServers;
        }

        public bool MultiServerEnabled { get; }

        public FullRedis GetClient()
        {
            if (!MultiServerEnabled)
            {
                throw new InvalidOperationException("Failed to get Redis client because MultiServer is disabled.");
            }

            // Each call builds and initialises a new client. No client is cached or reused here.
            return CreateRedisClient();
        }

        private FullRedis CreateRedisClient()
        {
            var connectionString = _configuration["Cache:DistributedMemoryCache:ConfigString"];
            if (string.IsNullOrEmpty(connectionString))
            {
                // A missing or empty config string throws before any client is created.
                throw new Exception("Invalid redis config string configuration.");
            }

            var internalCache = new FullRedis();
            internalCache.Init(connectionString);
            // 10 * 1024 * 1024 = 10,485,760 bytes, which is 10 MiB.
            internalCache.MaxMessageSize = 10 * 1024 * 1024;

            return internalCache;
        }
    }
}
