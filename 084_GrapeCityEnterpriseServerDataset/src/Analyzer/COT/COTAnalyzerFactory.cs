/*
 * Builds COT analyzers on demand. The factory is registered as a singleton and takes the storage,
 * logging, configuration, result cache, cluster adapter and use-record services once in its
 * constructor. Each Create call passes them into a new COTAnalyzer along with a principal built
 * from the caller's claims. Every analyzer therefore shares those same service instances and
 * differs only in the identity it runs under.
 */
using System.Collections.Generic;
using Belrovan.CotManager.Facade;
using Grapecity.Enterprise.Server.Dataset.COT;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Server.Dataset.Analyzer.COT;

internal class COTAnalyzerFactory : ICOTAnalyzerFactory
{
    private readonly IStorageSessionFactory _sessionFactory;
    private readonly ILoggerFactory _loggerFactory;
    private readonly IConfiguration _configuration;
    private readonly ICOTAnalysisResultCache _resultCache;
    private readonly IMonetDbClusterAdapter _monetDbClusterAdapter;
    private readonly ICotUseRecordService _cotUseRecordService;

    public COTAnalyzerFactory(IStorageSessionFactory sessionFactory,
        ILoggerFactory loggerFactory,
        IConfiguration configuration,
        ICOTAnalysisResultCache resultCache,
        IMonetDbClusterAdapter monetDbClusterAdapter,
        ICotUseRecordService cotUseRecordService)
    {
        _sessionFactory = sessionFactory;
        _loggerFactory = loggerFactory;
        _configuration = configuration;
        _resultCache = resultCache;
        _monetDbClusterAdapter = monetDbClusterAdapter;
        _cotUseRecordService = cotUseRecordService;
    }

    /// <summary>
    /// Wraps the claims in a ClaimsIdentity with no authentication type, then in a ClaimsPrincipal,
    /// so the analyzer sees them as its user; the claims sequence is passed through as given.
    /// </summary>
    public ICOTAnalyzer Create(IEnumerable<System.Security.Claims.Claim> claims)
    {
        return new COTAnalyzer(new System.Security.Claims.ClaimsPrincipal(
            new System.Security.Claims.ClaimsIdentity(claims)),
            _sessionFactory, _loggerFactory, _configuration, _resultCache,
            _monetDbClusterAdapter,
            _cotUseRecordService);
    }
}

internal static class COTAnalyzerFactoryInjection
{
    public static IServiceCollection AddCOTAnalyzerFactory(this IServiceCollection services)
    {
        services.AddSingleton<ICOTAnalyzerFactory, COTAnalyzerFactory>();
        return services;
    }
}
