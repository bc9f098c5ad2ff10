/*
 * Builds a stream dataset analyzer for a given set of claims. The factory keeps the five
 * dependencies it receives at construction and passes the same instances to every analyzer it
 * creates. Each call wraps the claims in a new identity and principal. The factory is registered
 * as a singleton.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
namespace Grapecity.Enterprise.Server.Dataset.Analyzer.StreamDataset
{
    using System.Collections.Generic;
    using System.Security.Claims;
    using GrapeCity.Enterprise.AnalysisService.Facade;
    using global::Grapecity.Enterprise.Server.Services;
    using global::GrapeCity.Enterprise.Storage.Facade;
    internal class StreamDatasetAnalyzerFactory : IStreamDatasetAnalyzerFactory
    {
        private readonly IStorageSessionFactory _sessionFactory;
        private readonly ILoggerFactory _loggerFactory;
        private readonly IConfiguration _configuration;
        private readonly IStreamDatasetAnalysisResultCache _resultCache;
        private readonly IDatabaseOperationService _duckDbOperationService;
        public StreamDatasetAnalyzerFactory(
            IStorageSessionFactory sessionFactory,
            ILoggerFactory loggerFactory,
            IConfiguration configuration,
            IStreamDatasetAnalysisResultCache resultCache,
            IDatabaseOperationService duckDbOperationService)
        {
            _sessionFactory = sessionFactory;
            _loggerFactory = loggerFactory;
            _configuration = configuration;
            _resultCache = resultCache;
            _duckDbOperationService = duckDbOperationService;
        }
        public IStreamDatasetAnalyzer Create(IEnumerable<Claim> claims)
        {
            // Returns a new analyzer on each call, so no analyzer instance is shared between
            // callers. The ClaimsIdentity is built without an authentication type, so the
            // principal's IsAuthenticated is false whatever the claims.
            return new StreamDatasetAnalyzer(
                new ClaimsPrincipal(new ClaimsIdentity(claims)),
                _sessionFactory,
                _loggerFactory,
                _configuration,
                _resultCache,
                _duckDbOperationService
            );
        }
    }
    internal static class StreamDatasetAnalyzerFactoryInjection
    {
        public static IServiceCollection AddStreamDatasetAnalyzerFactory(this IServiceCollection services)
        {
            // As a singleton, its constructor dependencies are resolved once and kept for the life
            // of the container, and every analyzer it creates shares them.
            return services.AddSingleton<IStreamDatasetAnalyzerFactory, StreamDatasetAnalyzerFactory>();
        }
    }
}
