/*
 * Registers a Redis-backed IContextStorage singleton only when configuration turns on multiple
 * servers, and otherwise returns the service collection unchanged. The Redis config string is read
 * and checked once at registration, then captured by the singleton factory, which also builds a
 * logger from the provider's ILoggerFactory on first resolve.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Grapecity.Enterprise.Scheduler.Facade.Context;
using System;

namespace Grapecity.Enterprise.Server
{
    internal static class ServiceExtensionsForScheduleContextStorage
    {
        /// <summary>
        /// Adds a load-blanded ScheduleContextStorage instance if enable multi-server envs.
        /// </summary>
        /// <param name="services"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static IServiceCollection AddLoadBlanceScheduleContextStorage(this IServiceCollection services, IConfiguration configuration)
        {
            // Do not use RedisScheduleContextStorage if it's not enabled in multi servers.
            bool enabled = bool.TryParse(configuration[ConfigurationKeys.EnableMultipleServers], out bool result) && result;
            // A missing or unparseable flag counts as false: "yes" fails bool.TryParse, so nothing
            // is registered.
            if (enabled)
            {
                string newLifeRedisConfigString = configuration[ConfigurationKeys.DistributedMemoryCache_ConfigString];
                if (string.IsNullOrEmpty(newLifeRedisConfigString))
                {
                    // Thrown while services are being registered rather than on first resolve, so
                    // a multi-server setup without a Redis string fails at startup.
                    throw new Exception("Invalid redis config string configuration.");
                }
                return services.AddSingleton<IContextStorage>(provider =>
                {
                    ILogger<IContextStorage> logger = provider.GetRequiredService<ILoggerFactory>().CreateLogger<IContextStorage>();
                    return new RedisScheduleContextStorage(provider, newLifeRedisConfigString, logger);
                });
            }

            return services;
        }
    }

}
