// Stand-in for the MonetDB cluster server node: the bus actor (/user/bus) that answers the
// Server_* commands the cluster client sends, against the MonetDbStore stand-in.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Akka.Actor;
using Akka.Event;
using Grapecity.Enterprise.MonetDb.Cluster.Common;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Actors;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Commands;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Confirms;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Errors;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Messages;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Model;
using Npgsql;

namespace Belrovan.MonetDb.Cluster.Server
{
    internal class ServerBusActor : BaseBusActor, IWithTimers
    {
        private static readonly TimeSpan LockRetryInterval = TimeSpan.FromMilliseconds(200);
        private static readonly TimeSpan ConfirmTimeout = TimeSpan.FromSeconds(30);

        private readonly ILoggingAdapter _logger;
        private readonly MonetDbStore _store;
        private readonly IActorRef _self;
        private readonly ExclusiveLocks _locks;
        private readonly ScheduleAcks _acks;
        /// <summary>
        /// Running and waiting queries by query id, so a CancelQueryMessage can stop them.
        /// </summary>
        private readonly ConcurrentDictionary<string, CancellationTokenSource> _running;

        public ITimerScheduler Timers { get; set; }

        private class RetryLockMessage
        {
            public Server_GetExclusiveLockCommandMessage Command { get; set; }
            public IActorRef Requester { get; set; }
            public string LockNo { get; set; }
            public DateTime Deadline { get; set; }
        }

        private class LockConfirmMessage
        {
            public Server_GetExclusiveLockCommandMessage Command { get; set; }
            public IActorRef Requester { get; set; }
            public string LockNo { get; set; }
            public IConfirmClient Client { get; set; }
            public IConfirmServer Server { get; set; }
            public Exception Failure { get; set; }
        }

        public ServerBusActor(MonetDbStore store, ExclusiveLocks locks)
            : base(new[] { ClusterConstants.DefaultClientRole })
        {
            _logger = Context.GetLogger();
            _store = store;
            _self = Self;
            _locks = locks;
            _acks = new ScheduleAcks();
            _running = new ConcurrentDictionary<string, CancellationTokenSource>();
            Receives();
        }

        public static Props Props(MonetDbStore store, ExclusiveLocks locks)
        {
            return Akka.Actor.Props.Create(() => new ServerBusActor(store, locks));
        }

        private void Receives()
        {
            Receive<CancelQueryMessage>(cancel =>
            {
                if (_running.TryGetValue(cancel.QueryId, out var cts))
                {
                    _logger.Info("cancel query {id}", cancel.QueryId);
                    cts.Cancel();
                }
            });

            Receive<AckMessage>(ack => _acks.Complete(ack.ID));

            // A node reports its changed tables (and their row counts) to the client after each
            // DDL or write command, as the client keeps the meta it is sent.
            Receive<Server_DDLCommandMessage>(msg =>
                Run(msg, async token =>
                {
                    await _store.ExecuteAsync(msg.Command, token).ConfigureAwait(false);
                    await PushMetaAsync(msg.Caller, token).ConfigureAwait(false);
                    return msg.CreateSuccessResult<Server_DDLCommandResultMessage>();
                }));

            Receive<Server_WriteCommandMessage>(msg =>
                Run(msg, async token =>
                {
                    await _store.ExecuteAsync(msg.Command, token).ConfigureAwait(false);
                    await PushMetaAsync(msg.Caller, token).ConfigureAwait(false);
                    return msg.CreateSuccessResult<Server_WriteCommandResultMessage>();
                }));

            Receive<Server_ExistSchemaCommandMessage>(msg =>
                Run(msg, async token =>
                {
                    var result = msg.CreateSuccessResult<Server_ExistSchemaCommandResultMessage>();
                    result.Exist = await _store.ExistSchemaAsync(msg.SchemaName, msg.TableName, token).ConfigureAwait(false);
                    result.ConnectionString = _store.ConnectionString;
                    return result;
                }));

            Receive<Server_CanAccessFileCommandMessage>(msg =>
                Run(msg, token =>
                {
                    var result = msg.CreateSuccessResult<Server_CanAccessFileCommandResultMessage>();
                    try
                    {
                        using (File.OpenRead(msg.FilePath))
                        {
                            result.CanRead = true;
                        }
                    }
                    catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                    {
                        result.CanRead = false;
                    }
                    return Task.FromResult<IMonetDbResultMessage>(result);
                }));

            Receive<Server_NeedReloadMetaCommandMessage>(msg =>
                Run(msg, async token =>
                {
                    await PushMetaAsync(msg.ForceReloadOn ?? msg.Caller, token).ConfigureAwait(false);
                    return msg.CreateSuccessResult<Server_NeedReloadMetaCommandResultMessage>();
                }));

            Receive<PushMetaMessage>(push =>
            {
                var message = new MonetDbMetaMessage { MonetDbMeta = push.Meta };
                _acks.Add(message);
                push.Target.Tell(message, Self);
            });

            Receive<Server_GetExclusiveLockCommandMessage>(msg =>
            {
                var timeout = msg.Timeout ?? TimeSpan.Zero;
                var deadline = timeout == Timeout.InfiniteTimeSpan
                    ? DateTime.MaxValue
                    : DateTime.UtcNow + (timeout > TimeSpan.Zero ? timeout : TimeSpan.Zero);
                _running.TryAdd(msg.QueryId, new CancellationTokenSource());
                TryLock(new RetryLockMessage
                {
                    Command = msg,
                    Requester = Sender,
                    LockNo = string.IsNullOrEmpty(msg.LockNo) ? Guid.NewGuid().ToString() : msg.LockNo,
                    Deadline = deadline
                });
            });

            Receive<RetryLockMessage>(TryLock);

            Receive<LockConfirmMessage>(confirm =>
            {
                var msg = confirm.Command;
                if (confirm.Failure != null)
                {
                    _locks.Release(msg.Key, confirm.LockNo);
                    confirm.Requester.Tell(msg.CreateFailResult(ClusterErrorCodes.Server_CannotAcquireLock, confirm.Failure.Message));
                    return;
                }

                var result = msg.CreateSuccessResult<Server_GetExclusiveLockCommandResultMessage>();
                result.LockTaken = true;
                result.LockNo = confirm.LockNo;
                result.ConfirmClient = confirm.Client;
                confirm.Requester.Tell(result);

                // The lock is kept only when the client confirms that it received it.
                var locks = _locks;
                var log = _logger;
                confirm.Server.WaitingForConfirm().ContinueWith(t =>
                {
                    if (!t.IsCompletedSuccessfully)
                    {
                        log.Warning("lock {key} was not confirmed by the client and is released", msg.Key);
                        locks.Release(msg.Key, confirm.LockNo);
                    }
                });
            });

            Receive<Server_ReleaseExclusiveLockCommandMessage>(msg =>
            {
                var result = msg.CreateSuccessResult<Server_ReleaseExclusiveLockCommandResultMessage>();
                result.Released = _locks.Release(msg.Key, msg.LockNo);
                Sender.Tell(result);
            });

            Receive<Server_CheckExclusiveLockCommandMessage>(msg =>
            {
                var result = msg.CreateSuccessResult<Server_CheckExclusiveLockCommandResultMessage>();
                result.IsActive = _locks.Check(msg.Key, msg.LockNo, msg.RefreshExpireTimeIfExist);
                Sender.Tell(result);
            });
        }

        protected override void OnMemberUp(NodeInfo nodeInfo, IActorRef actorRef)
        {
            _logger.Info("client node {address} is up", nodeInfo.Address);
        }

        protected override void OnMemberDown(NodeInfo nodeInfo, IActorRef actorRef)
        {
            _logger.Info("client node {address} is down", nodeInfo?.Address);
        }

        private class PushMetaMessage
        {
            public IActorRef Target { get; set; }
            public MonetDbMeta Meta { get; set; }
        }

        /// <summary>
        /// Loads the node's meta and sends it to the target (through this actor, which waits for its ack).
        /// Meta that cannot be read now (a table dropped while it is counted) is sent after the next command.
        /// </summary>
        private async Task PushMetaAsync(IActorRef target, CancellationToken token)
        {
            try
            {
                var meta = await _store.LoadMetaAsync(token).ConfigureAwait(false);
                if (target != null)
                {
                    _self.Tell(new PushMetaMessage { Target = target, Meta = meta });
                }
            }
            catch (PostgresException e)
            {
                _logger.Warning("meta not reported: {cause}", e.Message);
            }
        }

        private void TryLock(RetryLockMessage retry)
        {
            var msg = retry.Command;
            _running.TryGetValue(msg.QueryId, out var cts);
            if (cts == null || cts.IsCancellationRequested)
            {
                _running.TryRemove(msg.QueryId, out _);
                retry.Requester.Tell(msg.CreateFailResult(ClusterErrorCodes.Server_OperationCanceled, $"Waiting for lock {msg.Key} was canceled"));
                return;
            }

            if (_locks.TryTake(msg.Key, retry.LockNo, msg.ExpireTime))
            {
                _running.TryRemove(msg.QueryId, out _);
                var self = Self;
                Context.CreateConfirmPattern(msg.Caller ?? retry.Requester, ConfirmTimeout)
                    .PipeTo(self, self,
                        pair => new LockConfirmMessage { Command = msg, Requester = retry.Requester, LockNo = retry.LockNo, Client = pair.Item1, Server = pair.Item2 },
                        ex => new LockConfirmMessage { Command = msg, Requester = retry.Requester, LockNo = retry.LockNo, Failure = ex });
                return;
            }

            if (DateTime.UtcNow < retry.Deadline)
            {
                Timers.StartSingleTimer(msg.QueryId, retry, LockRetryInterval);
                return;
            }

            _running.TryRemove(msg.QueryId, out _);
            var result = msg.CreateSuccessResult<Server_GetExclusiveLockCommandResultMessage>();
            result.LockTaken = false;
            result.LockNo = retry.LockNo;
            retry.Requester.Tell(result);
        }

        /// <summary>
        /// Runs a command off the actor thread and answers the sender with its result, or with a
        /// failure result of the command's own result type.
        /// </summary>
        private void Run(IMonetDbCommandMessage msg, Func<CancellationToken, Task<IMonetDbResultMessage>> work)
        {
            var sender = Sender;
            var self = Self;
            var cts = new CancellationTokenSource();
            _running[msg.QueryId] = cts;
            var log = _logger;
            Task.Run(async () =>
            {
                try
                {
                    return await work(cts.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException e)
                {
                    return msg.CreateFailResult(ClusterErrorCodes.Server_OperationCanceled, e.Message);
                }
                catch (Exception e)
                {
                    log.Error(e, "command {type} <{id}> failed", msg.GetType().Name, msg.QueryId);
                    return msg.CreateFailResult(ClusterErrorCodes.Server_MonetDbError, e.Message);
                }
                finally
                {
                    _running.TryRemove(msg.QueryId, out _);
                    cts.Dispose();
                }
            }).PipeTo(sender, self);
        }
    }
}
