/*
 * Registers the MonetDB cluster services in the DI container and returns the collection for
 * chaining.
 */
using System;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Servicing;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Pipelines;
using Microsoft.Extensions.DependencyInjection;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities
{
    public static class ServiceExtension
    {
        public static IServiceCollection AddMonetDbClusterFunctionalities(this IServiceCollection services,
            Func<IServiceProvider, string>? tempDataFileDirectory = null, Func<IServiceProvider, int>? writeFileBufferSize = null)
        {
            // Both callbacks run when the configuration singleton is first resolved. The directory
            // stays null when no callback is given, and the buffer size defaults to 8388608 (8 ×
            // 1024 × 1024).
            services.AddSingleton<IFileGeneratorConf>(provider => new FileGeneratorConf(tempDataFileDirectory?.Invoke(provider), 10, writeFileBufferSize?.Invoke(provider) ?? 8388608));
            services.AddSingleton<ITempDirectoryProvider, TempDirectoryProvider>();
            services.AddSingleton<IInputFileGenerator, InputFileGenerator>();
            services.AddSingleton<IColumnWriterFactory, ColumnWriterFactory>();
            // Transient, so each resolution creates a new PipelineBuilderFactory and with it a new
            // scope. The singleton MonetDbCacheFactory receives one and builds its pipelines once.
            services.AddTransient<PipelineBuilderFactory>(); 
            services.AddSingleton<MonetDbSqlBuilder>();
            services.AddSingleton<MonetDbNamePatcher>();
            services.AddSingleton<IMonetDbCacheFactory, MonetDbCacheFactory>();
            return services;
        }
    }
}
