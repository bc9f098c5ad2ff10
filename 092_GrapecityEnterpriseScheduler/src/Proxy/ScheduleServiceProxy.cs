/*
 * Exposes task scheduling, metrics queries, timed-job control and cluster membership to in-process
 * callers by forwarding each call as an Akka.NET ask to actors in a remote cluster, which this
 * process joins as a "proxy" node. Start builds the actor system from generated HOCON. A
 * coordinated-shutdown hook rebuilds it through RestartSystemTool, so the system, cluster, proxy
 * actor and shutdown token are replaced while this object lives on. Each task, query and timed-job
 * call first passes CheckAvailable and ClusterReady, asks the local schedule-proxy actor for the
 * current remote schedule or metrics actor, then asks that actor with a token tied to system
 * shutdown. Failures are logged and rethrown.
 */
using Akka;
using Akka.Actor;
using Akka.Actor.Setup;
using Akka.Cluster;
using Akka.Configuration;
using Akka.DependencyInjection;
using static Grapecity.Enterprise.Scheduler.Schedule.Actors.MetricsActor;
using Grapecity.Enterprise.Scheduler.Common.Actors;
using Grapecity.Enterprise.Scheduler.Common.Exceptions;
using Grapecity.Enterprise.Scheduler.Configuration;
using Grapecity.Enterprise.Scheduler.Common.Messages.Internals;
using Grapecity.Enterprise.Scheduler.Proxy.Actors;
using Grapecity.Enterprise.Scheduler.Proxy.Exceptions;
using Grapecity.Enterprise.Scheduler.Proxy.Messages.Internals;
using Grapecity.Enterprise.Scheduler.Common.Tools;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Context;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.Models.Quartz;
using Grapecity.Enterprise.Scheduler.Facade.Models.Schedule;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Grapecity.Enterprise.Scheduler.Facade.TaskListener;
using Grapecity.Enterprise.Scheduler.Quartz.QuartzActor;
using Grapecity.Enterprise.Scheduler.SystemListener;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Scheduler.Proxy
{
    internal class ScheduleServiceProxy : IScheduleService, IQuartzScheduler, IClusterNodeManager
    {
        /// <summary>
        /// Replaced on every InitActorSystem, so code that must reach the current system reads this
        /// field at call time rather than keeping its own copy.
        /// </summary>
        private ActorSystem _system;

        /// <summary>
        /// Local actor that is asked for the remote schedule and metrics actor references; each
        /// request asks it again, so references resolved after a restart are used.
        /// </summary>
        private IActorRef _scheduleProxyActor;

        private IActorRef _deadLetterMonitoringActor;

        /// <summary>
        /// Cancelled and disposed by the restart cleanup, then recreated near the end of
        /// InitActorSystem; its token is linked into every request so pending asks end when the
        /// system goes down.
        /// </summary>
        private CancellationTokenSource _shutdown;

        /// <summary>
        /// Null until the first Start; GetSelf and GetAllLivingNodes treat null as having no
        /// membership to report.
        /// </summary>
        private Cluster _cluster;

        private readonly IConfiguration _configuration;

        private readonly ILogger _logger;

        private readonly IOptions<ScheduleProxyConfig> _config;

        private readonly IServiceProvider _serviceProvider;

        private readonly ListenerManager _listenerManager;

        /// <summary>
        /// Gate read by CheckAvailable on request threads and written by the init and shutdown
        /// paths; volatile so a write on one thread is seen by the others without locking. Start
        /// also reads it to skip re-initialising a running system.
        /// </summary>
        private volatile bool _start;

        public ScheduleServiceProxy(
            IConfiguration configuration,
            IServiceProvider serviceProvider,
            ILogger<ScheduleServiceProxy> logger,
            IOptions<ScheduleProxyConfig> config,
            ListenerManager listenerManager)
        {
            _configuration = configuration;
            _serviceProvider = serviceProvider;
            _logger = logger;
            _config = config;
            _listenerManager = listenerManager;

            // Runs at construction so the cleanup listener is registered before any task can be
            // scheduled.
            RegisterSystemListener();
        }

        /// <summary>
        /// Order matters: context storage first, then the system, monitors, proxy actor, cluster
        /// and shutdown hooks. The new shutdown token and the _start flag are set last, so
        /// CheckAvailable only admits requests once every field points at the new system. The same
        /// method is handed to the restart tool as its rebuild step.
        /// </summary>
        private void InitActorSystem()
        {
            ContextManager.SetStorage(_serviceProvider.GetRequiredService<IContextStorage>());

            // The system name must match the one in the seed-node address built by LoadConfig,
            // because Akka only joins nodes of the same system name into one cluster.
            _system = ActorSystem.Create("ScheduleCluster", LoadConfig());

            _deadLetterMonitoringActor = _system.ActorOf(Akka.Actor.Props.Create(() => new DeadletterMonitor()), "DeadLetterMonitor");
            _system.ActorOf(Akka.Actor.Props.Create(() => new QuarantinedMonitor()), "QuarantinedMonitor");

            _scheduleProxyActor = _system.ActorOf(ScheduleProxyActor.Props(_configuration), "schedule-proxy");

            _cluster = Cluster.Get(_system);

            // Clears _start before the service-unbind phase, so new calls are rejected with
            // SystemUnavailableException while the system winds down.
            CoordinatedShutdown.Get(_system)
                               .AddTask(CoordinatedShutdown.PhaseBeforeServiceUnbind, "stop-receive-task",
                                   () => { _start = false; return Task.FromResult(Done.Instance); });

            // Runs in the "cluster-shutdown" phase. The restart is started on the thread pool and
            // not awaited, and Done is returned at once, so coordinated shutdown does not wait for
            // the rebuild. The cleanup callback cancels and disposes the old token, failing
            // pending asks, and clears ContextManager before InitActorSystem runs again.
            CoordinatedShutdown.Get(_system)
                               .AddTask("cluster-shutdown", "cluster-shut-down", () =>
                               {
                                   Task.Run(async () =>
                                   {
                                       await RestartSystemTool.RestartAsync(
                                           () => { _shutdown?.Cancel(); _shutdown?.Dispose(); ContextManager.Clear(); },
                                           InitActorSystem, _logger, _system).ConfigureAwait(false);
                                   });

                                   return Task.FromResult(Done.Instance);
                               });

            // Created before _start is set, so any request that passes CheckAvailable finds a live
            // token.
            _shutdown = new CancellationTokenSource();

            _start = true;
        }

        /// <summary>
        /// The caller owns the returned source and must dispose it; the callers do so with `using
        /// var`. Its token cancels when either the caller's token or the current system's shutdown
        /// token cancels. Reading _shutdown here picks up the token made by the latest init.
        /// </summary>
        private CancellationTokenSource LinkToSystemShutdown(CancellationToken token)
        {
            return CancellationTokenSource.CreateLinkedTokenSource(_shutdown.Token, token);
        }

        /// <summary>
        /// Builds HOCON from ScheduleProxyConfig values and combines it with the DI setup. In the
        /// interpolated string, doubled braces become literal HOCON braces and single braces insert
        /// values; for example, LocalPort 2552 becomes "port = 2552".
        /// </summary>
        private ActorSystemSetup LoadConfig()
        {
            // Hyperion serializes every object by default, while types bound to IJsonSerializer
            // use the Newtonsoft JSON serializer with the three listed converters. The node joins
            // through the single seed at ServerHost:ServerPort with role "proxy". The split-brain
            // resolver keeps the side holding the oldest "schedule" node, and frames are capped at
            // 1 MiB. Heartbeat values are in seconds, and Trim strips whitespace only from both
            // ends.
            var fileContent = ConfigurationFactory.ParseString($@"
akka {{
	loglevel = {_config.Value.LogLevel}
	loggers = [""Akka.Logger.Serilog.SerilogLogger, Akka.Logger.Serilog""]
	actor {{
		provider = cluster
		serializers {{
			hyperion = ""Akka.Serialization.HyperionSerializer, Akka.Serialization.Hyperion""
			json = ""Akka.Serialization.NewtonSoftJsonSerializer, Akka""
		}}
		serialization-bindings {{
			""System.Object"" = hyperion
			""Grapecity.Enterprise.Scheduler.Facade.Models.IJsonSerializer, Belrovan.Scheduler.Facade"" = json
		}}
		serialization-settings {{
			json {{
				converters = [""Grapecity.Enterprise.Scheduler.Common.Streaming.Serialization.ClaimConverter, Belrovan.Scheduler"",
							  ""Grapecity.Enterprise.Scheduler.Common.Streaming.Serialization.TaskTypeConverter, Belrovan.Scheduler"",
							  ""Grapecity.Enterprise.Scheduler.Common.Streaming.Serialization.TaskProcessorRegistryConverter, Belrovan.Scheduler""]
			}}
		}}
	}}
	remote {{
		dot-netty {{
			tcp {{
				port = {_config.Value.LocalPort}
				hostname = {_config.Value.LocalHost}
				maximum-frame-size = 1048576b # 1MB
			}}
		}}
	}}
	cluster {{
		seed-nodes = [""akka.tcp://ScheduleCluster@{_config.Value.ServerHost}:{_config.Value.ServerPort}""]
		downing-provider-class = ""Akka.Cluster.SBR.SplitBrainResolverProvider, Akka.Cluster""
		split-brain-resolver {{
			active-strategy = keep-oldest
			keep-oldest {{
				# Note that if the oldest node crashes the others will remove it from the cluster when down-if-alone is on, 
				# otherwise they will down themselves if the oldest node crashes, i.e. shut down the whole cluster together with the oldest node.
				down-if-alone = off
				role = ""schedule""
			}}
		}}
		failure-detector {{
			heartbeat-interval = {_config.Value.HeartbeatInterval} s
			acceptable-heartbeat-pause = {_config.Value.AcceptableHeartbeatPause} s
			threshold = {_config.Value.threshold}
		}}
		roles = [""proxy""]
		role = {{
			schedule.min-nr-of-members = 1
		}}
	}}
}}
".Trim(' ', '\r', '\n', '\t'));

            // BootstrapFromDocker receives the parsed config, the local host and the logger; its
            // result, not fileContent, is what the system is built with.
            var envConfig = fileContent.BootstrapFromDocker(_config.Value.LocalHost, _logger);
            // Lets actors resolve dependencies from the same service provider as the rest of the
            // application through Akka.DependencyInjection.
            var diSetup = ServiceProviderSetup.Create(_serviceProvider);
            return ActorSystemSetup.Create(BootstrapSetup.Create().WithConfig(envConfig)).And(diSetup);
        }

        /// <summary>
        /// Registers the stop.
        /// </summary>
        /// <param name="stopToken">The stop token.</param>
        public void RegisterStop(CancellationToken stopToken)
        {
            // Passing a lambda instead of the system means the tool reads _system when it needs
            // it, so after a restart it sees the system built by the latest InitActorSystem.
            RestartSystemTool.RegisterStop(stopToken, () => _system);
        }

        /// <summary>
        /// 配合外部的Scheduler启动
        /// </summary>
        public void Start()
        {
            // A second call while the flag is set returns without building another system.
            if (_start)
            {
                return;
            }

            InitActorSystem();
        }

        /// <summary>
        /// 取消任务
        /// </summary>
        /// <param name="id">任务id</param>
        public async Task<bool> CancelTask(string id, CancellationToken token = default)
        {
            // Throws SystemUnavailableException before any system exists or while a restart is in
            // progress. This call and ClusterReady sit outside the try, so their failures are not
            // logged by this method.
            CheckAvailable();

            // Called without a task type, so an empty role list is handed on.
            await ClusterReady(token: token).ConfigureAwait(false);

            try
            {
                using var source = LinkToSystemShutdown(token);
                // Both asks share the linked token, so cancelling the caller's token or shutting
                // down the system ends whichever one is pending.
                var actorRef = await GetScheduleActorRef(source.Token);

                // Ask<T> completes with the reply as ConfirmCancelTaskMessage; the method returns
                // the remote side's confirmation flag.
                var confirmed = await actorRef.Ask<ConfirmCancelTaskMessage>(new CancelTaskMessage { TaskID = id }, source.Token);

                return confirmed.Confirmed;
            }
            catch (Exception e)
            {
                // Logged, then rethrown with `throw;`, so the caller sees the original exception
                // and stack trace.
                _logger.LogError(e, "Call [Proxy:CancelTask] function failed");
                throw;
            }
        }

        /// <summary>
        /// 查询所有任务
        /// </summary>
        public async Task<TaskInfo[]> QueryAllTasks(CancellationToken token = default)
        {
            CheckAvailable();

            await ClusterReady(token: token).ConfigureAwait(false);

            try
            {
                using var source = LinkToSystemShutdown(token);
                var actorRef = await GetMetricsActorRef(source.Token);
                // A fresh GUID string per query, carried in the message as QueryID.
                var queryID = CreateQueryID();
                // The metrics actor replies with the shared IQueryMetricsResponseMessage type;
                // `as` narrows it, so a reply of another concrete type becomes null instead of
                // throwing.
                var response = await actorRef.Ask<IQueryMetricsResponseMessage>(new QueryAllTasksMessage { QueryID = queryID }, source.Token)
                    as QueryAllTasksResponseMessage;

                // A null or mismatched reply yields an empty array, so this query never returns
                // null.
                return response != null ? response.TaskInfos : Array.Empty<TaskInfo>();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [Proxy:QueryAllTasks] function failed");
                throw;
            }
        }

        /// <summary>
        /// 查询所有工作器
        /// </summary>
        public async Task<WorkerInfo[]> QueryAllWorkers(CancellationToken token = default)
        {
            CheckAvailable();

            await ClusterReady(token: token).ConfigureAwait(false);

            try
            {
                using var source = LinkToSystemShutdown(token);
                var actorRef = await GetMetricsActorRef(source.Token);
                var queryID = CreateQueryID();
                var response = await actorRef.Ask<IQueryMetricsResponseMessage>(new QueryAllWorkersMessage { QueryID = queryID },
                    source.Token) as QueryAllWorkerResponseMessage;

                // Same fallback as QueryAllTasks: a reply that is not
                // QueryAllWorkerResponseMessage gives an empty array.
                return response != null ? response.WorkerInfos : Array.Empty<WorkerInfo>();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [Proxy:QueryAllWorkers] function failed");
                throw;
            }
        }

        /// <summary>
        /// 查询某一类型的所有工作器
        /// </summary>
        /// <param name="requirement">条件</param>
        public async Task<WorkerInfo[]> QueryOneTypeWorker(string requirement, CancellationToken token = default)
        {
            CheckAvailable();

            await ClusterReady(token: token).ConfigureAwait(false);

            try
            {
                using var source = LinkToSystemShutdown(token);
                var actorRef = await GetMetricsActorRef(source.Token);
                var queryID = CreateQueryID();
                // The requirement string is sent unchanged together with the query ID.
                var response = await actorRef.Ask<IQueryMetricsResponseMessage>(new QueryOneTypeWorkerMessage
                { QueryID = queryID, Requirement = requirement },
                    source.Token) as QueryOneTypeWorkerResponseMessage;

                return response != null ? response.WorkerInfos : Array.Empty<WorkerInfo>();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [Proxy:QueryOneTypeWorker] function failed");
                throw;
            }
        }

        /// <summary>
        /// 查询某个任务
        /// </summary>
        /// <param name="id">任务id</param>
        public async Task<TaskInfo> QueryTask(string id, CancellationToken token = default)
        {
            CheckAvailable();

            await ClusterReady(token: token).ConfigureAwait(false);

            try
            {
                using var source = LinkToSystemShutdown(token);
                var actorRef = await GetMetricsActorRef(source.Token);
                var queryID = CreateQueryID();
                var response = await actorRef.Ask<IQueryMetricsResponseMessage>(new QueryTaskMessage
                { TaskID = id, QueryID = queryID }, source.Token) as QueryTaskResponseMessage;

                // Unlike the array queries, a missing or mismatched reply returns null here, so
                // callers must handle null.
                return response?.TaskInfo;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [Proxy:QueryTask] function failed");
                throw;
            }
        }

        /// <summary>
        /// 查询某个工作器
        /// </summary>
        /// <param name="id">工作器id</param>
        public async Task<WorkerInfo> QueryWoker(string id, CancellationToken token = default)
        {
            CheckAvailable();

            await ClusterReady(token: token).ConfigureAwait(false);

            try
            {
                using var source = LinkToSystemShutdown(token);
                var actorRef = await GetMetricsActorRef(source.Token);
                var queryID = CreateQueryID();
                var response = await actorRef.Ask<IQueryMetricsResponseMessage>(new QueryWorkerMessage
                { WorkerID = id, QueryID = queryID },
                    source.Token) as QueryWorkerResponseMessage;

                // Same null rule as QueryTask for a missing or mismatched reply.
                return response?.WorkerInfo;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [Proxy:QueryWoker] function failed");
                throw;
            }
        }

        /// <summary>
        /// Sequence: availability check, cluster wait with roles derived from the task type,
        /// listener attachment, the ask to the schedule actor, mapping of the reply to TaskResult,
        /// then removal of the task's context entry.
        /// </summary>
        public async Task<TaskResult> Schedule(ScheduleTask task, CancellationToken token = default)
        {
            // 调度时必准备好工作器
            CheckAvailable();

            // Passing task.Type lets ClusterReady request the roles for this type's processor,
            // e.g. ["schedule", identity] for a processor that is not local.
            await ClusterReady(task.Type, token: token).ConfigureAwait(false);

            // Listeners whose predicates match the task are attached before the request leaves
            // this process.
            _listenerManager.AttachTaskToListeners(task);

            try
            {
                using var source = LinkToSystemShutdown(token);
                var actorRef = await GetScheduleActorRef(source.Token);

                // CloneTo converts the facade ScheduleTask into the wire message
                // TaskRequestMessage; the reply is converted back into TaskResult on the next
                // line.
                var response = await actorRef.Ask<TaskResponseMessage>(task.CloneTo<ScheduleTask, TaskRequestMessage>(), source.Token);
                var r = response.CloneTo<TaskResponseMessage, TaskResult>();
                // HasSubTasks is nullable and GetValueOrDefault treats null as false. Sub-results
                // are mapped only when the flag is true and the list is present; otherwise
                // SubTaskResults keeps whatever CloneTo produced.
                if (response.HasSubTasks.GetValueOrDefault() && response.SubTaskResponses != null)
                    r.SubTaskResults = response.SubTaskResponses.Select(response => response.CloneTo<TaskResponseMessage, TaskResult>()).ToArray();

                // Reached only after a reply has been mapped; the exception path does not run it.
                // Errors from the removal are swallowed inside ClearResources, so they cannot fail
                // a completed schedule.
                ClearResources(task.ID);

                return r;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [Proxy:Schedule] function failed");
                throw;
            }
        }

        /// <summary>
        /// Registration only stores the listener and its predicate in ListenerManager; it needs no
        /// running system and skips CheckAvailable.
        /// </summary>
        public void AddWorkerTaskListener(IWorkerTaskListener listener, Predicate<ScheduleTask> predicate)
        {
            _listenerManager.AddWorkerTaskListener(listener, predicate);
        }

        public void AddLocalTaskListener(ILocalTaskListener listener, Predicate<ScheduleTask> predicate)
        {
            _listenerManager.AddLocalTaskListener(listener, predicate);
        }

        public void AddConsumeResult(IConsumeResult consume, Predicate<ScheduleTask> predicate)
        {
            _listenerManager.AddConsumeResult(consume, predicate);
        }

        /// <summary>
        /// Asks the local proxy actor for the current remote schedule actor. A null reply or a
        /// Nobody reference throws ScheduleServiceNotFoundException carrying the configured server
        /// host and port.
        /// </summary>
        private async Task<IActorRef> GetScheduleActorRef(CancellationToken token)
        {
            var msg = await _scheduleProxyActor.Ask<GetScheduleAckMessage>(new GetScheduleMessage(), token);

            if (msg == null || msg.Schedule.IsNobody())
            {
                throw new ScheduleServiceNotFoundException(_config.Value.ServerHost, _config.Value.ServerPort);
            }

            return msg.Schedule;
        }

        /// <summary>
        /// Same lookup for the metrics actor, failing with MetricsServiceNotFoundException instead.
        /// </summary>
        private async Task<IActorRef> GetMetricsActorRef(CancellationToken token)
        {
            var msg = await _scheduleProxyActor.Ask<GetMetricsAckMessage>(new GetMetricsMessage(), token);

            if (msg == null || msg.Metrics.IsNobody())
            {
                throw new MetricsServiceNotFoundException(_config.Value.ServerHost, _config.Value.ServerPort);
            }

            return msg.Metrics;
        }

        private void RegisterSystemListener()
        {
            // The `_ => true` predicate matches every task, so the cleanup listener is attached to
            // all scheduled tasks.
            AddWorkerTaskListener(new CleanupListener(_listenerManager), _ => true);
        }

        private void CheckAvailable()
        {
            if (!_start)
            {
                throw new SystemUnavailableException("The current system is starting or restarting and cannot provide services");
            }
        }

        /// <summary>
        /// Builds the role list for a task type. A registry entry with IsLocal true gives
        /// ["schedule"]; IsLocal false with Identity "X" gives ["schedule", "X"]. A null type or a
        /// type with no registry entry keeps the empty array.
        /// </summary>
        private Task ClusterReady(TaskType taskType = null, CancellationToken token = default)
        {
            string[] roles = Array.Empty<string>();

            if (taskType != null)
            {
                // Matches on UniqueType and takes the first cache entry; later entries with the
                // same type are never used.
                var processorRegistry = TaskProcessorRegistryCache.Cache.FirstOrDefault(p => p.Type.UniqueType == taskType.UniqueType);
                if (processorRegistry != null)
                {
                    roles = processorRegistry.IsLocal
                        ? new[] { "schedule" }
                        : new[] { "schedule", processorRegistry.Identity };
                }
            }

            // Uses _cluster, which InitActorSystem sets before raising _start; callers run
            // CheckAvailable before reaching this line.
            return ClusterReadyTool.ClusterReady(_cluster, token, roles);
        }

        private static string CreateQueryID()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Wraps ContextManager.Remove in a catch-all, so a failed removal never reaches the
        /// caller.
        /// </summary>
        private static void ClearResources(TaskID taskId)
        {
            try
            {
                ContextManager.Remove(taskId);
            }
            catch
            {
                // ignore
            }
        }

        /// <summary>
        /// Returns the shared Facade.QuartzEvent.Instance rather than an object owned by this
        /// proxy.
        /// </summary>
        public IQuartzEvent QuartzEvent => Facade.QuartzEvent.Instance;

        /// <summary>
        /// The timed-job calls take no caller token: each ask is bound only to the current
        /// _shutdown token, so only system shutdown cancels it from this side.
        /// </summary>
        public async Task ScheduleOnceAsync(
            string quartzJobId,
            IDictionary<string, string> contextMap,
            JobMeta meta,
            DateTime date)
        {
            CheckAvailable();

            // No task type is given, so an empty role list is passed.
            await ClusterReady().ConfigureAwait(false);

            try
            {
                var actorRef = await GetScheduleActorRef(_shutdown.Token);
                var response = await actorRef.Ask<ScheduleOnceAckMessage>(new ScheduleOnceMessage
                {
                    QuartzJobId = quartzJobId,
                    ContextMap = contextMap,
                    Meta = meta,
                    Date = date,
                }, _shutdown.Token);

                // Runs inside the try, so a failed ack is logged below and reaches the caller as
                // QuartzSchedulerException.
                CheckResponseAndRethrow(response);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [Proxy:ScheduleOnceAsync] function failed");
                throw;
            }
        }

        public async Task ScheduleRecurringAsync(
            string quartzJobId,
            IDictionary<string, string> contextMap,
            JobMeta meta,
            IEnumerable<string> patterns,
            DateTime? startDate,
            DateTime? endDate,
            string timeZoneId)
        {
            CheckAvailable();

            await ClusterReady().ConfigureAwait(false);

            try
            {
                var actorRef = await GetScheduleActorRef(_shutdown.Token);
                // ToArray copies the patterns into a concrete array for the message; a null
                // patterns argument throws here and is logged like other failures.
                var response = await actorRef.Ask<ScheduleRecurringAckMessage>(new ScheduleRecurringMessage
                {
                    QuartzJobId = quartzJobId,
                    ContextMap = contextMap,
                    Meta = meta,
                    Patterns = patterns.ToArray(),
                    StartDate = startDate,
                    EndDate = endDate,
                    TimeZoneId = timeZoneId,
                }, _shutdown.Token);

                CheckResponseAndRethrow(response);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [Proxy:ScheduleRecurringAsync] function failed");
                throw;
            }
        }

        public async Task ImmediateRunAsync(
            IDictionary<string, string> contextMap,
            JobMeta meta)
        {
            CheckAvailable();

            await ClusterReady().ConfigureAwait(false);

            try
            {
                var actorRef = await GetScheduleActorRef(_shutdown.Token);
                var response = await actorRef.Ask<ImmediateRunAckMessage>(new ImmediateRunMessage
                {
                    ContextMap = contextMap,
                    Meta = meta,
                }, _shutdown.Token);

                CheckResponseAndRethrow(response);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [Proxy:ImmediateRunAsync] function failed");
                throw;
            }
        }

        public async Task<bool> RemoveJobAsync(string quartzJobId)
        {
            CheckAvailable();

            await ClusterReady().ConfigureAwait(false);

            try
            {
                var actorRef = await GetScheduleActorRef(_shutdown.Token);
                var response = await actorRef.Ask<RemoveJobAckMessage>(new RemoveJobMessage
                {
                    QuartzJobId = quartzJobId,
                }, _shutdown.Token);

                CheckResponseAndRethrow(response);

                // Read only after CheckResponseAndRethrow passes, so the flag comes from a
                // successful ack.
                return response.Remove;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [Proxy:RemoveJobAsync] function failed");
                throw;
            }
        }

        public async Task<bool> CheckExistsAsync(string quartzJobId)
        {
            CheckAvailable();

            await ClusterReady().ConfigureAwait(false);

            try
            {
                var actorRef = await GetScheduleActorRef(_shutdown.Token);
                var response = await actorRef.Ask<CheckExistsAckMessage>(new CheckExistsMessage
                {
                    QuartzJobId = quartzJobId,
                }, _shutdown.Token);

                CheckResponseAndRethrow(response);

                return response.Exist;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [Proxy:CheckExistsAsync] function failed");
                throw;
            }
        }

        public async Task<IEnumerable<QuartzTaskDTO>> GetQuartzTaskListAsync(string documentId = null)
        {
            CheckAvailable();

            await ClusterReady().ConfigureAwait(false);

            try
            {
                var actorRef = await GetScheduleActorRef(_shutdown.Token);
                var response = await actorRef.Ask<GetQuartzTaskListAckMessage>(new GetQuartzTaskListMessage
                {
                    DocumentId = documentId
                }, _shutdown.Token);

                CheckResponseAndRethrow(response);

                // Returned as the ack carries it; unlike the array metrics queries, no empty-array
                // fallback is applied.
                return response.QuartzTasks;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [Proxy:GetQuartzTaskListAsync] function failed");
                throw;
            }
        }

        public async Task PauseTaskAsync(string jobId, bool pause)
        {
            CheckAvailable();

            await ClusterReady().ConfigureAwait(false);

            try
            {
                var actorRef = await GetScheduleActorRef(_shutdown.Token);
                // One message serves both directions: the pause flag is sent as given, true to
                // pause and false to resume.
                var response = await actorRef.Ask<PauseTaskAckMessage>(new PauseTaskMessage
                {
                    JobId = jobId,
                    Pause = pause
                }, _shutdown.Token);

                CheckResponseAndRethrow(response);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [Proxy:PauseTaskAsync] function failed");
                throw;
            }
        }

        public async Task<DateTime?> GetNextRunDateAsync(string quartzTaskId, string patternString, DateTime? startDate,
            string timeZoneId)
        {
            CheckAvailable();

            await ClusterReady().ConfigureAwait(false);

            try
            {
                var actorRef = await GetScheduleActorRef(_shutdown.Token);
                var response = await actorRef.Ask<GetNextRunDateAckMessage>(new GetNextRunDateMessage
                {
                    QuartzTaskId = quartzTaskId,
                    PatternString = patternString,
                    StartDate = startDate,
                    TimeZoneId = timeZoneId,
                }, _shutdown.Token);

                CheckResponseAndRethrow(response);

                // The nullable date from the ack is returned unchanged.
                return response.NextRunDate;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [Proxy:GetNextRunDateAsync] function failed");
                throw;
            }
        }

        /// <summary>
        /// Turns a failed ack into an exception carrying FailCause; a successful ack passes without
        /// effect.
        /// </summary>
        private void CheckResponseAndRethrow(QuartzScheduleAckMessage response)
        {
            if (!response.Succeed)
                throw new QuartzSchedulerException(response.FailCause);
        }

        /// <summary>
        /// Returns null before the first Start, while _cluster has not yet been created.
        /// </summary>
        public Node GetSelf()
        {
            var self = _cluster?.SelfMember;

            if (self == null)
            {
                return null;
            }

            // Copies the address fields, UID and roles into a plain Node, with the roles copied
            // into an array.
            return new Node
            {
                Host = self.Address.Host,
                Port = self.Address.Port,
                Protocol = self.Address.Protocol,
                Uid = self.UniqueAddress.Uid,
                Roles = self.Roles.ToArray(),
            };
        }

        /// <summary>
        /// Returns an empty sequence before Start or after the cluster has terminated.
        /// </summary>
        public IEnumerable<Node> GetAllLivingNodes(Predicate<Node> predicate = null)
        {
            if (_cluster == null || _cluster.IsTerminated)
                return Enumerable.Empty<Node>();

            // Only Up and WeaklyUp members count as living, so joining, leaving, exiting, down and
            // removed members are left out. The member set is read now, but the filter and
            // projection run lazily, so each enumeration creates new Node objects.
            IEnumerable<Node> nodes = _cluster.State.Members
                .Where(p => p.Status == MemberStatus.Up || p.Status == MemberStatus.WeaklyUp)
                .Select(p => new Node
                {
                    Host = p.Address.Host,
                    Port = p.Address.Port,
                    Protocol = p.Address.Protocol,
                    Uid = p.UniqueAddress.Uid,
                    Roles = p.Roles.ToArray()
                });

            if (predicate != null)
            {
                // The caller's predicate runs lazily during enumeration, after the status filter.
                nodes = nodes.Where(n => predicate(n));
            }

            return nodes;
        }
    }
}
