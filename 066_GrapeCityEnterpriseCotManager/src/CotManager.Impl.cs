/*
 * Sends create/update/delete SQL to a MonetDB node through the cluster client as a DDL command. If
 * the failure looks like a concurrency conflict, Redirect tries again after a fixed 200 ms pause,
 * for at most maxRetry attempts in all. It stops at the first success, and any other exception
 * reaches the caller unchanged.
 */
using System;
using System.Threading.Tasks;
using Belrovan.CotManager.Facade;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.CotManager.Internal;
using GrapeCity.Enterprise.CotManager.Internal.Servicing;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using GrapeCity.Enterprise.CotManager.Abstractions;
using GrapeCity.Enterprise.CotManager.Internal.Writers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;

namespace GrapeCity.Enterprise.CotManager
{
    /// <summary>
    /// DefaultCUDSqlRedirector
    /// </summary>
    public class DefaultCUDSqlRedirector : ICUDSQLRedirector
    {
        #nullable disable
        private readonly ILoggerFactory _loggerFactory;
        private readonly ILogger _logger;
        private readonly IMonetDbClusterClient _monetDbClusterClient;

        public DefaultCUDSqlRedirector(ILoggerFactory loggerFactory, IMonetDbClusterClient monetDbClusterClient)
        {
            _loggerFactory = loggerFactory;
            _monetDbClusterClient = monetDbClusterClient;
            // When no logger factory is given, a no-op logger is used, so the logging calls never
            // meet a null logger.
            _logger = _loggerFactory?.CreateLogger<DefaultCUDSqlRedirector>() ?? new NullLogger<DefaultCUDSqlRedirector>();

            _logger.LogDebug($"ICUDSQLRedirector service started.");
        }

        /// <summary>
        /// This api is for internal use only. and may change in future.
        /// </summary>
        public async Task Redirect(AnalysisDbInfo dbInfo, string sql, int maxRetry)
        {
            int retry = 0;

            // The post-increment counts attempts from 1, so with maxRetry 3 the body runs for
            // retry 1, 2 and 3. A maxRetry of zero or less runs nothing and returns without
            // sending the SQL.
            while (retry++ < maxRetry)
            {
                try
                {
                    await _monetDbClusterClient.RunDDLCommandAsync(sql, dbInfo.Convert(), true);

                    break;
                }
                catch (Exception ex) when (IsConcurrencyException(ex) && retry < maxRetry)
                {
                    // This is reached only while another attempt remains; on attempt maxRetry the
                    // filter is false and the conflict propagates.
                    await Task.Delay(200);
                }
            }
        }

        /// <summary>
        /// Both tests must hold: the message contains "40000" literally and contains "concurrency"
        /// in any letter case.
        /// </summary>
        private static bool IsConcurrencyException(Exception monetEx)
        {
            return monetEx.Message.Contains("40000")
                   && monetEx.Message.ToLowerInvariant().Contains("concurrency");
        }
    }
}
