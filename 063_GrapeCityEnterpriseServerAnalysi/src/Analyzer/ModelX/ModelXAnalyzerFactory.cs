/*
 * Builds ModelXAnalyzer instances on demand. The factory receives the shared services by
 * injection: storage sessions, logging, the MonetDb cluster client, the compressor, data source
 * bridges, context value providers, two result caches and configuration. It passes each of them
 * into every new analyzer, together with a principal made from the caller's claims and the
 * caller's access token. The factory keeps no per-caller state, so one instance can serve any
 * number of Create calls; the identity lives only in the analyzer it returns.
 */
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;

using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.MonetDb.Cluster.Client;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

using System.Collections.Generic;
using System.Security.Claims;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.ModelX
{
    internal class ModelXAnalyzerFactory : IModelXAnalyzerFactory
    {
        private readonly IStorageSessionFactory _sessionFactory;
        private readonly ILoggerFactory _loggerFactory;
        private readonly IMonetDbClusterClient _monetDbClusterClient;
        private readonly ILocalEntityCompressor _compressor;
        private readonly IDataSourceBridgeFactory _datasourceBridgeFactory;
        private readonly ContextValueProviderFactory _contextValueProviderFactory;
        /// <summary>
        /// Two caches with different key shapes: one keyed with dashboard data and per-entry
        /// expiration, one keyed by the model alone. Both go to every analyzer.
        /// </summary>
        private readonly IModelXAnalysisResultCache _directQueryResultCache;
        private readonly IModelCAnalysisResultCache _cacheModeResultCache;
        private readonly IConfiguration _configuration;

        public ModelXAnalyzerFactory(
            IStorageSessionFactory sessionFactory,
            ILoggerFactory loggerFactory, 
            IMonetDbClusterClient monetDbClusterClient,
            ILocalEntityCompressor compressor, 
            IDataSourceBridgeFactory datasourceBridgeFactory,
            ContextValueProviderFactory contextValueProviderFactory,
            IModelXAnalysisResultCache directQueryResultCache,
            IModelCAnalysisResultCache cacheModeResultCache,
            IConfiguration configuration)
        {
            this._sessionFactory = sessionFactory;
            this._loggerFactory = loggerFactory;
            this._monetDbClusterClient = monetDbClusterClient;
            this._compressor = compressor;
            this._datasourceBridgeFactory = datasourceBridgeFactory;
            this._contextValueProviderFactory = contextValueProviderFactory;
            _directQueryResultCache = directQueryResultCache;
            _cacheModeResultCache = cacheModeResultCache;
            _configuration = configuration;
        }

        public IModelXAnalyzer Create(IEnumerable<Claim> claims, string accessToken)
        {
            // The identity is built without an authentication type, so the principal reports
            // IsAuthenticated as false to any code that checks it.
            var identity = new ClaimsIdentity(claims);
            var _principal = new ClaimsPrincipal(identity);

            // A new analyzer is made on every call; two calls with the same claims yield separate
            // analyzers that share only the injected services.
            return new ModelXAnalyzer(_principal, accessToken, _sessionFactory, _loggerFactory, _monetDbClusterClient, _compressor, _datasourceBridgeFactory, _contextValueProviderFactory, _directQueryResultCache, _cacheModeResultCache, _configuration);
        }
    }
}
