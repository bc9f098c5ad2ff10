/*
 * Acts as the client-side bus of the MonetDb cluster: it keeps track of server nodes as they join
 * and leave, caches each node's MonetDb metadata, and turns client requests into server commands
 * whose replies are relayed back to the caller. Handlers that await run off the actor thread, so
 * they capture Self, Sender and Context first. Any later change to actor state goes back through
 * RetryActionMessage or RestoreRequestMessage, so the dictionaries are only touched inside
 * Receive. Each forwarded request is recorded by query id in a cancellation map and under the node
 * that serves it. A CancelQueryMessage, a node going down or the actor stopping can therefore
 * cancel it, and the finally step always removes the record. A CountChangeToken counts the nodes
 * in maintenance and gives the maintenance callback a token that is cancelled once no node is in
 * maintenance any more.
 */
using Akka.Actor;
using Akka.Event;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Exceptions;
using Grapecity.Enterprise.MonetDb.Cluster.Client.InternalService;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Actors;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Commands;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Messages;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Model;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Actors;

class ClientBusActor : BaseBusActor
{
    /// <summary>
    /// Akka logger for actor-thread messages. TokenWrapper uses the static Serilog logger instead,
    /// because it can be disposed on other threads.
    /// </summary>
    private readonly Akka.Event.ILoggingAdapter _logger;
    /// <summary>
    /// Resolved once from the actor system's DI provider. Given a schema, a table and the active
    /// metadata map, it picks a node for SelectOneMonetDbNodeHandle, or returns null when none
    /// fits.
    /// </summary>
    private readonly IRoutingLogic _routingLogic;
    /// <summary>
    /// For each server actor, the query ids currently sent to it. OnMemberDown uses this to drop
    /// every cancellation entry that belongs to a node that has left.
    /// </summary>
    private readonly Dictionary<IActorRef, HashSet<string>> _serverRequestRoute;
    /// <summary>
    /// Maps a query id to its cancellation source and the registration of its cancel callback.
    /// Cancelling the source runs the callback, and RestoreRequest unregisters it before disposing
    /// both.
    /// </summary>
    private readonly Dictionary<string, (CancellationTokenSource, CancellationTokenRegistration)> _requestCancelMap;
    /// <summary>
    /// Completed with true when this member is up. PostStop faults it with error 100000010 if it
    /// was never completed.
    /// </summary>
    private readonly TaskCompletionSource<bool> _upCompletionSource;
    /// <summary>
    /// The pending delayed metadata-reload message for each server actor. It is cancelled when the
    /// metadata arrives on its own, when the node goes down, or when a newer schedule replaces it.
    /// </summary>
    private readonly Dictionary<IActorRef, ICancelable> _delaySendMessages;
    /// <summary>
    /// Counts the distinct nodes in maintenance. It is driven by Enter/ExitMaintenanceMessage and
    /// by OnMemberDown.
    /// </summary>
    private readonly CountChangeToken _maintenanceStatusChangeToken;

    /// <summary>
    /// Active server nodes and their actor refs. An entry is added in OnMemberUp together with a
    /// matching _nodeToken entry, and the two are removed together in OnMemberDown.
    /// </summary>
    private Dictionary<NodeInfo, IActorRef> _servers;
    /// <summary>
    /// Metadata pushed by active nodes through MonetDbMetaMessage. It is the source for routing,
    /// lookups and node listings.
    /// </summary>
    private Dictionary<NodeInfo, MonetDbMeta> _storeMonetDbMeta;
    /// <summary>
    /// Metadata kept from nodes that went down. FindMonetDbNodeHandle uses it to tell the caller
    /// that a schema exists but its node is offline. OnMemberUp drops the entries whose address has
    /// rejoined.
    /// </summary>
    private Dictionary<NodeInfo, MonetDbMeta> _offlineMonetDbMeta;
    /// <summary>
    /// One token source per active node. OnMemberDown cancels it, so every request in flight to
    /// that node is classified as NodeOffline.
    /// </summary>
    private Dictionary<NodeInfo, CancellationTokenSource> _nodeToken;
    /// <summary>
    /// The time each node entered maintenance. Its presence also guards against counting the same
    /// node twice in _maintenanceStatusChangeToken.
    /// </summary>
    private Dictionary<NodeInfo, DateTime> _maintenanceLog;
    /// <summary>
    /// Created in PreStart and cancelled in CancelAll. Every TokenWrapper links to it, so stopping
    /// the actor aborts all requests in flight.
    /// </summary>
    private CancellationTokenSource _systemShutdown;

    /// <summary>
    /// Ranks why an operation was cancelled. HandleException maps SystemShutdown to error
    /// 100000007, NodeOffline to 100000008 and NormalCancel to 100000005.
    /// </summary>
    enum CancelLevel
    {
        SystemShutdown = 0,
        NodeOffline,
        NormalCancel
    }

    /// <summary>
    /// Sent to Self from async handlers so that the cleanup in RestoreRequest runs on the actor
    /// thread.
    /// </summary>
    class RestoreRequestMessage
    {
        public string QueryId { get; set; }
    }

    # region Retry Action

    /// <summary>
    /// Carries a delegate to run on the actor thread. The Receive handler runs it and always
    /// replies with a RetryActionCompleteMessage, whose Exception is null on success.
    /// </summary>
    class RetryActionMessage
    {
        public Action Action { get; set; }
    }

    class RetryActionCompleteMessage
    {
        public Exception Exception { get; set; }
    }

    # endregion


    /// <summary>
    /// Carries a server-supplied error code. HandleException and the SelectOne catch forward
    /// ErrorCode and Message unchanged instead of a generic code.
    /// </summary>
    class InternalClientException : Exception
    {
        public InternalClientException(int errorCode, string failureCause) :
            base(failureCause)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }

    /// <summary>
    /// Bundles the shutdown token and one node's token with a linked source, so that a cancelled
    /// Ask can later be traced back to its cause. Each request handler owns one wrapper and
    /// disposes it through using.
    /// </summary>
    class TokenWrapper : IDisposable
    {
        private readonly CancellationToken _systemShutdown;
        private readonly CancellationToken _nodeToken;
        private readonly NodeInfo _nodeInfo;
        private readonly CancellationTokenSource _systemTokenSource;
        private readonly Serilog.ILogger _logger;
        private bool disposedValue;
        /// <summary>
        /// Shared by all instances. It goes up on construction and down on disposal, so the logged
        /// "total" is the number of live wrappers.
        /// </summary>
        private static int _serialId;

        public TokenWrapper(CancellationToken systemShutdown, CancellationToken nodeToken, NodeInfo nodeInfo)
        {
            _systemShutdown = systemShutdown;
            _nodeToken = nodeToken;
            _nodeInfo = nodeInfo;
            // Cancelled when either the shutdown token or the node token is cancelled. Handlers
            // pass this token to Ask, so both events abort the wait.
            _systemTokenSource = CancellationTokenSource.CreateLinkedTokenSource(_systemShutdown, _nodeToken);
            _logger = Log.Logger.ForContext(typeof(TokenWrapper));
            _logger.Debug("An {instance} <total: {id}> has been created.", nameof(TokenWrapper), Interlocked.Increment(ref _serialId));
        }

        public CancellationToken SystemShutdown => _systemShutdown;

        public CancellationToken NodeToken => _nodeToken;

        public CancellationToken SystemToken => _systemTokenSource.Token;

        public NodeInfo NodeInfo => _nodeInfo;

        /// <summary>
        /// Only a cancellation carrying SystemToken can be attributed to shutdown or node loss. Any
        /// other token, for example a caller's own, gives NormalCancel. Shutdown is checked first,
        /// so if both sources are cancelled the result is SystemShutdown.
        /// </summary>
        public CancelLevel Analysis(CancellationToken token)
        {
            if (_systemTokenSource.Token == token)
            {
                if (_systemShutdown.IsCancellationRequested)
                {
                    return CancelLevel.SystemShutdown;
                }
                else if (_nodeToken.IsCancellationRequested)
                {
                    return CancelLevel.NodeOffline;
                }
            }

            return CancelLevel.NormalCancel;
        }


        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                _logger.Debug("An {instance} <total: {id}> has been disposed.", nameof(TokenWrapper), Interlocked.Decrement(ref _serialId));

                if (disposing)
                {
                    _systemTokenSource?.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Turns a counter into a token: the first Up (count 0 to 1) creates a fresh source if needed
    /// and runs the callback on the thread pool with its token. The Down that brings the count back
    /// to 0 cancels that token. For example, Up, Up, Down leaves the count at 1 and the token live,
    /// and a further Down cancels it.
    /// </summary>
    class CountChangeToken : IDisposable
    {
        private CancellationTokenSource _tokenSource;
        private Action<CancellationToken> _callback;
        private volatile int _count;
        private bool disposedValue;

        public CountChangeToken(Action<CancellationToken> callback)
        {
            _callback = callback;
            _count = 0;
        }

        public void Reset()
        {
            int count = _count;
            // Reset applies only if the count is still the value just read, so it does not
            // overwrite a concurrent Up or Down. A count of 0 is left alone, so there is nothing
            // to cancel.
            if (count > 0 && Interlocked.CompareExchange(ref _count, 0, count) == count)
            {
                _tokenSource?.Cancel();
            }
        }

        public void Up()
        {
            if (Interlocked.Increment(ref _count) == 1)
            {
                // A source that has already been cancelled cannot be reused, so each new
                // maintenance period gets a new one. An uncancelled source left from earlier is
                // reused as is.
                if (_tokenSource == null || _tokenSource.IsCancellationRequested)
                {
                    _tokenSource = new CancellationTokenSource();
                }

                // The callback may be null, and in that case only the token is kept.
                if(_callback != null) //for test
                {
                    Task.Run(() =>
                    {
                        _callback.Invoke(_tokenSource.Token);
                    });
                }
            }
        }

        public void Down()
        {
            if (Interlocked.Decrement(ref _count) == 0)
            {
                _tokenSource?.Cancel();
            }
        }


        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _tokenSource?.Dispose();
                }
                _callback = null;
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Listens to cluster members with the "monetdb-server" role through the base class. All
    /// dictionaries are created here, before Receives registers the handlers that use them.
    /// </summary>
    public ClientBusActor(TaskCompletionSource<bool> upCompletionSource, Action<CancellationToken> maintenanceCallback)
        : base(new[] { "monetdb-server" })
    {

        _logger = Context.GetLogger();
        _serverRequestRoute = new Dictionary<IActorRef, HashSet<string>>();
        _requestCancelMap = new Dictionary<string, (CancellationTokenSource, CancellationTokenRegistration)>();
        _servers = new Dictionary<NodeInfo, IActorRef>();
        _storeMonetDbMeta = new Dictionary<NodeInfo, MonetDbMeta>();
        _offlineMonetDbMeta = new Dictionary<NodeInfo, MonetDbMeta>();
        _nodeToken = new Dictionary<NodeInfo, CancellationTokenSource>();
        _maintenanceLog = new Dictionary<NodeInfo, DateTime>();

        _routingLogic = Akka.DependencyInjection.ServiceProvider.For(Context.System).Provider.GetRequiredService<IRoutingLogic>();
        _upCompletionSource = upCompletionSource;
        _delaySendMessages = new Dictionary<IActorRef, ICancelable>();
        _maintenanceStatusChangeToken = new CountChangeToken(maintenanceCallback);
        Receives();
    }

    protected override void PostStop()
    {
        // TrySetException has no effect if OnSelfUp already completed the source. It only reports
        // failure when the actor stops before the member came up.
        _upCompletionSource.TrySetException(new MonetDbClusterException(100000010, "The client cannot join the MonetDb cluster successfully"));
        CancelAll();
        base.PostStop();
    }

    protected override void PreStart()
    {
        // Created here rather than in the constructor, so that a restarted actor gets a new source
        // after the old one was cancelled and disposed in PostStop.
        _systemShutdown = new CancellationTokenSource();
        base.PreStart();
    }

    public static Props Props(TaskCompletionSource<bool> upCompletionSource, Action<CancellationToken> maintenanceCallback)
    {
        return Akka.Actor.Props.Create(() => new ClientBusActor(upCompletionSource, maintenanceCallback));
    }

    private void Receives()
    {
        Receive<CancelQueryMessage>(cancel =>
        {
            // unregisterCallback is false, so cancelling the source runs the registered callback.
            // For server requests that callback sends a CancelQueryMessage to the server node.
            RequestCancelAndCallback(cancel.QueryId, false);
        });

        Receive<RestoreRequestMessage>(restore =>
        {
            RestoreRequest(restore.QueryId);
        });

        Receive<RetryActionMessage>(retry =>
        {
            var response = new RetryActionCompleteMessage();
            try
            {
                retry.Action();
            }
            catch (Exception ex)
            {
                response.Exception = ex;
            }
            finally
            {
                Sender.Tell(response);
            }
        });


        // Every server-bound request names a node id. An unknown id is answered at once with error
        // 100000001. Otherwise the matching handler is started without being awaited, so the actor
        // keeps processing messages while the reply is pending.
        Receive<IServerRequestMessage>(request =>
        {
            // Nodes are matched by ID only. Metadata for that node may still be absent even when
            // it is found here.
            var nodeInfo = _servers.Keys.FirstOrDefault(p => p.ID == request.Node.NodeID);
            if (nodeInfo == null)
            {
                Sender.Tell(request.CreateFailResponse(100000001, $"Cannot find MonetDb node with ID {request.Node.NodeID}"));
                return;
            }

            switch (request)
            {
                case Client_RunDDLCommandRequestMessage msg:
                {
                        // _nodeToken always has an entry for a key of _servers, because OnMemberUp
                        // and OnMemberDown update both together. Each handler disposes the new
                        // wrapper when it finishes.
                        RunDDLCommandHandle(msg, _servers[nodeInfo], new TokenWrapper(_systemShutdown.Token, _nodeToken[nodeInfo].Token, nodeInfo)).ConfigureAwait(false);
                    break;
                }
                case Client_RunWriteCommandRequestMessage msg:
                {
                       RunWriteCommandHandle(msg, _servers[nodeInfo], new TokenWrapper(_systemShutdown.Token, _nodeToken[nodeInfo].Token, nodeInfo)).ConfigureAwait(false);
                    break;
                }
                case Client_TransportFilesRequestMessage msg:
                {
                       TransportFilesHandle(msg, _servers[nodeInfo], new TokenWrapper(_systemShutdown.Token, _nodeToken[nodeInfo].Token, nodeInfo)).ConfigureAwait(false);
                    break;
                }
                case Client_GetExclusiveLockRequestMessage msg:
                {
                        GetExclusiveLock(msg, _servers[nodeInfo], new TokenWrapper(_systemShutdown.Token, _nodeToken[nodeInfo].Token, nodeInfo)).ConfigureAwait(false);
                    break;
                }
                case Client_ReleaseExclusiveLockRequestMessage msg:
                {
                        ReleaseExclusiveLock(msg, _servers[nodeInfo], new TokenWrapper(_systemShutdown.Token, _nodeToken[nodeInfo].Token, nodeInfo)).ConfigureAwait(false);
                    break;
                }
                case Client_CleanupTransportFilesRequestMessage msg:
                {
                        CleanupTransportFiles(msg, _servers[nodeInfo], new TokenWrapper(_systemShutdown.Token, _nodeToken[nodeInfo].Token, nodeInfo)).ConfigureAwait(false);
                    break;
                }
                case Client_CheckExclusiveLockRequestMessage msg:
                {
                        CheckExclusiveLock(msg, _servers[nodeInfo], new TokenWrapper(_systemShutdown.Token, _nodeToken[nodeInfo].Token, nodeInfo)).ConfigureAwait(false);
                    break;
                }
            }

        });

        Receive<Client_FindMonetDbNodeRequestMessage>(msg =>
        {
            FindMonetDbNodeHandle(msg).ConfigureAwait(false);
        });

        Receive<Client_SelectOneAvailableMonetDbNodeRequestMessage>(msg =>
        {
            SelectOneMonetDbNodeHandle(msg, _systemShutdown.Token).ConfigureAwait(false);
        });

        Receive<Client_GetAllMonetDbNodesRequestMessage>(msg =>
        {
            // Only nodes that have already pushed their metadata are listed. A node that has
            // joined but not reported yet is left out.
            Sender.Tell(new Client_GetAllMonetDbNodesResponseMessage
            {
                QueryId = msg.QueryId,
                Success = true,
                Nodes = _storeMonetDbMeta.Select(p => new MonetDbNode { ConnectionString = p.Value.ConnectionString, NodeID = p.Key.ID }).ToArray()
            });
        });

        Receive<Server_NeedReloadMetaCommandResultMessage>(result =>
        {
            if (result.Success)
            {
                _logger.Info("Successfully forced to reload MonetDb meta on {node}", Sender.Path);
            }
            else
            {
                _logger.Error("Forced reload of MonetDb meta failed on {node} due to {cause}", Sender.Path, result.FailureCause);
            }
        });

        // Answers from the cache only. An unknown node gives 100000001, and a known node without
        // metadata gives 100000012.
        Receive<Client_GetMonetDbMetaRequestMessage>(msg =>
        {
            var response = new Client_GetMonetDbMetaResponseMessage()
            {
                QueryId = msg.QueryId
            };

            var nodeInfo = _servers.Keys.FirstOrDefault(p => p.ID == msg.Node.NodeID);
            if (nodeInfo == null)
            {
                response.Success = false;
                response.ErrorCode = 100000001;
                response.FailureCause = $"Cannot find MonetDb node with ID {msg.Node.NodeID}";
                Sender.Tell(response);
                return;
            }

            if (_storeMonetDbMeta.TryGetValue(nodeInfo, out MonetDbMeta meta))
            {
                response.Success = true;
                response.MonetDbMeta = meta;
                Sender.Tell(response);
            }
            else
            {
                response.Success = false;
                response.ErrorCode = 100000012;
                response.FailureCause = $"Cannot find MonetDb meta-information on the node with ID {msg.Node.NodeID}";
                Sender.Tell(response);
            }
        });

        Receive<Client_GetMonetDbSchemaMetaRequestMessage>(msg =>
        {
            GetMonetDbSchemaMetaHandle(msg);
        });

        // Messages from servers that need an acknowledgement. The sending node is found by
        // comparing actor refs, and each known case is acked with the message's own ID.
        Receive<NeedAckMessage>(request =>
        {
            NodeInfo node = null;
            foreach (var item in _servers)
            {
                if (item.Value.Equals(Sender))
                {
                    node = item.Key;
                    break;
                }
            }

            if (node == null)
            {
                // The sender is not in _servers, so no ack is sent. Asking the cluster to replay
                // its current state lets the base class call OnMemberUp, after which the server
                // can resend.
                _logger.Warning("the remote node {addr} is not registered, try to re-register the address.", Sender.Path);
                Akka.Cluster.Cluster.Get(Context.System).SendCurrentClusterState(_monitorClusterStateActor);
                return;
            }

            switch (request)
            {
                case MonetDbMetaMessage msg:
                {
                        // Metadata arrived on its own, so the reload scheduled in OnMemberUp is no
                        // longer needed.
                        if (_delaySendMessages.Remove(Sender, out var cancelable))
                        {
                            _logger.Debug("receive the monetdb meta from {path}, the task of delaying updating monetdb meta will be cancelled.", Sender.Path);
                            cancelable.Cancel();
                        }
                        _logger.Info("receive the MonetDb meta on {node}", Sender.Path);
                        // Overwrites any earlier metadata for the node, so the latest push wins.
                        _storeMonetDbMeta[node] = msg.MonetDbMeta;
                        Sender.Tell(new AckMessage { ID = msg.ID });
                    break;
                }
                case EnterMaintenanceMessage msg:
                {
                        // A node that reports maintenance twice is counted once, which keeps Up
                        // and Down calls balanced.
                        if (!_maintenanceLog.ContainsKey(node))
                        {
                            _maintenanceLog.Add(node, DateTime.Now);
                            _maintenanceStatusChangeToken.Up();
                        }
                        _logger.Info("receive EnterMaintenanceMessage from {node}", Sender.Path);
                        Sender.Tell(new AckMessage { ID = msg.ID });
                    break;
                }
                case ExitMaintenanceMessage msg:
                {
                        // Down is called only for a node that was logged, so the counter never
                        // drops below zero because of a stray exit message.
                        if (_maintenanceLog.Remove(node))
                        {
                            _maintenanceStatusChangeToken.Down();
                        }
                        _logger.Info("receive ExitMaintenanceMessage from {node}", Sender.Path);
                        Sender.Tell(new AckMessage { ID = msg.ID });
                    break;
                }
            }
        });
    }

    /// <summary>
    /// Called by the base class when a server member joins. Add throws if the same NodeInfo is
    /// already registered.
    /// </summary>
    protected override void OnMemberUp(NodeInfo nodeInfo, IActorRef actorRef)
    {
        _servers.Add(nodeInfo, actorRef);
        _nodeToken.Add(nodeInfo, new CancellationTokenSource());


        // Metadata kept for a node at this address is dropped now that the address is live again.
        // Fresh metadata is expected from the node itself.
        foreach (var offlineNodeInfo in _offlineMonetDbMeta.Keys.Where(p => p.Address.Equals(nodeInfo.Address)))
        {
            _offlineMonetDbMeta.Remove(offlineNodeInfo);
        }

        // Asks the new server to reload and push its metadata after 3 seconds. If a
        // MonetDbMetaMessage arrives first, this message is cancelled.
        var newest = Context.System.Scheduler.ScheduleTellOnceCancelable(TimeSpan.FromSeconds(3),
                                                                        actorRef,
                                                                        new Server_NeedReloadMetaCommandMessage()
                                                                        {
                                                                            QueryId = CreateQueryId(),
                                                                            Caller = Self,
                                                                            ForceReloadOn = Self
                                                                        },
                                                                        Self);

        // A newer join of the same actor ref replaces any pending reload, so only one stays
        // scheduled per server.
        if (_delaySendMessages.Remove(actorRef, out var cancelable))
        {
            cancelable.Cancel();
        }
        _logger.Debug("detect the cluster server {server} is online, and a delayed task will be created to update the monetdb meta.", actorRef.Path);
        _delaySendMessages[actorRef] = newest;
    }

    /// <summary>
    /// Undoes OnMemberUp and moves the node's metadata into the offline store. Its in-flight
    /// requests are aborted through the node token, and their cancellation entries are dropped
    /// without running callbacks.
    /// </summary>
    protected override void OnMemberDown(NodeInfo nodeInfo, IActorRef actorRef)
    {
        if (_servers.Remove(nodeInfo, out IActorRef key))
        {
            if (_delaySendMessages.Remove(key, out ICancelable value))
            {
                value.Cancel();
            }
        }

        // Cancelling the token cancels every linked TokenWrapper.SystemToken, so pending Asks fail
        // and HandleException reports them as NodeOffline (100000008).
        if (_nodeToken.Remove(nodeInfo, out CancellationTokenSource ctsValue) && !ctsValue.IsCancellationRequested)
        {
            ctsValue.Cancel();
            ctsValue.Dispose();
        }

        if (_storeMonetDbMeta.Remove(nodeInfo, out MonetDbMeta metaValue))
        {
            //add to offline mondetdb meta list
            _offlineMonetDbMeta.TryAdd(nodeInfo, metaValue);
        }

        // The entries are removed but their sources are not cancelled, so no CancelQueryMessage is
        // sent to a node that has already left.
        if (_serverRequestRoute.Remove(actorRef, out HashSet<string> queryValue))
        {
            foreach (var queryId in queryValue)
            {
                _requestCancelMap.Remove(queryId);
            }
        }

        // A node leaving while in maintenance counts as leaving maintenance.
        if (_maintenanceLog.Remove(nodeInfo))
        {
            _maintenanceStatusChangeToken.Down();
        }
    }

    protected override void OnSelfUp()
    {
        _upCompletionSource.TrySetResult(true);
    }

    /// <summary>
    /// Removing the entry first makes a second cancel for the same id do nothing. With
    /// unregisterCallback true, the callback is detached before Cancel, so cancelling does not run
    /// it.
    /// </summary>
    private void RequestCancelAndCallback(string queryId, bool unregisterCallback)
    {
        if (_requestCancelMap.Remove(queryId, out var value))
        {
            if (!value.Item1.IsCancellationRequested)
            {
                _logger.Info("A cancellation event registered for query {id} was found, will trigger it", queryId);
                (var source, var token) = value;
                if (unregisterCallback)
                {
                    token.Unregister();
                }
                source.Cancel();
                source.Dispose();
                token.Dispose();
            }
        }
    }

    /// <summary>
    /// Cancels the shutdown token so every handler still running sees SystemShutdown. It then
    /// clears request tracking without running the per-request callbacks and cancels pending
    /// reloads.
    /// </summary>
    private void CancelAll()
    {
        _systemShutdown.Cancel();
        _systemShutdown.Dispose();

        _serverRequestRoute.Clear();
        _requestCancelMap.Clear();
        if (_delaySendMessages != null)
        {
            foreach (var item in _delaySendMessages.Values)
            {
                item.Cancel();
            }
        }

        // Reset cancels the maintenance token if any node is still in maintenance. This happens
        // before Dispose releases the source.
        _maintenanceStatusChangeToken.Reset();
        _maintenanceStatusChangeToken.Dispose();
    }

    [SuppressMessage("Minor Bug", "S2259:Null pointers should not be dereferenced", Justification = "Self is assigned for the test case.")]
    private void Broadcast<T>(Action<T> messageBuilder, IActorRef self = null) where T : IMonetDbCommandMessage, new()
    {
        foreach (var item in _servers.Values)
        {
            _logger.Debug("send {name} message to {path} via Broadcast", typeof(T).Name, item.Path);

            var m = new T
            {
                QueryId = CreateQueryId()
            };

            messageBuilder(m);

            //https://getakka.net/articles/remoting/messages.html#impersonating-a-different-sender
            if (self == null)
            {
                item.Tell(m);
            }
            else
            {
                item.Tell(m, self);
            }
        }
    }

    /// <summary>
    /// Must run on the actor thread. An entry is tied to its recipient only when one is given, so
    /// requests without a server node are skipped in node-failure cleanup. TryAdd keeps the first
    /// entry if the query id is already in the map.
    /// </summary>
    private void SaveRequest(string queryId, CancellationTokenSource tokenSource, Action cancelCallback, IActorRef recipient)
    {
        //for node failure
        if (recipient != null)
        {
            if (!_serverRequestRoute.TryGetValue(recipient, out var queryIds))
            {
                queryIds = new HashSet<string>();
                _serverRequestRoute.TryAdd(recipient, queryIds);
            }
            queryIds.Add(queryId);
        }

        //for cancellation 
        var registration = tokenSource.Token.Register(cancelCallback);
        _requestCancelMap.TryAdd(queryId, (tokenSource, registration));
    }

    /// <summary>
    /// A null self is allowed, and then no cleanup message is sent.
    /// </summary>
    private void SendRestoreRequest(IActorRef self, string queryId)
    {
        if (self != null)
        {
            self.Tell(new RestoreRequestMessage { QueryId = queryId });
        }
    }

    /// <summary>
    /// Cleans up after a query completes normally: the callback is unregistered so a later cancel
    /// cannot fire it. The query is dropped from its node binding, if any, and from the cancel map.
    /// </summary>
    private void RestoreRequest(string queryId)
    {
        foreach (var route in _serverRequestRoute)
        {
            if (route.Value.Remove(queryId))
            {
                break;
            }
        }

        if (_requestCancelMap.Remove(queryId, out var value))
        {
            var (source, token) = value;
            token.Unregister();
            source.Dispose();
            token.Dispose();
        }
    }

    /// <summary>
    /// Runs SaveRequest on the actor thread, for use after an await, where the continuation runs
    /// on another thread.
    /// </summary>
    private async Task SaveRequestOnActorAsync(IActorRef self, string queryId, CancellationTokenSource tokenSource, Action cancelCallback, IActorRef recipient, CancellationToken cancellationToken)
    {
        // The Ask is cancelled with the given token. If the delegate threw on the actor thread,
        // the exception is rethrown here so the caller's catch handles it.
        var result = await self.Ask<RetryActionCompleteMessage>(new RetryActionMessage
        {
            Action = () => SaveRequest(queryId, tokenSource, cancelCallback, recipient)
        }, cancellationToken).ConfigureAwait(false);
        if (result.Exception != null)
        {
            throw result.Exception;
        }
    }

    /// <summary>
    /// Retries routing until a node is found, the timeout passes or the request is cancelled. The
    /// request is registered with a no-op callback and no node, so a CancelQueryMessage for its id
    /// only cancels cts, and through combineSource that stops the retry loop.
    /// </summary>
    private async Task SelectOneMonetDbNodeHandle(Client_SelectOneAvailableMonetDbNodeRequestMessage msg, CancellationToken systemShutdown)
    {
        var self = Self;
        var sender = Sender;
        var cts = new CancellationTokenSource();
        SaveRequest(msg.QueryId, cts, () =>
        {
            //do nothing
            return;
        },
        null);

        // Either a client cancel through cts or actor shutdown stops the retry.
        using var combineSource = CancellationTokenSource.CreateLinkedTokenSource(cts.Token, systemShutdown);
        try
        {
            // The delegate runs on the actor thread through RetryActionMessage, so reading
            // _servers and _storeMonetDbMeta inside it is consistent with the actor's updates.
            var response = await RetryAsync(self, retryCount =>
            {
                if (_servers.Count == 0)
                {
                    return new Client_SelectOneAvailableMonetDbNodeResponseMessage()
                    {
                        Success = false,
                        ErrorCode = 100000001,
                        QueryId = msg.QueryId,
                        FailureCause = "Cannot find any MonetDb node"
                    };
                }

                var monetDbNode = _routingLogic.Select(msg.SchemaName, msg.TableName, _storeMonetDbMeta);
                if (monetDbNode == null)
                {
                    // Only on the first failed attempt are all servers asked to reload and push
                    // their metadata. Later attempts, one second apart, can then find nodes whose
                    // metadata was missing.
                    if (retryCount == 0)
                    {
                        //there maybe some new nodes were added, try to obtain the newest meta on the MonetDb server 
                        Broadcast<Server_NeedReloadMetaCommandMessage>(id =>
                        {
                            id.Caller = self;
                            id.ForceReloadOn = self;
                        }, self);
                    }
                    return new Client_SelectOneAvailableMonetDbNodeResponseMessage()
                    {
                        Success = false,
                        ErrorCode = 100000001,
                        QueryId = msg.QueryId,
                        FailureCause = "Cannot find any available MonetDb node"
                    };
                }

                return new Client_SelectOneAvailableMonetDbNodeResponseMessage()
                {
                    Success = true,
                    QueryId = msg.QueryId,
                    Node = monetDbNode
                };
            },
                                        response => response.Success,
                                        msg.MillisecondsTimeout,
                                        combineSource.Token).ConfigureAwait(false);

            // If the timeout passes first, the last unsuccessful response is sent as it is.
            sender.Tell(response);
        }
        catch (Exception ex)
        {
            switch (ex)
            {
                // Shutdown is reported only when the cancelled token is the combined one and the
                // shutdown source is set. A client cancel of cts falls through to 100000005.
                case OperationCanceledException opEx when combineSource.Token == opEx.CancellationToken && systemShutdown.IsCancellationRequested:
                        ex = new SystemShutdownException(ex);
                        sender.Tell(new Client_SelectOneAvailableMonetDbNodeResponseMessage()
                        {
                            QueryId = msg.QueryId,
                            Success = false,
                            ErrorCode = 100000007,
                            FailureCause = ex.ToString()
                        });
                    break;
                case OperationCanceledException opEx:
                        sender.Tell(new Client_SelectOneAvailableMonetDbNodeResponseMessage()
                        {
                            QueryId = msg.QueryId,
                            Success = false,
                            ErrorCode = 100000005,
                            FailureCause = ex.ToString()
                        });
                    break;
                case InternalClientException inEx:
                        sender.Tell(new Client_SelectOneAvailableMonetDbNodeResponseMessage()
                        {
                            QueryId = msg.QueryId,
                            Success = false,
                            ErrorCode = inEx.ErrorCode,
                            FailureCause = inEx.Message
                        });
                    break;
                default:
                        sender.Tell(new Client_SelectOneAvailableMonetDbNodeResponseMessage()
                        {
                            QueryId = msg.QueryId,
                            Success = false,
                            ErrorCode = 100000006,
                            FailureCause = ex.ToString()
                        });
                    break;
            }
        }
        finally
        {
            // Always removes the query from the cancellation map, whether it succeeded or failed.
            SendRestoreRequest(self, msg.QueryId);
        }
    }

    /// <summary>
    /// Searches in three stages: cached active metadata (success), then offline metadata (error
    /// 100000002 naming the offline host), and finally a live ExistSchema query to every active
    /// server. The first positive server answer wins, and the other queries are cancelled.
    /// </summary>
    private async Task FindMonetDbNodeHandle(Client_FindMonetDbNodeRequestMessage msg)
    {
        var sender = Sender;
        var self = Self;
        //first check in active nodes
        foreach (var item in _storeMonetDbMeta)
        {
            // A null or empty TableName matches on the schema alone. Otherwise the schema must
            // also contain a table with that name.
            if (item.Value.Schemas.Any(sc => sc.Name == msg.SchemaName && (string.IsNullOrEmpty(msg.TableName) || sc.Tables.Any(t => t.Name == msg.TableName))))
            {
                sender.Tell(new Client_FindMonetDbNodeResponseMessage()
                {
                    QueryId = msg.QueryId,
                    Success = true,
                    Node = new MonetDbNode
                    {
                        ConnectionString = item.Value.ConnectionString,
                        NodeID = item.Key.ID
                    }

                }, self);
                return;
            }
        }

        //second check in old meta store
        foreach (var item in _offlineMonetDbMeta)
        {
            if (item.Value.Schemas.Any(sc => sc.Name == msg.SchemaName && (string.IsNullOrEmpty(msg.TableName) || sc.Tables.Any(t => t.Name == msg.TableName))))
            {
                sender.Tell(new Client_FindMonetDbNodeResponseMessage()
                {
                    QueryId = msg.QueryId,
                    Success = false,
                    Node = null,
                    ErrorCode = 100000002,
                    FailureCause = $"The schema {msg.SchemaName}{(string.IsNullOrEmpty(msg.TableName) ? "" : $" and table {msg.TableName}")} was found in the offline node {item.Key.Address.HostPort()}"
                }, self);
                return;
            }
        }

        //finally check the schema exist from each node
        var servers = _servers.ToArray();
        // Links each server query id to its node and actor, so a completed reply, which carries
        // only its QueryId, can be traced back.
        Dictionary<string, (NodeInfo Node, IActorRef Recipient)> msgMap = new Dictionary<string, (NodeInfo, IActorRef)>();
        var tasks = new List<Task<Server_ExistSchemaCommandResultMessage>>();
        using var cancel = new CancellationTokenSource();

        foreach ((var node, var recipient) in servers)
        {
            var request = new Server_ExistSchemaCommandMessage()
            {
                QueryId = CreateQueryId(),
                Caller = self,
                SchemaName = msg.SchemaName,
                TableName = msg.TableName
            };

            var innerCts = new CancellationTokenSource();
            // Each per-server query is registered under its own id, so cancelling it sends a
            // CancelQueryMessage to that server.
            SaveRequest(request.QueryId, innerCts, DefaultCancelCallback(recipient, request.QueryId), recipient);

            //ask for finding 
            var tokenWrapper = new TokenWrapper(_systemShutdown.Token, _nodeToken[node].Token, node);
            // The Ask ends on the first hit (cancel), on shutdown or on that node going down.
            var cts = CancellationTokenSource.CreateLinkedTokenSource(cancel.Token, tokenWrapper.SystemToken);
            var task = recipient.Ask<Server_ExistSchemaCommandResultMessage>(request, cts.Token);
            // The continuation runs once the Ask has finished in any way. It releases that query's
            // sources and sends its cleanup to the actor.
            task.ContinueWith(task =>
            {
                cts.Dispose();
                tokenWrapper.Dispose();
                SendRestoreRequest(self, request.QueryId);
            });

            msgMap.Add(request.QueryId, (node, recipient));
            tasks.Add(task);
        }

        ///await comlete
        while (tasks.Count > 0)
        {
            // Replies are taken in completion order. Faulted or cancelled Asks are simply removed,
            // so a node that fails or times out does not block the search.
            var completed = await Task.WhenAny(tasks).ConfigureAwait(false);
            //remove the first completed task.
            if (completed.IsCompletedSuccessfully)
            {
                var exec = completed.Result;
                // Keys come from the requests sent above. If a reply carried an unknown id, node
                // and recipient would be null, and that is why both are used with null checks
                // below.
                msgMap.TryGetValue(exec.QueryId, out var execNode);

                (NodeInfo? node, IActorRef recipient) = execNode;
                if (exec.Success && exec.Exist)
                {
                    _logger.Info("Find schema {name} and table {table} on {node}", msg.SchemaName, msg.TableName, node?.Address);
                    sender.Tell(new Client_FindMonetDbNodeResponseMessage()
                    {
                        QueryId = msg.QueryId,
                        Success = true,
                        Node = new MonetDbNode
                        {
                            NodeID = node?.ID,
                            ConnectionString = exec.ConnectionString
                        }
                    }, self);

                    ///reload meta
                    if (recipient != null)
                    {
                        // The node has the schema, so it is asked to reload and push its metadata,
                        // which the cache seems to lack because the cached stages missed it.
                        recipient.Tell(new Server_NeedReloadMetaCommandMessage()
                        {
                            QueryId = CreateQueryId(),
                            Caller = self
                        }, self);
                    }

                    //find first, cancel any operations
                    cancel.Cancel();
                    return;
                }

                if (!exec.Success)
                {
                    _logger.Error("Find schema {name} and table {table} failed on {node} due to {cause}", msg.SchemaName, msg.TableName, recipient.Path, exec.FailureCause);
                }
            }
            tasks.Remove(completed);
        };

        // Reached when no servers exist or none answered with Success and Exist.
        sender.Tell(new Client_FindMonetDbNodeResponseMessage()
        {
            QueryId = msg.QueryId,
            Success = false,
            Node = null,
            ErrorCode = 100000003,
            FailureCause = $"The schema {msg.SchemaName}{(string.IsNullOrEmpty(msg.TableName) ? "" : $" and table {msg.TableName}")} could not be found on any active node"
        }, self);
    }

    /// <summary>
    /// Makes files available to a server node. If the node runs on this machine and can read the
    /// first path itself, the original paths are returned with IsRemoting false. Otherwise all
    /// files are pushed through an Akka stream under a new transport id and the remote paths are
    /// returned.
    /// </summary>
    private async Task TransportFilesHandle(Client_TransportFilesRequestMessage msg, IActorRef recipient, TokenWrapper tokenWrapper)
    {
        using var disposable = tokenWrapper;
        var self = Self;
        var sender = Sender;
        var context = Context;

        var server_queryId = msg.QueryId;

        // A host that resolves to one of this machine's addresses may share the file system, so
        // direct access is tried first.
        if (IsLocalMachine(recipient.Path.Address.Host))
        {
            //can access the files directly? check it
            var cts = new CancellationTokenSource();
            var canAccessCommand = new Server_CanAccessFileCommandMessage()
            {
                QueryId = server_queryId,
                Caller = self,
                FilePath = msg.FilePaths.First()
            };
            SaveRequest(server_queryId, cts, DefaultCancelCallback(recipient, server_queryId), recipient);
            try
            {
                var canAccessResult = await recipient.Ask<Server_CanAccessFileCommandResultMessage>(canAccessCommand, tokenWrapper.SystemToken).ConfigureAwait(false);
                if (canAccessResult.Success)
                {
                    if (canAccessResult.CanRead)
                    {
                        sender.Tell(new Client_TransportFilesResponseMessage()
                        {
                            QueryId = msg.QueryId,
                            TransportId = CreateQueryId(),      //invalid id
                            Success = true,
                            IsRemoting = false,
                            RemoteFilePaths = msg.FilePaths.ToArray()
                        });
                        // No transfer took place, so this transport id stands for nothing on the
                        // server.
                        return;
                    }
                    //muts remoting
                }
                else
                {
                    // An unsuccessful probe is reported with the server's own code. A
                    // readable-false answer instead falls through to the remote push below.
                    HandleException(msg, sender, new InternalClientException(canAccessResult.ErrorCode, canAccessResult.FailureCause), tokenWrapper);
                    return;
                }
            }
            catch (Exception ex)
            {
                HandleException(msg, sender, ex, tokenWrapper);
                return;
            }
            finally
            {
                SendRestoreRequest(self, server_queryId);
            }
        }

        var transportCts = new CancellationTokenSource();
        try
        {
            // This runs after an await, so it is registered through the actor thread. The no-op
            // callback means a cancel by query id only removes the entry.
            await SaveRequestOnActorAsync(self, server_queryId, transportCts, () =>
            {
                return;
            }, recipient, tokenWrapper.SystemToken).ConfigureAwait(false);
            var transportId = CreateQueryId();
            //remoting via akka stream
            var remoteFiles = await context.PushFilesTo(recipient, transportId, msg.FilePaths, tokenWrapper.SystemToken)
                                            .ConfigureAwait(false);
            sender.Tell(new Client_TransportFilesResponseMessage()
            {
                QueryId = msg.QueryId,
                TransportId = transportId,
                Success = true,
                IsRemoting = true,
                RemoteFilePaths = remoteFiles
            });
        }
        catch (Exception ex)
        {
            HandleException(msg, sender, ex, tokenWrapper);
        }
        finally
        {
            SendRestoreRequest(self, server_queryId);
        }
    }

    /// <summary>
    /// Asks the node to delete the files of an earlier remote transport, identified by TransportId.
    /// The request is registered with a no-op cancel callback.
    /// </summary>
    private async Task CleanupTransportFiles(Client_CleanupTransportFilesRequestMessage msg, IActorRef recipient, TokenWrapper tokenWrapper)
    {
        using var disposable = tokenWrapper;
        var self = Self;
        var sender = Sender;
        var context = Context;

        var server_queryId = msg.QueryId;

        var cts = new CancellationTokenSource();

        SaveRequest(server_queryId, cts,
            () =>
            {
                return;
            },
            recipient);

        try
        {
            // start to delete in the MonetDB Server side
            await context.DeleteFilesFrom(recipient, msg.TransportId, tokenWrapper.SystemToken).ConfigureAwait(false);
            sender.Tell(new Client_CleanupTransportFilesResponseMessage()
            {
                QueryId = msg.QueryId,
                Success = true
            });
        }
        catch (Exception ex)
        {
            HandleException(msg, sender, ex, tokenWrapper);
        }
        finally
        {
            SendRestoreRequest(self, server_queryId);
        }
    }

    /// <summary>
    /// Forwards a DDL command under the caller's query id and relays the server's result fields.
    /// Failures and cancellations are turned into fail responses by HandleException.
    /// </summary>
    private async Task RunDDLCommandHandle(Client_RunDDLCommandRequestMessage msg, IActorRef recipient, TokenWrapper tokenWrapper)
    {
        using var disposable = tokenWrapper;
        var sender = Sender;
        var self = Self;

        var server_queryId = msg.QueryId;
        var cts = new CancellationTokenSource();
        // Registered before the await while still on the actor thread. A CancelQueryMessage for
        // this id then forwards a cancel to the server.
        SaveRequest(server_queryId, cts, DefaultCancelCallback(recipient, server_queryId), recipient);
        try
        {
            var execResult = await Akka.Actor.Futures.Ask<Server_DDLCommandResultMessage>(recipient, new Server_DDLCommandMessage()
            {
                QueryId = server_queryId,
                Caller = self,
                Command = msg.Command,
                WaitingForLock = msg.WaitingForLock

            }, tokenWrapper.SystemToken).ConfigureAwait(false);
            sender.Tell(new Client_RunDDLCommandResponseMessage()
            {
                QueryId = msg.QueryId,
                Success = execResult.Success,
                ErrorCode = execResult.ErrorCode,
                FailureCause = execResult.FailureCause
            });
        }
        catch (Exception ex)
        {
            HandleException(msg, sender, ex, tokenWrapper);
        }
        finally
        {
            SendRestoreRequest(self, server_queryId);
        }
    }

    /// <summary>
    /// Works like RunDDLCommandHandle, but sends a write command with schema, table, statistics and
    /// lock-wait options.
    /// </summary>
    private async Task RunWriteCommandHandle(Client_RunWriteCommandRequestMessage msg, IActorRef recipient, TokenWrapper tokenWrapper)
    {
        using var disposable = tokenWrapper;
        var sender = Sender;
        var self = Self;

        var server_queryId = msg.QueryId;
        var cts = new CancellationTokenSource();
        SaveRequest(server_queryId, cts, DefaultCancelCallback(recipient, server_queryId), recipient);
        try
        {
            var execResult = await Akka.Actor.Futures.Ask<Server_WriteCommandResultMessage>(recipient, new Server_WriteCommandMessage()
            {
                QueryId = server_queryId,
                Caller = self,
                Command = msg.Command,
                SchemaName = msg.SchemaName,
                TableName = msg.TableName,
                AddStatistics = msg.AddStatistics,
                WaitingForLock = msg.WaitingForLock
            }, tokenWrapper.SystemToken).ConfigureAwait(false);
            sender.Tell(new Client_RunWriteCommandResponseMessage()
            {
                QueryId = msg.QueryId,
                Success = execResult.Success,
                ErrorCode = execResult.ErrorCode,
                FailureCause = execResult.FailureCause
            });
        }
        catch (Exception ex)
        {
            HandleException(msg, sender, ex, tokenWrapper);
        }
        finally
        {
            SendRestoreRequest(self, server_queryId);
        }
    }

    /// <summary>
    /// Requests a lock from the node. When it is taken and the server supplies a ConfirmClient, the
    /// lock is confirmed before replying. That confirmation is cancellable by the same query id
    /// through innerCts, and it fails with error 100000009.
    /// </summary>
    private async Task GetExclusiveLock(Client_GetExclusiveLockRequestMessage msg, IActorRef recipient, TokenWrapper tokenWrapper)
    {
        using var disposable = tokenWrapper;
        var sender = Sender;
        var self = Self;

        var server_queryId = msg.QueryId;
        var cts = new CancellationTokenSource();
        SaveRequest(server_queryId, cts, DefaultCancelCallback(recipient, server_queryId), recipient);
        try
        {
            var result = await Akka.Actor.Futures.Ask<Server_GetExclusiveLockCommandResultMessage>(recipient, new Server_GetExclusiveLockCommandMessage()
            {
                QueryId = server_queryId,
                Caller = self,
                Key = msg.Key,
                LockNo = msg.LockNo,
                Timeout = msg.Timeout,
                ExpireTime = msg.ExpireTime
            }, tokenWrapper.SystemToken).ConfigureAwait(false);
            // The first registration is removed before the same query id is registered again for
            // the confirmation step.
            SendRestoreRequest(self, server_queryId);
            if (result.Success && result.LockTaken && result.ConfirmClient != null)
            {
                try
                {
                    var innerCts = new CancellationTokenSource();
                    await SaveRequestOnActorAsync(self, server_queryId, innerCts, () =>
                    {
                        return;
                    }, null, tokenWrapper.SystemToken).ConfigureAwait(false);
                    await result.ConfirmClient.Confirm(innerCts.Token).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // Any failure while confirming, cancellation included, becomes 100000009
                    // carrying the full exception text. It is reported by the outer catch, not as
                    // a cancellation.
                    throw new InternalClientException(100000009, ex.ToString());
                }
                finally
                {
                    SendRestoreRequest(self, server_queryId);
                }
            }

            sender.Tell(new Client_GetExclusiveLockResponseMessage()
            {
                QueryId = msg.QueryId,
                Success = result.Success,
                ErrorCode = result.ErrorCode,
                FailureCause = result.FailureCause,
                LockTaken = result.LockTaken,
                LockNo = result.LockNo
            });
        }
        catch (Exception ex)
        {
            // Here cleanup runs in the catch rather than in a finally, because the success path
            // has already sent its own cleanup.
            SendRestoreRequest(self, server_queryId);
            HandleException(msg, sender, ex, tokenWrapper);
        }
    }

    /// <summary>
    /// Forwards a lock release with key and lock number, and relays whether the server released it.
    /// </summary>
    private async Task ReleaseExclusiveLock(Client_ReleaseExclusiveLockRequestMessage msg, IActorRef recipient, TokenWrapper tokenWrapper)
    {
        using var disposable = tokenWrapper;
        var sender = Sender;
        var self = Self;

        var server_queryId = msg.QueryId;
        var cts = new CancellationTokenSource();
        SaveRequest(server_queryId, cts, DefaultCancelCallback(recipient, server_queryId), recipient);
        try
        {
            var execResult = await Akka.Actor.Futures.Ask<Server_ReleaseExclusiveLockCommandResultMessage>(recipient, new Server_ReleaseExclusiveLockCommandMessage()
            {
                QueryId = server_queryId,
                Caller = self,
                Key = msg.Key,
                LockNo = msg.LockNo
            }, tokenWrapper.SystemToken).ConfigureAwait(false);
            sender.Tell(new Client_ReleaseExclusiveLockResponseMessage()
            {
                QueryId = msg.QueryId,
                Success = execResult.Success,
                ErrorCode = execResult.ErrorCode,
                FailureCause = execResult.FailureCause,
                Released = execResult.Released
            });
        }
        catch (Exception ex)
        {
            HandleException(msg, sender, ex, tokenWrapper);
        }
        finally
        {
            SendRestoreRequest(self, server_queryId);
        }
    }

    /// <summary>
    /// Asks whether a lock is still active, and may refresh its expiry time if the lock exists.
    /// </summary>
    private async Task CheckExclusiveLock(Client_CheckExclusiveLockRequestMessage msg, IActorRef recipient, TokenWrapper tokenWrapper)
    {
        using var disposable = tokenWrapper;
        var sender = Sender;
        var self = Self;

        var server_queryId = msg.QueryId;
        var cts = new CancellationTokenSource();
        SaveRequest(server_queryId, cts, DefaultCancelCallback(recipient, server_queryId), recipient);
        try
        {
            var result = await Akka.Actor.Futures.Ask<Server_CheckExclusiveLockCommandResultMessage>(recipient, new Server_CheckExclusiveLockCommandMessage()
            {
                QueryId = server_queryId,
                Caller = self,
                Key = msg.Key,
                LockNo = msg.LockNo,
                RefreshExpireTimeIfExist = msg.RefreshExpireTimeIfExist
            }, tokenWrapper.SystemToken).ConfigureAwait(false);
            sender.Tell(new Client_CheckExclusiveLockResponseMessage()
            {
                QueryId = msg.QueryId,
                Success = result.Success,
                ErrorCode = result.ErrorCode,
                FailureCause = result.FailureCause,
                IsActive = result.IsActive
            });
        }
        catch (Exception ex)
        {
            HandleException(msg, sender, ex, tokenWrapper);
        }
        finally
        {
            SendRestoreRequest(self, server_queryId);
        }
    }

    /// <summary>
    /// The default cancel callback tells the server to cancel the query with the same id. It runs
    /// when the registered source is cancelled.
    /// </summary>
    private static Action DefaultCancelCallback(IActorRef recipient, string queryId)
    {
        return () =>
        {
            recipient.Tell(new CancelQueryMessage()
            {
                QueryId = queryId
            });
        };
    }

    /// <summary>
    /// Chooses the error code: cancellations are ranked by TokenWrapper.Analysis (100000007,
    /// 100000008 or 100000005), InternalClientException keeps its own code and message, and
    /// anything else becomes 100000006 with the full exception text.
    /// </summary>
    private static void HandleException(IServerRequestMessage request, IActorRef sender, Exception ex, TokenWrapper tokenWrapper)
    {
        if (ex is OperationCanceledException opEx)
        {
            switch (tokenWrapper.Analysis(opEx.CancellationToken))
            {
                case CancelLevel.SystemShutdown:
                    ex = new SystemShutdownException(ex);
                    sender.Tell(request.CreateFailResponse(100000007, ex.ToString()));
                    break;
                case CancelLevel.NodeOffline:
                    ex = new ServerNodeOfflineException(tokenWrapper.NodeInfo, ex);
                    sender.Tell(request.CreateFailResponse(100000008, ex.ToString()));
                    break;
                default:
                    sender.Tell(request.CreateFailResponse(100000005, ex.ToString()));
                    break;
            }
        }
        else if (ex is InternalClientException inEx)
        {
            sender.Tell(request.CreateFailResponse(inEx.ErrorCode, inEx.Message));
        }
        else
        {
            sender.Tell(request.CreateFailResponse(100000006, ex.ToString()));
        }
    }

    private static string CreateQueryId()
    {
        return Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Null, empty or "." counts as local, and a name that fails to resolve counts as remote.
    /// Otherwise the name is resolved, and it is local when any resolved address equals a unicast
    /// address of any network interface.
    /// </summary>
    private static bool IsLocalMachine(string hostname)
    {
        if (string.IsNullOrEmpty(hostname) || hostname == ".")
        {
            return true;
        }

        hostname = hostname.Trim().ToLower();

        IPAddress[] addresses;
        try
        {
            addresses = Dns.GetHostAddresses(hostname);
        }
        catch (Exception)
        {
            return false;
        }

        foreach (var netInter in NetworkInterface.GetAllNetworkInterfaces())
        {
            foreach (var ip in netInter.GetIPProperties().UnicastAddresses)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(hostname, ip.ToString()))
                {
                    return true;
                }

                foreach (var item in addresses)
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(item.ToString(), ip.Address.ToString()))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Runs func on the receiver's thread, passing the attempt number from 0 upward, until
    /// predicate accepts the result. A non-positive-looking case needs care: 0 allows a single
    /// attempt, and Timeout.Infinite (-1) retries until success or cancellation. For example, with
    /// 2500 ms, attempts run at about 0, 1000, 2000 and 3000 ms, and the loop stops after the last
    /// one because 3000 &gt;= 2500.
    /// </summary>
    private async Task<T> RetryAsync<T>(IActorRef receiver, Func<int, T> func, Predicate<T> predicate, int millisecondsTimeout,
                                    CancellationToken cancellationToken)
    {
        uint initialTick = 0;
        if (millisecondsTimeout != 0 && millisecondsTimeout != Timeout.Infinite)
        {
            // With timeout 0, initialTick stays 0, so the elapsed check always passes and the loop
            // exits after the first attempt.
            initialTick = (uint)Environment.TickCount;
        }

        var retryCount = 0;

        var result = default(T);

        //exec at first;
        async Task invokeExec()
        {
            _logger.Debug("Retry operation, {count} attempt...", retryCount);
            var msg = new RetryActionMessage
            {
                Action = () =>
                {
                    // The counter is incremented inside the action, so it advances only when the
                    // actor actually runs the attempt.
                    result = func(retryCount++);
                }
            };
            var wrapper = await receiver.Ask<RetryActionCompleteMessage>(msg, cancellationToken);

            if (wrapper.Exception != null)
            {
                throw wrapper.Exception;
            }
        }

        await invokeExec().ConfigureAwait(false);

        while (!predicate.Invoke(result))
        {
            if (millisecondsTimeout != Timeout.Infinite)
            {
                // Unsigned subtraction keeps the elapsed time correct when Environment.TickCount
                // wraps to negative.
                if (millisecondsTimeout <= (uint)Environment.TickCount - initialTick)
                {
                    break;
                }
            }

            // A fixed one-second pause between attempts. Cancellation is checked after the pause,
            // and the next Ask can also be cancelled.
            await Task.Delay(1000).ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();
            await invokeExec().ConfigureAwait(false);
        }

        return result;
    }

    /// <summary>
    /// Returns the first schema with that name found in active-node metadata. Nodes with null
    /// metadata or null schema lists are skipped, and offline metadata is not searched. If nothing
    /// is found the reply is error 100000013.
    /// </summary>
    private void GetMonetDbSchemaMetaHandle(Client_GetMonetDbSchemaMetaRequestMessage msg)
    {
        //check in active nodes
        foreach(var item in _storeMonetDbMeta)
        {
            var meta = item.Value;
            MonetDbSchemaMeta sc = meta?.Schemas?.FirstOrDefault(sc => sc.Name == msg.SchemaName);
            if(sc !=  null)
            {
                Sender.Tell(new Client_GetMonetDbSchemaMetaResponseMessage()
                {
                    QueryId = msg.QueryId,
                    Success = true,
                    MonetDbSchemaMeta = sc
                });
                return;
            }
        }

        Sender.Tell(new Client_GetMonetDbSchemaMetaResponseMessage()
        {
            QueryId = msg.QueryId,
            Success = false,
            ErrorCode = 100000013,
            FailureCause = $"No meta-information for schema {msg.SchemaName} can be found in MonetDb",
        });
    }
}
