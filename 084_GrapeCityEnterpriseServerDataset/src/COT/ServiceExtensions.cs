/*
 * Registers IAnalysisDbInfoProvider as a singleton whose factory calls builder with the service
 * provider on first resolution. The nested provider keeps the resulting AnalysisDbInfo and returns
 * it as is from every GetDbInfo call.
 */
using System;
using GrapeCity.Enterprise.CotManager.Abstractions;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Dataset.COT
{
    internal static class ServiceExtensions
    {
        public static IServiceCollection AddAnalysisDbInfoProvider(this IServiceCollection services, Func<IServiceProvider, AnalysisDbInfo> builder)
        {
            return services.AddSingleton<IAnalysisDbInfoProvider>((IServiceProvider svc) =>
             new AnalysisDbInfoProvider(builder(svc)));
        }

        private class AnalysisDbInfoProvider : IAnalysisDbInfoProvider
        {
            private readonly AnalysisDbInfo _staticDbInfo;
            public AnalysisDbInfoProvider(AnalysisDbInfo staticDbInfo) => _staticDbInfo = staticDbInfo;
            public AnalysisDbInfo GetDbInfo() => _staticDbInfo;
        }
    }
}
