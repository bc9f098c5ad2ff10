/*
 * Hands out pipeline builders that resolve stage services from one service scope, created when the
 * factory is constructed.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Pipelines
{
    internal class PipelineBuilderFactory
    {
        private readonly IServiceProvider _serviceProvider;


        public PipelineBuilderFactory(IServiceScopeFactory serviceScopeFactory)
        {
            // The scope is created once per factory instance, and every builder from this factory
            // shares its provider. The factory is registered as transient, so each resolution gets
            // its own scope.
            _serviceProvider = serviceScopeFactory.CreateScope().ServiceProvider;
        }

        public PipelineBuilder CreateBuilder()
        {
            return new PipelineBuilder(_serviceProvider, _serviceProvider.GetService<ILoggerFactory>());
        }
    }
}
