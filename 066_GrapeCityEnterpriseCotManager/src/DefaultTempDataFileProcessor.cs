/*
 * Moves locally generated temp data files to a database node through the cluster client, and later
 * removes them. ProcessTempDataFile returns the remote file paths together with a transport id.
 * OnPurgeTempDataFiles hands that id back to the client for cleanup, so a caller keeps the id
 * between the two calls. On failure, both methods log a warning and rethrow the original
 * exception.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Belrovan.CotManager.Facade;
using GrapeCity.Enterprise.CotManager.Abstractions;
using GrapeCity.Enterprise.CotManager.Internal;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace GrapeCity.Enterprise.CotManager
{
    internal class DefaultTempDataFileProcessor : ITempDataFileProcessor
    {
        private readonly ILogger _logger;
        private readonly IMonetDbClusterClient _monetDbClusterClient;
        
        public DefaultTempDataFileProcessor(IServiceProvider svc)
        {
            _logger = svc.GetRequiredService<ILoggerFactory>()?.CreateLogger<DefaultTempDataFileProcessor>()
                      ?? NullLogger<DefaultTempDataFileProcessor>.Instance;
            _monetDbClusterClient = svc.GetRequiredService<IMonetDbClusterClient>();
        }

        public async Task OnPurgeTempDataFiles(AnalysisDbInfo dbInfo, string? transportId)
        {
            _logger.LogDebug("begin purge files...");
            try
            {
                // The ! does no runtime check, so a null id from ProcessTempDataFile is passed on
                // to the client as it is.
                await _monetDbClusterClient.CleanupTransportFiles(transportId!, dbInfo.Convert());
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "purge files failed");
                // A bare throw keeps the original exception and its stack trace; the log entry is
                // added without wrapping the exception.
                throw;
            }
        }

        public async Task<(string[] targetTempDataFiles, string transportId)> ProcessTempDataFile(AnalysisDbInfo dbInfo, string[] localTempDataFiles)
        {
            _logger.LogDebug("begin transfer files...");

            try
            {
                var result = await _monetDbClusterClient.TransportFiles(localTempDataFiles, dbInfo.Convert());

                string? transportId = null;
                // Only a RemoteCopy transfer yields a transport id. Any other status returns a
                // null id alongside the remote paths.
                if (result.TransportStatus is TransportStatus.RemoteCopy)
                {
                    transportId = (string) result.TransportID!;
                }

                return (result.RemoteFilePaths, transportId);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "transfer files failed");
                throw;
            }
        }
        
    }
}
