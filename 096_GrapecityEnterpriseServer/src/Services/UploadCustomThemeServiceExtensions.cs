/*
 * Registers the upload custom theme service as a singleton. A Redis-backed implementation is
 * chosen when EnableMultipleServers parses as true, and an in-memory one otherwise.
 */
using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Services
{
    internal static class UploadCustomThemeServiceExtensions
    {
        public static IServiceCollection AddUploadCustomThemeService(this IServiceCollection services, IConfiguration configuration)
        {
            var multipleServersResult = bool.TryParse(configuration[ConfigurationKeys.EnableMultipleServers], out bool mutipleServers);
            bool multipleServers = multipleServersResult && mutipleServers;

            if (multipleServers)
            {
                var strs = configuration[ConfigurationKeys.DistributedMemoryCache_ConfigString];
                if (string.IsNullOrEmpty(strs))
                {
                    // Multiple-server mode requires the Redis connection string, so startup fails
                    // without it.
                    throw new Exception("Invalid redis config string configuration.");
                }
                // The Redis instance is built here from the connection string and configuration,
                // not by the container.
                services.AddSingleton<IUploadCustomThemeService>(new RedisUploadCustomThemeService(strs, configuration));
            }
            else
            { 
                services.AddSingleton<IUploadCustomThemeService, MemoryUploadCustomThemeService>();
            }
            return services;
        }
    }
}
