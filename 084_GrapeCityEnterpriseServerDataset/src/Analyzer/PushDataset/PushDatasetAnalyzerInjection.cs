/*
 * Registers the push-dataset analyzer and a factory that builds analyzers bound to a given set of
 * claims. The factory is a singleton. It keeps the storage session factory, logger factory,
 * configuration, result cache and database adapter it receives, and hands those same instances to
 * every analyzer it creates.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Security.Claims;
using Microsoft.Extensions.Configuration;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Logging;
using Grapecity.Enterprise.Server.Dataset.Services;
namespace Grapecity.Enterprise.Server.Dataset.Analyzer.PushDataset
{
    internal static class PushDatasetAnalyzerInjection
    {
        public static IServiceCollection AddPushDatasetAnalyzer(this IServiceCollection services)
        {
            // Scoped, so the container gives one analyzer per service scope. Analyzers from this
            // registration do not come through the factory.
            return services.AddScoped<IPushDatasetAnalyzer, PushDatasetAnalyzer>();
        }
    }

    internal class PushDatasetAnalyzerFactory : IPushDatasetAnalyzerFactory
    {
        private readonly IStorageSessionFactory _sessionFactory;
        private readonly ILoggerFactory _loggerFactory;
        private readonly IConfiguration _configuration;
        private readonly IPushDatasetAnalysisResultCache _resultCache;
        private readonly IPushDatasetDatabaseAdapter _monetDbOperationService;

        public PushDatasetAnalyzerFactory(IStorageSessionFactory sessionFactory, ILoggerFactory loggerFactory, IConfiguration configuration, IPushDatasetAnalysisResultCache resultCache, IPushDatasetDatabaseAdapter monetDbOperationService)
        {
            _sessionFactory = sessionFactory;
            _loggerFactory = loggerFactory;
            _configuration = configuration;
            _resultCache = resultCache;
            _monetDbOperationService = monetDbOperationService;
        }

        /// <summary>
        /// Each call wraps the claims in a new identity and principal and returns a new analyzer.
        /// Analyzers made for different callers share only the held services.
        /// </summary>
        public IPushDatasetAnalyzer Create(IEnumerable<Claim> claims)
        {
            return new PushDatasetAnalyzer(new ClaimsPrincipal(new ClaimsIdentity(claims)), _sessionFactory, _loggerFactory, _configuration, _resultCache, _monetDbOperationService);
        }
    }

    internal static class PushDatasetAnalyzerFactoryInjection
    {
        public static IServiceCollection AddPushDatasetAnalyzerFactory(this IServiceCollection services)
        {
            return services.AddSingleton<IPushDatasetAnalyzerFactory, PushDatasetAnalyzerFactory>();
        }
    }
}
