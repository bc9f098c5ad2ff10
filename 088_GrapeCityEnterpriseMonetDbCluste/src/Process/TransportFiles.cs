/*
 * Pipeline stage that sends each usable entity's local files to the context's MonetDB node and
 * records the resulting remote paths on the context for later stages. Entities without files get
 * an empty remote list, and a transport failure is recorded against that entity without stopping
 * the others. The rest of the pipeline runs inside the try, so remote copies stay in place while
 * later stages use them. The finally block then starts cleanup for each remote-copy transport and
 * waits until every cleanup finishes or the context token is cancelled. Cleanup failures are
 * logged and swallowed.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Exceptions;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Helpers;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Pipelines;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Process
{
    internal class TransportFiles : IPipelineStage
    {
        private readonly IMonetDbClusterClient _client;
        private readonly StageCallDelegate _next;
        private readonly ILogger _logger;

        public TransportFiles(StageCallDelegate next, IMonetDbClusterClient client, ILoggerFactory loggerFactory)
        {
            _next = next;
            _client = client;
            _logger = (ILogger?)loggerFactory?.CreateLogger<TransportFiles>() ?? NullLogger<TransportFiles>.Instance;
        }

        public async Task ProcessAsync(GetDataContext context)
        {
            var node = context.MonetDbNode ?? throw Exceptions.CannotGetMonetDbNode();
            // Holds ids of transports that made remote copies; it is read in the finally block
            // after the rest of the pipeline has run.
            var transports = new List<string>();

            try
            {
                var entities = context.UsableEntities.ToArray();

                foreach (var entity in entities)
                {
                    var files = context.GetLocalFiles(entity);
                    try
                    {
                        if (files.Length == 0)
                        {
                            _logger.LogInformation("There are currently no files to be transferred, it will be skipped");
                            // The empty list is still recorded, so the entity's remote files are
                            // set, just with nothing in them.
                            context.AddRemoteFiles(entity, files);
                            continue;
                        }

                        context.LogBeginTransportFiles(entity, files);
                        var result = await _client.TransportFiles(files, node, context.Token).ConfigureAwait(false);
                        context.LogEndTransportFiles(entity, result.RemoteFilePaths, result.TransportStatus);
                        // Only remote copies are tracked for cleanup; local references need no
                        // follow-up.
                        if (result.TransportStatus == TransportStatus.RemoteCopy)
                            transports.Add(result.TransportID);

                        // Remote paths are recorded whatever the transport status, so later stages
                        // read them the same way in every case.
                        context.AddRemoteFiles(entity, result.RemoteFilePaths);
                    }
                    catch (MonetDbClusterException ex)
                    {
                        // Cluster errors are wrapped with the local files and node attached as
                        // extra info; any other exception is recorded as thrown.
                        ClusterFunctionalitiesException functionalitiesException = Exceptions.FailedToTransportFiles(ex)
                            .AddInfo("LocalFiles", files)
                            .AddInfo("Node", node);
                        context.AddFailResult(entity, functionalitiesException, typeof(TransportFiles));
                    }
                    catch (Exception ex)
                    {
                        context.AddFailResult(entity, ex, typeof(TransportFiles));
                    }
                }

                // Awaiting the rest of the pipeline inside the try keeps the remote files in place
                // until later stages are done with them.
                await _next(context).ConfigureAwait(false);
            }
            finally
            {
                if (transports.Any())
                {
                    // Any exception while starting or awaiting cleanup is swallowed, so it cannot
                    // replace the pipeline's own result or exception coming out of the finally
                    // block.
                    try
                    {
                        _logger.LogDebug("Start cleaning up remote temp binary data files");
                        var tasks = new List<Task>();
                        foreach (var transportID in transports)
                        {
                            // The continuation logs a failed or cancelled cleanup as a warning, so
                            // each added task completes whether or not its cleanup succeeded.
                            var task = _client.CleanupTransportFiles(transportID, node)
                                .ContinueWith(t =>
                                {
                                    if (!t.IsCompletedSuccessfully)
                                    {
                                        _logger.LogWarning(t.Exception, "clean up remote files failed");
                                    }
                                });
                            tasks.Add(task);
                        }

                        // The completion source turns token cancellation into a task, so the wait
                        // can end early without cancelling the cleanups. An already cancelled
                        // token ends the wait at once. The registration is disposed after the
                        // wait.
                        var tcs = new TaskCompletionSource<bool>();
                        var token = context.Token;
                        using (token.UnsafeRegister(s => ((TaskCompletionSource<bool>)s!).TrySetResult(true), tcs))
                            await Task.WhenAny(Task.WhenAll(tasks), tcs.Task).ConfigureAwait(false);
                    }
                    catch { }
                }
            }
        }
    }
}
