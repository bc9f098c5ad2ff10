/*
 * Provides a cluster client that turns each public call into a request message for one local
 * Akka.NET "bus" actor and awaits its typed reply. Every operation follows the same order:
 * validate arguments, CheckAvailable, wait on the readiness task that the bus actor completes,
 * create a GUID query id, link the caller's token to a CancelQueryMessage, Ask with the shutdown
 * token, then return the reply's data or throw MonetDbClusterException when it reports failure.
 * InitActorSystem builds the actor system, readiness task, bus actor and shutdown token source,
 * and registers coordinated-shutdown tasks that hand InitActorSystem to RestartSystemTool. The
 * fields are replaced whenever InitActorSystem runs again, so calls always read the current
 * instances.
 */
using Grapecity.Enterprise.MonetDb.Cluster.Client.Actors;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Messages;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Configuration;
using Microsoft.Extensions.Logging;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;
using Grapecity.Enterprise.MonetDb.Cluster.Common;
using Akka.Configuration;
using Akka.DependencyInjection;
using Microsoft.Extensions.Options;
using Akka.Cluster.SBR;
using Akka;
using Akka.Actor;
using Akka.Actor.Setup;
using System;
using System.Threading;
using System.Threading.Tasks;
using Akka.Dispatch;
using Akka.Event;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Configuration;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Model;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Tools;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Exceptions;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client
{
    /// <summary>
    /// Callers need to know only that every public method may fail with MonetDbClusterException,
    /// either from an unsuccessful reply or from the shutdown and readiness checks below.
    /// </summary>
    internal class AkkaMonetDbClusterClient : IMonetDbClusterClient, IApplicationEvent
    {
        /// <summary>
        /// Raised through EnterMaintenanceCallback_Impl, which is what the bus actor receives, so
        /// handlers added after the actor is created are still invoked.
        /// </summary>
        public event Action<CancellationToken> EnterMaintenanceCallback;
        private readonly MonetDbClientConfig _config;
        private readonly ILogger _logger;
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Each InitActorSystem installs a fresh source and disposes the old one. Its token is
        /// passed to every Ask, so cancelling it ends all pending requests, and its cancelled state
        /// also makes CheckAvailable refuse new ones.
        /// </summary>
        private CancellationTokenSource _shutdown;
        /// <summary>
        /// Handed to ClientBusActor at creation; completing it releases every caller blocked in
        /// ClusterReady.
        /// </summary>
        private TaskCompletionSource<bool> _clusterReady;
        private ActorSystem _system;
        private IActorRef _clientActor;
        /// <summary>
        /// Set false by a coordinated-shutdown task and true at the end of InitActorSystem, on
        /// threads other than the callers', hence volatile.
        /// </summary>
        private volatile bool _start;

        /// <summary>
        /// Building the client starts the actor system immediately, so a constructed instance can
        /// serve requests once the readiness task completes.
        /// </summary>
        public AkkaMonetDbClusterClient(ILogger<AkkaMonetDbClusterClient> logger, IOptions<MonetDbClientConfig> options, IServiceProvider serviceProvider)
        {
            _logger = logger;
            _config = options.Value;
            _serviceProvider = serviceProvider;
            InitActorSystem();
        }

        /************************************************************
         * Client Interface Impl
         ************************************************************/

        /// <summary>
        /// Return An Available MonetDb Node for specified schema
        /// <para>Throw MonetDbClusterException if no available node is found or unexpected error occurred</para>
        /// </summary>
        public Task<MonetDbNode> FindMonetDbNodeAsync(string schemaName, CancellationToken token = default)
        {
            // A null table name means the request is scoped to the schema only.
            return FindMonetDbNodeAsync(schemaName, null, token);
        }

        /// <summary>
        /// Same request pipeline as the other public methods; the table name is sent as given and
        /// may be null.
        /// </summary>
        public async Task<MonetDbNode> FindMonetDbNodeAsync(string schemaName, string tableName, CancellationToken token = default)
        {
            // Both null and empty names raise ArgumentNullException rather than ArgumentException.
            if (string.IsNullOrEmpty(schemaName))
            {
                throw new ArgumentNullException(nameof(schemaName));
            }
            // Checked before waiting, so calls made while the system is restarting fail at once
            // instead of blocking on readiness.
            CheckAvailable();
            // Can throw MonetDbClusterException when the cluster does not become ready within the
            // configured wait or the caller cancels during the wait.
            await ClusterReady(token).ConfigureAwait(false);
            // The query id is the key that ties this request to a later CancelQueryMessage.
            String queryId = CreateQueryId();
            // A token that is already cancelled throws here, before the try block, so it surfaces
            // as a plain OperationCanceledException with nothing to unregister.
            CancellationTokenRegistration? registration = RegisterCancel(token, queryId);
            try
            {
                // The caller's token is deliberately not given to Ask; its cancellation reaches
                // the bus actor only as a CancelQueryMessage, while Ask itself stops early only
                // when the shutdown token is cancelled.
                var response = await _clientActor.Ask<Client_FindMonetDbNodeResponseMessage>(
                    new Client_FindMonetDbNodeRequestMessage()
                    {
                        QueryId = queryId,
                        SchemaName = schemaName,
                        TableName = tableName
                    }, _shutdown.Token).ConfigureAwait(false);
                if (response.Success)
                {
                    return response.Node;
                }

                // A reply that arrives without success carries its own error code and cause, which
                // are passed through unchanged.
                throw new MonetDbClusterException(response.ErrorCode, response.FailureCause);
            }
            catch (OperationCanceledException e)
            {
                // Both the token identity and its cancelled state are checked, so only
                // cancellation caused by the client's own shutdown becomes the shutdown error; any
                // other cancellation is rethrown.
                if (e.CancellationToken == _shutdown.Token && _shutdown.IsCancellationRequested)
                {
                    throw new MonetDbClusterException(100000007,
                        "The cluster client system is shutting down", e);
                }

                throw e;
            }
            finally
            {
                // Unregistering stops a late cancellation of the caller's token from sending a
                // CancelQueryMessage for a query that has already finished.
                registration?.Unregister();
            }
        }

        /// <summary>
        /// Return An Available MonetDb Node for specified schema
        /// <para>Throw MonetDbClusterException if no available node is found or unexpected error occurred</para>
        /// </summary>
        public Task<MonetDbNode> SelectOneAvailableNodeAsync(string schemaName, TimeSpan? timeout = null, CancellationToken token = default)
        {
            // Delegates with a null table name; the timeout and token pass through unchanged.
            return SelectOneAvailableNodeAsync(schemaName, null, timeout, token);
        }

        /// <summary>
        /// The timeout travels to the bus actor as milliseconds, and Ask itself gets no timeout, so
        /// the wait is bounded only by the actor's reply or by shutdown.
        /// </summary>
        public async Task<MonetDbNode> SelectOneAvailableNodeAsync(string schemaName, string tableName, TimeSpan? timeout = null, CancellationToken token = default)
        {
            if (string.IsNullOrEmpty(schemaName))
            {
                throw new ArgumentNullException(nameof(schemaName));
            }

            // No timeout becomes Timeout.Infinite (-1). The cast truncates fractions, so 1.5
            // seconds becomes 1500 and 2.9 milliseconds becomes 2.
            int timeoutMs = timeout.HasValue
                ? (int)timeout.Value.TotalMilliseconds
                : Timeout.Infinite;
            // Values below -1 are refused: a timeout of -5 ms gives -5 and throws, while
            // Timeout.InfiniteTimeSpan gives -1 and is accepted as an infinite wait.
            if (timeoutMs < Timeout.Infinite || timeoutMs > int.MaxValue)
            {
                throw new ArgumentOutOfRangeException(nameof(timeout), timeout,
                    "The timeout must represent a value between -1 and Int32.MaxValue, inclusive.");
            }

            CheckAvailable();
            await ClusterReady(token).ConfigureAwait(false);
            String queryId = CreateQueryId();
            CancellationTokenRegistration? registration = RegisterCancel(token, queryId);
            try
            {
                // MillisecondsTimeout tells the actor how long it may wait for an available node
                // before it replies.
                var response = await _clientActor.Ask<Client_SelectOneAvailableMonetDbNodeResponseMessage>(new Client_SelectOneAvailableMonetDbNodeRequestMessage()
                {
                    QueryId = queryId,
                    SchemaName = schemaName,
                    TableName = tableName,
                    MillisecondsTimeout = timeoutMs
                }, _shutdown.Token).ConfigureAwait(false);
                if (response.Success)
                {
                    return response.Node;
                }

                throw new MonetDbClusterException(response.ErrorCode,response.FailureCause);
            }
            catch (OperationCanceledException e)
            {
                if (e.CancellationToken == _shutdown.Token && _shutdown.IsCancellationRequested)
                {
                    throw new MonetDbClusterException(100000007,
                        "The cluster client system is shutting down", e);
                }

                throw e;
            }
            finally
            {
                registration?.Unregister();
            }
        }

        /// <summary>
        /// Return All MonetDb Node In Cluster
        /// <para>Throw MonetDbClusterException if unexpected error occurred</para>
        /// </summary>
        public async Task<MonetDbNode[]> GetAllMonetDbNodesAsync(CancellationToken token = default)
        {
            // No arguments to validate, so this goes straight to the availability and readiness
            // checks.
            CheckAvailable();
            await ClusterReady(token).ConfigureAwait(false);
            String queryId = CreateQueryId();
            CancellationTokenRegistration? registration = RegisterCancel(token, queryId);
            try
            {
                var response = await _clientActor.Ask<Client_GetAllMonetDbNodesResponseMessage>(new Client_GetAllMonetDbNodesRequestMessage()
                {
                    QueryId = queryId
                }, _shutdown.Token).ConfigureAwait(false);
                if (response.Success)
                {
                    // Nodes is returned exactly as the reply holds it.
                    return response.Nodes;
                }

                throw new MonetDbClusterException(response.ErrorCode, response.FailureCause);
            }
            catch (OperationCanceledException e)
            {
                if (e.CancellationToken == _shutdown.Token && _shutdown.IsCancellationRequested)
                {
                    throw new MonetDbClusterException(100000007,
                        "The cluster client system is shutting down", e);
                }

                throw e;
            }
            finally
            {
                registration?.Unregister();
            }
        }

        /// <summary>
        /// The lambda reads _system when it is called, not now, so after a restart the tool sees
        /// the replacement system rather than the one present at registration.
        /// </summary>
        public void RegisterStop(CancellationToken stopToken)
        {
            RestartSystemTool.RegisterStop(stopToken, () => _system);
        }

        /// <summary>
        /// Run ddl command
        /// </summary>
        public async Task RunDDLCommandAsync(string command, MonetDbNode node, bool waitingForLock = false, CancellationToken token = default)
        {
            // An empty command is refused in the same way as a null one.
            if (string.IsNullOrEmpty(command))
            {
                throw new ArgumentNullException(nameof(command));
            }

            if (node == null)
            {
                throw new ArgumentNullException(nameof(node));
            }
            CheckAvailable();
            await ClusterReady(token).ConfigureAwait(false);
            String queryId = CreateQueryId();
            CancellationTokenRegistration? registration = RegisterCancel(token, queryId);
            try
            {
                // WaitingForLock is forwarded as is; whether the command waits for a lock is
                // decided on the actor side.
                var response = await _clientActor.Ask<Client_RunDDLCommandResponseMessage>(new Client_RunDDLCommandRequestMessage()
                {
                    QueryId = queryId,
                    Command = command,
                    Node = node,
                    WaitingForLock = waitingForLock,
                },_shutdown.Token).ConfigureAwait(false);
                // A successful reply carries no data, so only failure is acted on.
                if (!response.Success)
                {
                    throw new MonetDbClusterException(response.ErrorCode, response.FailureCause);
                }
            }
            catch (OperationCanceledException ex)
            {
                if (ex.CancellationToken == _shutdown.Token && _shutdown.IsCancellationRequested)
                {
                    throw new MonetDbClusterException(100000007,
                        "The cluster client system is shutting down", ex);
                }

                throw ex;
            }
            finally
            {
                registration?.Unregister();
            }
        }

        /// <summary>
        /// Run write command
        /// </summary>
        public async Task RunWriteCommandAsync(string command, MonetDbNode node, string schemaName, string tableName, bool addStatistics,
            bool waitingForLock = false, CancellationToken token = default)
        {
            // Only the command and node are validated; schemaName and tableName may be null or
            // empty and are sent unchanged.
            if (string.IsNullOrEmpty(command))
            {
                throw new ArgumentNullException(nameof(command));
            }

            if (node == null)
            {
                throw new ArgumentNullException(nameof(node));
            }

            CheckAvailable();
            await ClusterReady(token).ConfigureAwait(false);
            String queryId = CreateQueryId();
            CancellationTokenRegistration? registration = RegisterCancel(token, queryId);
            try
            {
                // AddStatistics and WaitingForLock are forwarded flags; this method only checks
                // whether the reply succeeded.
                var response = await _clientActor.Ask<Client_RunWriteCommandResponseMessage>(
                    new Client_RunWriteCommandRequestMessage()
                    {
                        QueryId = queryId,
                        Command = command,
                        Node = node,
                        SchemaName = schemaName,
                        TableName = tableName,
                        AddStatistics = addStatistics,
                        WaitingForLock = waitingForLock
                    }, _shutdown.Token).ConfigureAwait(false);

                if (!response.Success)
                {
                    throw new MonetDbClusterException(response.ErrorCode, response.FailureCause);
                }
            }
            catch (OperationCanceledException ex)
            {
                if (ex.CancellationToken == _shutdown.Token && _shutdown.IsCancellationRequested)
                {
                    throw new MonetDbClusterException(100000007,
                        "The cluster client system is shutting down", ex);
                }

                throw ex;
            }
            finally
            {
                registration?.Unregister();
            }
        }

        /// <summary>
        /// Returns how the files were made available on the node, together with an id that
        /// CleanupTransportFiles later takes as a string.
        /// </summary>
        public async Task<TransportResult> TransportFiles(string[] filePaths, MonetDbNode node, CancellationToken token = default)
        {
            // A null array and an empty array both throw ArgumentNullException, so at least one
            // path is always sent.
            if (filePaths == null || filePaths.Length == 0)
            {
                throw new ArgumentNullException(nameof(filePaths));
            }

            if (node == null)
            {
                throw new ArgumentNullException(nameof(node));
            }

            CheckAvailable();
            await ClusterReady(token).ConfigureAwait(false);
            String queryId = CreateQueryId();
            CancellationTokenRegistration? registration = RegisterCancel(token, queryId);
            try
            {
                var response =
                    await _clientActor.Ask<Client_TransportFilesResponseMessage>(new Client_TransportFilesRequestMessage()
                    {
                        QueryId = queryId,
                        FilePaths = filePaths,
                        Node = node
                    }, _shutdown.Token).ConfigureAwait(false);

                // IsRemoting maps to a remote copy; otherwise the files are referenced where they
                // already are.
                if (response.Success)
                {
                    // The reply's transport id is converted to the TransportID type, and the
                    // reply's remote paths are returned unchanged.
                    return new TransportResult()
                    {
                        TransportID = (TransportID)response.TransportId,
                        RemoteFilePaths = response.RemoteFilePaths,
                        TransportStatus = response.IsRemoting ? TransportStatus.RemoteCopy : TransportStatus.LocalReference
                    };
                }

                throw new MonetDbClusterException(response.ErrorCode, response.FailureCause);
            }
            catch (OperationCanceledException e)
            {
                if (e.CancellationToken == _shutdown.Token && _shutdown.IsCancellationRequested)
                {
                    throw new MonetDbClusterException(100000007,
                        "The cluster client system is shutting down", e);
                }

                throw e;
            }
            finally
            {
                registration?.Unregister();
            }
        }

        /// <summary>
        /// Takes the transport id from an earlier TransportFiles result and asks the node to remove
        /// what was transported under it.
        /// </summary>
        public async Task CleanupTransportFiles(string transportId, MonetDbNode node, CancellationToken token = default)
        {
            if (String.IsNullOrEmpty(transportId))
            {
                throw new ArgumentNullException(nameof(transportId));
            }

            if (node == null)
            {
                throw new ArgumentNullException(nameof(node));
            }
            CheckAvailable();
            await ClusterReady(token).ConfigureAwait(false);
            String queryId = CreateQueryId();
            CancellationTokenRegistration? registration = RegisterCancel(token, queryId);
            try
            {
                var response = await _clientActor.Ask<Client_CleanupTransportFilesResponseMessage>(new Client_CleanupTransportFilesRequestMessage()
                {
                    QueryId = queryId,
                    TransportId = transportId,
                    Node = node
                }, _shutdown.Token).ConfigureAwait(false);
                if (!response.Success)
                {
                    throw new MonetDbClusterException(response.ErrorCode, response.FailureCause);
                }
            }
            catch (OperationCanceledException ex)
            {
                if (ex.CancellationToken == _shutdown.Token && _shutdown.IsCancellationRequested)
                {
                    throw new MonetDbClusterException(100000007,
                        "The cluster client system is shutting down", ex);
                }

                throw ex;
            }
            finally
            {
                registration?.Unregister();
            }
        }

        /// <summary>
        /// Maps the flag onto the timeout overload: true becomes Timeout.InfiniteTimeSpan (wait
        /// without limit) and false becomes TimeSpan.Zero (do not wait).
        /// </summary>
        public Task<LockResult> TryGetExclusiveLock(string key, MonetDbNode node, bool waitingForLock,
            string lockNo = null, TimeSpan? expireTime = null,
            CancellationToken token = default)
        {
            return TryGetExclusiveLock(key, node, lockNo, waitingForLock ? Timeout.InfiniteTimeSpan : TimeSpan.Zero,
                expireTime, token);
        }

        /// <summary>
        /// A null timeout and a null expireTime are both sent as null; interpreting them is left to
        /// the actor side.
        /// </summary>
        public async Task<LockResult> TryGetExclusiveLock(string key, MonetDbNode node, string lockNo = null,
            TimeSpan? timeout = null, TimeSpan? expireTime = null,
            CancellationToken token = default)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (node == null)
            {
                throw new ArgumentNullException(nameof(node));
            }
            CheckAvailable();
            await ClusterReady(token).ConfigureAwait(false);
            String queryId = CreateQueryId();
            CancellationTokenRegistration? registration = RegisterCancel(token, queryId);
            try
            {
                var response = await _clientActor.Ask<Client_GetExclusiveLockResponseMessage>(new Client_GetExclusiveLockRequestMessage()
                {
                    QueryId = queryId,
                    Node = node,
                    Key = key,
                    LockNo = lockNo,
                    Timeout = timeout,
                    ExpireTime = expireTime
                },_shutdown.Token).ConfigureAwait(false);
                // Success means a reply without error, not that the lock was acquired; LockTaken
                // may still be false, and callers must use the returned LockNo, not the argument.
                if (response.Success)
                {
                    return new LockResult()
                    {
                        LockTaken = response.LockTaken,
                        LockNo = response.LockNo
                    };
                }

                throw new MonetDbClusterException(response.ErrorCode, response.FailureCause);
            }
            catch (OperationCanceledException e)
            {
                if (e.CancellationToken == _shutdown.Token && _shutdown.IsCancellationRequested)
                {
                    throw new MonetDbClusterException(100000007,
                        "The cluster client system is shutting down", e);
                }

                throw e;
            }
            finally
            {
                registration?.Unregister();
            }
        }

        /// <summary>
        /// Unlike acquiring or checking, releasing requires a non-empty lock number, because the
        /// release names a specific holder.
        /// </summary>
        public async Task<ReleaseLockResult> ReleaseExclusiveLock(string key, string lockNo, MonetDbNode node,
            CancellationToken token = default)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (string.IsNullOrEmpty(lockNo))
            {
                throw new ArgumentNullException(nameof(lockNo));
            }
            if (node == null)
            {
                throw new ArgumentNullException(nameof(node));
            }

            CheckAvailable();
            await ClusterReady(token).ConfigureAwait(false);
            String queryId = CreateQueryId();
            CancellationTokenRegistration? registration = RegisterCancel(token, queryId);
            try
            {
                var response = await _clientActor.Ask<Client_ReleaseExclusiveLockResponseMessage>(new Client_ReleaseExclusiveLockRequestMessage()
                {
                    QueryId = queryId,
                    Node = node,
                    Key = key,
                    LockNo = lockNo
                }, _shutdown.Token).ConfigureAwait(false);
                // As with acquisition, success only means no error occurred; Released tells
                // whether the lock was actually freed.
                if (response.Success)
                {
                    return new ReleaseLockResult()
                    {
                        Released = response.Released
                    };
                }

                throw new MonetDbClusterException(response.ErrorCode, response.FailureCause);
            }
            catch (OperationCanceledException e)
            {
                if (e.CancellationToken == _shutdown.Token && _shutdown.IsCancellationRequested)
                {
                    throw new MonetDbClusterException(100000007,
                        "The cluster client system is shutting down", e);
                }

                throw e;
            }
            finally
            {
                registration?.Unregister();
            }
        }

        /// <summary>
        /// lockNo is not validated here and may be null; refreshExpireTimeIfExist is sent as a flag
        /// to the actor.
        /// </summary>
        public async Task<bool> CheckExclusiveLock(string key, string lockNo, MonetDbNode node,
            bool refreshExpireTimeIfExist = false, CancellationToken token = default)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (node == null)
            {
                throw new ArgumentNullException(nameof(node));
            }
            CheckAvailable();
            await ClusterReady(token).ConfigureAwait(false);
            String queryId = CreateQueryId();
            CancellationTokenRegistration? registration = RegisterCancel(token, queryId);
            try
            {
                var response = await _clientActor.Ask<Client_CheckExclusiveLockResponseMessage>(new Client_CheckExclusiveLockRequestMessage()
                {
                    QueryId = queryId,
                    Node = node,
                    Key = key,
                    LockNo = lockNo,
                    RefreshExpireTimeIfExist = refreshExpireTimeIfExist
                }, _shutdown.Token).ConfigureAwait(false);
                if (response.Success)
                {
                    // IsActive is the answer to the check, separate from Success, which only says
                    // the check itself worked.
                    return response.IsActive;
                }

                throw new MonetDbClusterException(response.ErrorCode, response.FailureCause);
            }
            catch (OperationCanceledException e)
            {
                if (e.CancellationToken == _shutdown.Token && _shutdown.IsCancellationRequested)
                {
                    throw new MonetDbClusterException(100000007,
                        "The cluster client system is shutting down", e);
                }

                throw e;
            }
            finally
            {
                registration?.Unregister();
            }
        }

        /// <summary>
        /// Only the node is required; the reply's metadata object is returned unchanged.
        /// </summary>
        public async Task<MonetDbMeta> GetMonetDbMeta(MonetDbNode node, CancellationToken token = default)
        {
            if (node == null)
            {
                throw new ArgumentNullException(nameof(node));
            }

            CheckAvailable();
            await ClusterReady(token).ConfigureAwait(false);
            String queryId = CreateQueryId();
            CancellationTokenRegistration? registration = RegisterCancel(token, queryId);
            try
            {
                var response = await _clientActor.Ask<Client_GetMonetDbMetaResponseMessage>(new Client_GetMonetDbMetaRequestMessage()
                {
                    QueryId = queryId,
                    Node = node
                }, _shutdown.Token).ConfigureAwait(false);
                if (response.Success)
                {
                    return response.MonetDbMeta;
                }

                throw new MonetDbClusterException(response.ErrorCode, response.FailureCause);
            }
            catch (OperationCanceledException e)
            {
                if (e.CancellationToken == _shutdown.Token && _shutdown.IsCancellationRequested)
                {
                    throw new MonetDbClusterException(100000007,
                        "The cluster client system is shutting down", e);
                }

                throw e;
            }
            finally
            {
                registration?.Unregister();
            }
        }

        /// <summary>
        /// Schema-level counterpart of GetMonetDbMeta; it sends a schema name instead of a node.
        /// </summary>
        public async Task<MonetDbSchemaMeta> GetMonetDbSchemaMeta(string schemaName, CancellationToken token = default)
        {
            if (string.IsNullOrEmpty(schemaName))
            {
                throw new ArgumentNullException(nameof(schemaName));
            }
            CheckAvailable();
            await ClusterReady(token).ConfigureAwait(false);
            String queryId = CreateQueryId();
            CancellationTokenRegistration? registration = RegisterCancel(token, queryId);
            try
            {
                var response = await _clientActor.Ask<Client_GetMonetDbSchemaMetaResponseMessage>(new Client_GetMonetDbSchemaMetaRequestMessage()
                {
                    QueryId = queryId,
                    SchemaName = schemaName
                }, _shutdown.Token).ConfigureAwait(false);
                if (response.Success)
                {
                    return response.MonetDbSchemaMeta;
                }
                throw new MonetDbClusterException(response.ErrorCode, response.FailureCause);
            }
            catch (OperationCanceledException e)
            {
                if (e.CancellationToken == _shutdown.Token && _shutdown.IsCancellationRequested)
                {
                    throw new MonetDbClusterException(100000007,
                        "The cluster client system is shutting down", e);
                }

                throw e;
            }
            finally
            {
                registration?.Unregister();
            }
        }

        /************************************************************
         * Helper Methods
         ************************************************************/
        private async Task<bool> ClusterReady(CancellationToken cancellationToken)
        {
            // Once the task has completed, its result is returned without waiting, so the
            // readiness check costs nothing after the first success.
            if (_clusterReady.Task.IsCompleted)
            {
                return _clusterReady.Task.Result;
            }

            // Without a configured value the wait is 20 seconds; a configured 5 gives a 5-second
            // wait.
            TimeSpan waitTime = TimeSpan.FromSeconds(_config.WaitingForClusterReadyTimeout ?? 20);
            try
            {
                // WaitAsync throws TimeoutException when the wait runs out and
                // OperationCanceledException when the caller's token fires; the readiness task
                // itself is not cancelled.
                return await _clusterReady.Task.WaitAsync(waitTime, cancellationToken);
            }
            catch (Exception e)
            {
                // Every failure here, including caller cancellation, becomes the same "not stable"
                // error code that CheckAvailable uses, unlike cancellation during Ask, which is
                // rethrown.
                throw new MonetDbClusterException(100000011, "The current system is not stable", e);
            }
        }

        /// <summary>
        /// Runs once from the constructor and again for each restart, each time replacing the
        /// system, readiness task, bus actor and shutdown source.
        /// </summary>
        private void InitActorSystem()
        {
            // Shared cluster settings loaded under the "monetdb-client" name; the inline block
            // below overrides parts of them.
            Config clusterConfig = AkkaBaseConfig.LoadConfig("monetdb-client", _config, _logger);
            // Split-brain resolution keeps the side holding the oldest "bootstrap" member and,
            // with down-if-alone off, does not down that member even when it is alone; members are
            // not moved to Up until at least one bootstrap member has joined.
            Config focusBootstrapRoleConfig = @"
akka {
	cluster {
		downing-provider-class = ""Akka.Cluster.SBR.SplitBrainResolverProvider, Akka.Cluster""
		split-brain-resolver {
			active-strategy = keep-oldest
			keep-oldest {
				down-if-alone = off
				role = ""bootstrap""
			}
		}
		role = {
			bootstrap.min-nr-of-members = 1
		}
	}
}
".Trim('\r', '\n', '\t', ' ');
            // WithFallback gives the inline settings priority and uses the loaded configuration
            // for every key they do not set.
            var config = focusBootstrapRoleConfig
                .WithFallback(clusterConfig);

            // Makes the supplied service provider available to actors through Akka's
            // dependency-injection extension.
            var serviceProviderSetup = ServiceProviderSetup.Create(_serviceProvider);
            // The system name must match the other cluster members, because Akka clusters only
            // join nodes with the same system name.
            _system = ActorSystem.Create("MonetDbCluster",
                ActorSystemSetup.Create(BootstrapSetup.Create().WithConfig(config)).And(serviceProviderSetup));

            // A fresh source is created before the actor so that the actor completes this instance
            // and not one from a previous system.
            _clusterReady = new TaskCompletionSource<bool>();

            // Passing the method rather than the event lets the actor reach handlers subscribed at
            // any time later.
            _clientActor = _system.ActorOf(ClientBusActor.Props(_clusterReady, EnterMaintenanceCallback_Impl), "bus");

            // This phase runs before cluster shutdown, so new calls are refused by CheckAvailable
            // before the restart task starts.
            CoordinatedShutdown.Get(_system).AddTask(CoordinatedShutdown.PhaseBeforeServiceUnbind,
                "stop-receive-task", () =>
                {
                    // 重启前停止接收该节点消息
                    _start = false;
                    return Task.FromResult(Done.Instance);
                });

            // Task.Run starts the restart without awaiting it, so this phase reports Done at once
            // and the coordinated shutdown can finish.
            CoordinatedShutdown.Get(_system).AddTask(CoordinatedShutdown.PhaseClusterShutdown,
                "cluster-shut-down", () =>
                {
                    Task.Run(async () =>
                    {
                        // Hands RestartAsync a callback that cancels the current shutdown source,
                        // which makes pending Ask calls end with the shutdown error, and
                        // InitActorSystem as the rebuild step.
                        await RestartSystemTool.RestartAsync(() => { _shutdown?.Cancel(); }, InitActorSystem, _logger,
                            _system).ConfigureAwait(false);
                    });
                    return Task.FromResult(Done.Instance);
                });
            // The source is swapped only after the actor and shutdown tasks exist; the old source
            // is disposed, and on the first call there is none.
            var oldOne = Interlocked.Exchange(ref _shutdown, new CancellationTokenSource());
            if (oldOne != null)
                oldOne.Dispose();
            // Set last, so CheckAvailable passes only once the new actor and shutdown source are
            // both in place.
            _start = true;
        }

        private void CheckAvailable()
        {
            // Either flag refuses service: _start is false from the before-unbind phase until the
            // rebuild ends, and the cancelled source covers the time after the restart callback
            // has run.
            if (!_start || _shutdown.IsCancellationRequested)
            {
                throw new MonetDbClusterException(100000011, "The current system is starting or restarting and cannot provide services");
            }
        }

        private string CreateQueryId()
        {
            // A new GUID per call keeps concurrent queries apart, so a cancellation targets only
            // its own request.
            return Guid.NewGuid().ToString();
        }

        private CancellationTokenRegistration? RegisterCancel(CancellationToken token, string queryId)
        {
            CancellationTokenRegistration? registration = null;
            // Tokens that cannot be cancelled, such as default, need no registration, so null is
            // returned and the finally block has nothing to undo.
            if (token.CanBeCanceled && _clientActor != null)
            {
                // An already-cancelled token throws here, which stops the request before any
                // message is sent.
                token.ThrowIfCancellationRequested();
                // UnsafeRegister skips capturing the execution context, and passing the query id
                // as state avoids a closure.
                registration = token.UnsafeRegister(CancelCallback, queryId);
            }

            return registration;
        }

        /// <summary>
        /// Runs on whichever thread cancels the caller's token, or synchronously during
        /// registration if cancellation races with it.
        /// </summary>
        private void CancelCallback(object state)
        {
            string queryId = (string)state;
            _logger.LogInformation("cancel is requested, will cancel query {id}", queryId);
            // Tell does not wait for the actor; it reads _clientActor at cancellation time, so
            // after a restart it goes to the current bus actor.
            _clientActor.Tell(new CancelQueryMessage()
            {
                QueryId = queryId
            });
        }

        private void EnterMaintenanceCallback_Impl(CancellationToken token)
        {
            // The null check lets the actor signal maintenance when no handler is subscribed; the
            // actor's token is passed to handlers unchanged.
            EnterMaintenanceCallback?.Invoke(token);
        }
    }
}
