/*
 * Runs a scheduling node on an Akka cluster. Through it callers schedule, query and cancel tasks,
 * query workers, run Quartz job operations and look up cluster members. Start builds the actor
 * system. After that, each public operation checks the _start flag, waits for the cluster to be
 * ready and asks the "schedule" actor, then maps the reply back to facade models.
 * Coordinated-shutdown hooks clear _start, and on cluster shutdown a background restart calls
 * InitActorSystem again, which replaces _system, _scheduleActor, _cluster and _shutdown. In
 * out-process mode, local listeners are refused and Quartz executions raised by the shared event
 * are relayed to a proxy node.
 */
using Akka.Actor;
using Akka.Actor.Setup;
using Akka.Configuration;
using Akka.DependencyInjection;
using Grapecity.Enterprise.Scheduler.Common.Actors;
using Grapecity.Enterprise.Scheduler.Common.Exceptions;
using Grapecity.Enterprise.Scheduler.Common.Messages.Internals;
using Grapecity.Enterprise.Scheduler.Schedule.Actors;
using Grapecity.Enterprise.Scheduler.Schedule.Messages.Internals;
using Grapecity.Enterprise.Scheduler.Common.Streaming.Serialization;
using Grapecity.Enterprise.Scheduler.Common.Tools;
using Grapecity.Enterprise.Scheduler.Configuration;
using Grapecity.Enterprise.Scheduler.Facade.Context;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.Models.Quartz;
using Grapecity.Enterprise.Scheduler.Facade.Models.Schedule;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Grapecity.Enterprise.Scheduler.Facade.TaskListener;
using Grapecity.Enterprise.Scheduler.Quartz;
using Grapecity.Enterprise.Scheduler.Quartz.QuartzActor;
using Grapecity.Enterprise.Scheduler.Quartz.RPC;
using Grapecity.Enterprise.Scheduler.SystemListener;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Akka.Cluster;
using TaskResult = Grapecity.Enterprise.Scheduler.Facade.Models.Schedule.TaskResult;
using Grapecity.Enterprise.Scheduler.Facade;
namespace Grapecity.Enterprise.Scheduler.Schedule
{
    #region AkkaScheduleService
    
    internal class AkkaScheduleService : IScheduleService, IQuartzScheduler, IClusterNodeManager
    {
        /// <summary>
        /// Null until Start succeeds, and still null in Proxy mode; each restart replaces it with a
        /// new system.
        /// </summary>
        private ActorSystem _system;
        private IActorRef _scheduleActor;
        private IActorRef _deadLetterMonitoringActor;
        /// <summary>
        /// Its token is linked into every per-call token, so cancelling it during restart ends
        /// pending Asks; the restart callback cancels and disposes it, and InitActorSystem creates
        /// a new one.
        /// </summary>
        private CancellationTokenSource _shutdown;
        private Akka.Cluster.Cluster _cluster;
        private readonly IConfiguration _configuration;
        private readonly ILogger _logger;
        private readonly IOptions<ScheduleConfig> _config;
        private readonly IServiceProvider _serviceProvider;
        private readonly TaskProcessorRegistry[] _registries;
        private readonly ListenerManager _listenerManager;
        /// <summary>
        /// Written by coordinated-shutdown tasks on actor-system threads and by InitActorSystem,
        /// and read by callers on other threads through CheckAvailable and Start.
        /// </summary>
        private volatile bool _start = false;
        
        public AkkaScheduleService(IConfiguration configuration, 
            IServiceProvider serviceProvider, ILogger<AkkaScheduleService> logger,
            IOptions<ScheduleConfig> config,TaskProcessorRegistry[] registries,
            ListenerManager listenerManager)
        {
            _configuration = configuration;
            _serviceProvider = serviceProvider;
            _logger = logger;
            _config = config;
            _registries = registries;
            _listenerManager = listenerManager;
            // Each registry must have a unique TaskType (compared with TaskTypeEqualityComparer)
            // and a unique Identity; for example, two registries both using Identity "a" make the
            // constructor throw ArgumentException on the second.
            var duplicateIdentities = new HashSet<string>();
            var duplicateTypes = new HashSet<TaskType>(new TaskTypeEqualityComparer());
            foreach (var registry in registries)
            {
                if (!duplicateTypes.Add(registry.Type))
                    throw new ArgumentException("TaskType: " + registry.Type.UniqueType + " duplicate registration");
                if (!duplicateIdentities.Add(registry.Identity))
                    throw new ArgumentException("Identity: " + registry.Identity + " duplicate registration");
            }
            
            duplicateIdentities.Clear();
            duplicateTypes.Clear();
            // Any mode other than OutProcess gets the internal cleanup listener; OutProcess
            // instead subscribes QuartzJobExecute to the process-wide QuartzEvent, so Quartz jobs
            // fired in this process are forwarded to a proxy node.
            if (!IsOutProcess)
                RegisterSystemListener();
            else
                Facade.QuartzEvent.Instance.Execute += QuartzJobExecute;
        }

        /// <summary>
        /// Builds the actor system, its actors and the shutdown hooks, and is also the rebuild
        /// callback used on restart. _start is set only at the end, so calls made while it runs are
        /// rejected by CheckAvailable.
        /// </summary>
        private void InitActorSystem()
        {
            // Nothing is created in Proxy mode and _start stays false, so every operation that
            // calls CheckAvailable throws SystemUnavailableException.
            if (_config.Value.Mode == ServiceMode.Proxy)
            {
                _logger.LogError("The service cannot be run in {mode} mode", _config.Value.Mode);
                return; //ignore in proxy mode
            }

            // InProcess mode takes its context storage from DI; the restart callback clears it
            // again before rebuilding.
            if (_config.Value.Mode == ServiceMode.InProcess)
                ContextManager.SetStorage( _serviceProvider.GetRequiredService<IContextStorage>());

            _logger.LogInformation("will work on {mode} mode", _config.Value.Mode);
            
            // The system name must match the name in the seed-node address built by LoadConfig, or
            // the node cannot join itself.
            _system = ActorSystem.Create("ScheduleCluster", LoadConfig());
            _deadLetterMonitoringActor = _system.ActorOf(Props.Create(() => new DeadletterMonitor()),
                "DeadLetterMonitor");
            _system.ActorOf(Props.Create(() => new QuarantinedMonitor()),
                "QuarantinedMonitor");
            // Every request message sent by this class goes to this actor, which is given the
            // processor registries and the configuration.
            _scheduleActor = _system.ActorOf(ScheduleActor.Props(_registries, _configuration), "schedule");
            _cluster = Akka.Cluster.Cluster.Get(_system);
            // Runs early in coordinated shutdown so that new calls are rejected while the system
            // is still draining.
            CoordinatedShutdown.Get(_system).AddTask("before-service-unbind", "stop-receive-task", () =>
            {
                _start = false;
                return Task.FromResult(Akka.Done.Instance);
            });
            // On cluster shutdown the restart runs on a thread-pool task that is not awaited, so
            // this hook returns Done at once. The restart gets a cleanup callback (cancel and
            // dispose _shutdown, and clear the context in InProcess mode), InitActorSystem as the
            // rebuild step, the logger and the old system.
            CoordinatedShutdown.Get(_system).AddTask("cluster-shutdown", "cluster-shut-down", () =>
                {
                    _start = false;
                    Task.Run(async () => {
                        await RestartSystemTool.RestartAsync(() => {
                                _shutdown?.Cancel();
                                _shutdown?.Dispose();
                                if (_config.Value.Mode == ServiceMode.InProcess)
                                    ContextManager.Clear();
                            },
                            InitActorSystem,
                            _logger,
                            _system).ConfigureAwait(false);
                        return;
                    });
                    return Task.FromResult(Akka.Done.Instance);
                }
            );

            // Created before _start becomes true, so any call that passes CheckAvailable finds a
            // live token source to link to.
            _shutdown = new CancellationTokenSource();
            _start = true;
        }

        /// <summary>
        /// Cancelling either the caller's token or the system-wide shutdown token cancels the
        /// combined token. Callers own the returned source and dispose it with using.
        /// </summary>
        private CancellationTokenSource LinkToSystemShutdown(CancellationToken token)
        {
            return CancellationTokenSource.CreateLinkedTokenSource(_shutdown.Token,token);
        }

        /// <summary>
        /// Turns ScheduleConfig values into HOCON, adjusts it through BootstrapFromDocker, and adds
        /// the DI container so actors can resolve services.
        /// </summary>
        private ActorSystemSetup LoadConfig()
        {
            // All CLR objects are serialized with Hyperion except types implementing
            // IJsonSerializer, which use JSON with the three converters listed. The node lists
            // itself as the only seed, so a single node forms a cluster on its own, with role
            // "schedule". Remote frames are capped at 1 MB, and heartbeat interval and pause are
            // read as seconds.
            var commonConfigString = $@"
akka {{
	loglevel ={_config.Value.LogLevel}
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
				port = {_config.Value.Port}
				hostname = {_config.Value.HostName}
				maximum-frame-size = 1048576b # 1MB
			}}
		}}
	}}
	cluster {{
		seed-nodes = [""akka.tcp://ScheduleCluster@{_config.Value.HostName}:{_config.Value.Port}""]
		roles = [""schedule""]
		failure-detector {{
			heartbeat-interval = {_config.Value.HeartbeatInterval} s
			acceptable-heartbeat-pause = {_config.Value.AcceptableHeartbeatPause} s
			threshold = {_config.Value.threshold}
		}}
		auto-down-unreachable-after = {_config.Value.AutoDownUnreachable}
 	}}
}}
".Trim(' ', '\r', '\n', '\t');
            // The parsed config is passed to BootstrapFromDocker together with the host name, and
            // its return value replaces the config used by the system.
            var config = ConfigurationFactory.ParseString(commonConfigString);
            config = DockerBootstrap.BootstrapFromDocker(config, _config.Value.HostName, _logger);
            // ServiceProviderSetup attaches the application's service provider to the actor system
            // for Akka.DependencyInjection.
            var sp = ServiceProviderSetup.Create(_serviceProvider);
            var setup = ActorSystemSetup.Create(BootstrapSetup.Create().WithConfig(config)).And(sp);
            return setup;
        }

        public void RegisterStop(CancellationToken stopToken)
        {
            // Passing a lambda instead of the field means the system current at stop time is used,
            // even when restarts have replaced _system since registration.
            RestartSystemTool.RegisterStop(stopToken, () => _system);
        }

        public void Start()
        {
            // Does nothing while the system is running; after a shutdown has cleared _start, a new
            // call rebuilds the system.
            if (_start) return;
            InitActorSystem();
        }

        #region IScheduleService

        public async Task<TaskResult> Schedule(ScheduleTask task, CancellationToken token = default(CancellationToken))
        {
            // Order matters: fail fast when unavailable, wait for the cluster (and for the role
            // hosting the task's processor when it is remote), attach listeners outside
            // OutProcess, then send the request.
            CheckAvailable();
            await ClusterReady(task.Type, token).ConfigureAwait(false);
            if(IsOutProcess == false)
                _listenerManager.AttachTaskToListeners(task);
            try
            {
                using var tokenSource = LinkToSystemShutdown(token);
                // The facade ScheduleTask is copied into the internal request message; the reply
                // is copied back into a TaskResult.
                var result = await _scheduleActor.Ask<TaskResponseMessage>(task.CloneTo<ScheduleTask, TaskRequestMessage>(),
                    tokenSource.Token);
                var t = result.CloneTo<TaskResponseMessage, TaskResult>();
                // Sub-task results are mapped only when the reply has HasSubTasks set to true and
                // a non-null SubTaskResponses; otherwise SubTaskResults keeps whatever CloneTo
                // produced.
                if (result.HasSubTasks == true && result.SubTaskResponses != null)
                {
                    t.SubTaskResults = result.SubTaskResponses.Select(response => response.CloneTo<TaskResponseMessage, TaskResult>()).ToArray();
                }

                return t;
            }
            catch (Exception e)
            {
                // Every failure is logged and rethrown, including cancellation from the caller's
                // token or from a system restart.
                _logger.LogError(e, "Call [{func}] function failed", nameof(Schedule));
                throw;
            }
        }

        /// <summary>
        /// Returns null when the metrics reply is anything other than a QueryTaskResponseMessage.
        /// </summary>
        public async Task<TaskInfo> QueryTask(string id, CancellationToken token = default(CancellationToken))
        {
            CheckAvailable();
            await ClusterReady(token: token).ConfigureAwait(false);
            try
            {
                using var tokenSource = LinkToSystemShutdown(token);
                // Each query gets a new GUID id in "D" format.
                var queryId = CreateQueryID();
                if (await _scheduleActor.Ask<MetricsActor.IQueryMetricsResponseMessage>(
                    new MetricsActor.QueryTaskMessage()
                    {
                        QueryID = queryId,
                        TaskID = (TaskID)id
                    }, tokenSource.Token) is MetricsActor.QueryTaskResponseMessage
                    result)
                {
                    return result.TaskInfo;
                }

                return null;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [{func}] function failed", nameof(QueryTask));
                throw;
            }
        }

        /// <summary>
        /// Returns an empty array rather than null when the reply is of another type.
        /// </summary>
        public async Task<TaskInfo[]> QueryAllTasks(CancellationToken token = default(CancellationToken))
        {
            CheckAvailable();
            await ClusterReady(token: token).ConfigureAwait(false);
            try
            {
                using var tokenSource = LinkToSystemShutdown(token);
                var queryId = CreateQueryID();
                if (await _scheduleActor.Ask<MetricsActor.IQueryMetricsResponseMessage>(
                        new MetricsActor.QueryAllTasksMessage()
                        {
                            QueryID = queryId,
                        }, tokenSource.Token) is MetricsActor.QueryAllTasksResponseMessage
                    result)
                {
                    return result.TaskInfos;
                }

                return new TaskInfo[] { };
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [{func}] function failed", nameof(QueryAllTasks));
                throw;
            }
        }

        /// <summary>
        /// Returns the single worker's info, or null when the reply is not a
        /// QueryWorkerResponseMessage.
        /// </summary>
        public async Task<WorkerInfo> QueryWoker(string id, CancellationToken token = default(CancellationToken))
        {
            CheckAvailable();
            await ClusterReady(token: token).ConfigureAwait(false);
            try
            {
                using var tokenSource = LinkToSystemShutdown(token);
                var queryId = CreateQueryID();
                if (await _scheduleActor.Ask<MetricsActor.IQueryMetricsResponseMessage>(
                    new MetricsActor.QueryWorkerMessage()
                    {
                        QueryID = queryId,
                        WorkerID = id
                    }, tokenSource.Token) is MetricsActor.QueryWorkerResponseMessage
                    result)
                {
                    return result.WorkerInfo;
                }

                return null;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [{func}] function failed", nameof(QueryWoker));
                throw;
            }
        }
        /// <summary>
        /// The requirement string is passed to the actor unchanged; a reply of another type yields
        /// an empty array.
        /// </summary>
        public async Task<WorkerInfo[]> QueryOneTypeWorker(string requirement, CancellationToken token = default(CancellationToken))
        {
            CheckAvailable();
            await ClusterReady(token: token).ConfigureAwait(false);
            try
            {
                using var tokenSource = LinkToSystemShutdown(token);
                var queryId = CreateQueryID();
                if (await _scheduleActor.Ask<MetricsActor.IQueryMetricsResponseMessage>(
                        new MetricsActor.QueryOneTypeWorkerMessage()
                        {
                            QueryID = queryId,
                            Requirement = requirement
                        }, tokenSource.Token) is MetricsActor.QueryOneTypeWorkerResponseMessage
                    result)
                {
                    return result.WorkerInfos;
                }

                return new WorkerInfo[] { };
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [{func}] function failed", nameof(QueryOneTypeWorker));
                throw;
            }
        }
        /// <summary>
        /// Same pattern as QueryAllTasks, but with worker messages; a reply of another type yields
        /// an empty array.
        /// </summary>
        public async Task<WorkerInfo[]> QueryAllWorkers(CancellationToken token = default(CancellationToken))
        {
            CheckAvailable();
            await ClusterReady(token: token).ConfigureAwait(false);
            try
            {
                using var tokenSource = LinkToSystemShutdown(token);
                var queryId = CreateQueryID();
                if (await _scheduleActor.Ask<MetricsActor.IQueryMetricsResponseMessage>(
                        new MetricsActor.QueryAllWorkersMessage()
                        {
                            QueryID = queryId,
                        }, tokenSource.Token) is MetricsActor.QueryAllWorkerResponseMessage
                    result)
                {
                    return result.WorkerInfos;
                }

                return new WorkerInfo[] { };
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [{func}] function failed", nameof(QueryAllWorkers));
                throw;
            }
        }

        /// <summary>
        /// Returns the Confirmed flag from the actor's reply, so false means the actor did not
        /// confirm the cancellation.
        /// </summary>
        public async Task<bool> CancelTask(string id, CancellationToken token = default(CancellationToken))
        {
            CheckAvailable();
            await ClusterReady(token: token).ConfigureAwait(false);
            try
            {
                using var tokenSource = LinkToSystemShutdown(token);
                var result = await _scheduleActor.Ask<ConfirmCancelTaskMessage>(new CancelTaskMessage()
                    {TaskID = (TaskID)id},
                    tokenSource.Token);
                return result.Confirmed;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [{func}] function failed", nameof(CancelTask));
                throw;
            }
        }

        public void AddWorkerTaskListener(IWorkerTaskListener listener, Predicate<ScheduleTask> predicate)
        {
            // Listeners live in this process's ListenerManager, so registration is refused in
            // OutProcess mode.
            if (IsOutProcess)
                throw new PlatformNotSupportedException("Cannot register listener in out process mode");
            _listenerManager.AddWorkerTaskListener(listener, predicate);
        }

        public void AddLocalTaskListener(ILocalTaskListener listener, Predicate<ScheduleTask> predicate)
        {
            if (IsOutProcess)
                throw new PlatformNotSupportedException("Cannot register listener in out process mode");
            _listenerManager.AddLocalTaskListener(listener, predicate);
        }

        public void AddConsumeResult(IConsumeResult consume, Predicate<ScheduleTask> predicate)
        {
            if (IsOutProcess)
                throw new PlatformNotSupportedException("Cannot register listener in out process mode");
            _listenerManager.AddConsumeResult(consume, predicate);
        }

        #endregion
        
        /// <summary>
        /// Reads the options every time it is used, instead of caching the mode.
        /// </summary>
        private bool IsOutProcess => _config.Value.Mode == ServiceMode.OutProcess;
        
        /// <summary>
        /// 添加对内部作用的监听器
        /// </summary>
        private void RegisterSystemListener()
        {
            // The predicate accepts every task, so the cleanup listener sees all of them.
            AddWorkerTaskListener(new CleanupListener(_listenerManager), _ => true);
        }
        
        private  void CheckAvailable()
        {
            // _start is false before Start, in Proxy mode, and from the start of shutdown until
            // the restart finishes.
            if(_start == false)
                throw new SystemUnavailableException("The current system is starting or restarting and cannot provide services");
        }
        
        #region helpers
        
        /// <summary>
        /// Picks which cluster roles to wait for. For example, a task whose UniqueType matches a
        /// registry with IsLocal false and Identity "render" waits for role "render". A null task
        /// type, an unknown type or a local registry passes an empty role list.
        /// </summary>
        private Task ClusterReady(TaskType taskType = default,CancellationToken token = default(CancellationToken))
        {
            var roleNames = new string[] { };
            if (taskType != null)
            {
                var registry = _registries.FirstOrDefault(p => p.Type.UniqueType == taskType.UniqueType);
                if (registry != null && !registry.IsLocal) //仅当任务非本地执行时验证集群
                    roleNames = new string[] {registry.Identity};
            }

            return ClusterReady(roleNames, token);
        }

        private  Task ClusterReady(string[] specifiedRoles, CancellationToken token = default(CancellationToken))
        {
            // Delegates to the ClusterReady extension on the current cluster, passing the caller's
            // token and the roles.
            return _cluster.ClusterReady(token, specifiedRoles);
        }

        private static string CreateQueryID()
        {
            // "D" format gives 32 hex digits split by hyphens, such as 8-4-4-4-12.
            return Guid.NewGuid().ToString("D");
        }

        #endregion

        #region IQuartzScheduler
        /// <inheritdoc/>  
        public IQuartzEvent QuartzEvent
        {
            get
            {
                // In OutProcess mode this class subscribes to the shared event itself, so the
                // event is not handed out to callers.
                if(IsOutProcess)
                    throw new PlatformNotSupportedException("Cannot register quartz event in out process mode");
                return Facade.QuartzEvent.Instance;
            }
            
        }
   
        /// <summary>
        /// The Quartz operations wait for the cluster with no role filter and use only the shutdown
        /// token, so they end only on success, failure or system restart.
        /// </summary>
        public async Task ScheduleOnceAsync(string quartzJobId, IDictionary<string, string> contextMap, JobMeta meta,
            DateTime date)
        {
            CheckAvailable();
            await ClusterReady().ConfigureAwait(false);
            try
            {
                var result = await _scheduleActor.Ask<ScheduleOnceAckMessage>(new ScheduleOnceMessage
                {
                    QuartzJobId = quartzJobId,
                    ContextMap = contextMap,
                    Meta = meta,
                    Date = date
                }, _shutdown.Token);
                // A reply whose Succeed is false becomes a QuartzSchedulerException carrying
                // FailCause, which the catch below logs and rethrows.
                CheckResponseAndRethrow(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [{func}] function failed", nameof(ScheduleOnceAsync));
                throw;
            }
        }

      
        public async Task ScheduleRecurringAsync(string quartzJobId, IDictionary<string, string> contextMap, JobMeta meta,
            IEnumerable<string> patterns,
            DateTime? startDate, DateTime? endDate, string timeZoneId)
        {
            CheckAvailable();
            await ClusterReady().ConfigureAwait(false);
            try
            {
                var result = await _scheduleActor.Ask<ScheduleRecurringAckMessage>(new ScheduleRecurringMessage
                {
                    QuartzJobId = quartzJobId,
                    ContextMap = contextMap,
                    Meta = meta,
                    Patterns = patterns,
                    EndDate = endDate,
                    StartDate = startDate,
                    TimeZoneId = timeZoneId
                }, _shutdown.Token);
                CheckResponseAndRethrow(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [{func}] function failed", nameof(ScheduleRecurringAsync));
                throw;
            }
        }

       
        /// <summary>
        /// Requests an immediate run of the job described by meta and contextMap; no Quartz job id
        /// is involved.
        /// </summary>
        public async Task ImmediateRunAsync(IDictionary<string, string> contextMap,JobMeta meta)
        {
            CheckAvailable();
            await ClusterReady().ConfigureAwait(false);
            try
            {
                var result = await _scheduleActor.Ask<ImmediateRunAckMessage>(new ImmediateRunMessage
                {
                  ContextMap = contextMap,
                  Meta = meta
                }, _shutdown.Token);
                CheckResponseAndRethrow(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [{func}] function failed", nameof(ImmediateRunAsync));
                throw;
            }
        }
        /// <inheritdoc/>
        public async Task<bool> RemoveJobAsync(string quartzJobId)
        {
            CheckAvailable();
            await ClusterReady().ConfigureAwait(false);
            try
            {
                var result = await _scheduleActor.Ask<RemoveJobAckMessage>(new RemoveJobMessage
                {
                    QuartzJobId = quartzJobId,
                }, _shutdown.Token);
                CheckResponseAndRethrow(result);
                // Reached only after a successful reply; Remove reports whether the job was
                // removed.
                return result.Remove;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [{func}] function failed", nameof(RemoveJobAsync));
                throw;
            }
        }

        /// <inheritdoc/>
        public async Task<bool> CheckExistsAsync(string quartzJobId)
        {
            CheckAvailable();
            await ClusterReady().ConfigureAwait(false);
            try
            {
                var result = await _scheduleActor.Ask<CheckExistsAckMessage>(new CheckExistsMessage()
                {
                    QuartzJobId = quartzJobId
                }, _shutdown.Token);
                CheckResponseAndRethrow(result);
                // Reached only after a successful reply; Exist reports whether the job is present.
                return result.Exist;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [{func}] function failed", nameof(CheckExistsAsync));
                throw;
            }
        }
        /// <inheritdoc/>
        public async Task<IEnumerable<QuartzTaskDTO>> GetQuartzTaskListAsync(string documentId = null)
        {
            CheckAvailable();
            await ClusterReady().ConfigureAwait(false);
            try
            {
                var result = await _scheduleActor.Ask<GetQuartzTaskListAckMessage>(new GetQuartzTaskListMessage
                {
                    DocumentId = documentId
                }, _shutdown.Token);
                CheckResponseAndRethrow(result);
                // A null documentId is sent as is in the request message.
                return result.QuartzTasks;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [{func}] function failed", nameof(GetQuartzTaskListAsync));
                throw;
            }
        }

        /// <inheritdoc/>
        public async Task PauseTaskAsync(string jobId, bool pause)
        {
            CheckAvailable();
            await ClusterReady().ConfigureAwait(false);
            try
            {
                // The same message both pauses and resumes; the Pause flag selects which one.
                var result = await _scheduleActor.Ask<PauseTaskAckMessage>(new PauseTaskMessage()
                {
                    JobId = jobId,
                    Pause = pause
                }, _shutdown.Token);
                CheckResponseAndRethrow(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [{func}] function failed", nameof(PauseTaskAsync));
                throw;
            }
        }
        /// <inheritdoc/>
        public async Task<DateTime?> GetNextRunDateAsync(string quartzTaskId, string patternString, DateTime? startDate,
            string timeZoneId)
        {
            CheckAvailable();
            await ClusterReady().ConfigureAwait(false);
            try
            {
                var result = await _scheduleActor.Ask<GetNextRunDateAckMessage>(new GetNextRunDateMessage()
                {
                    QuartzTaskId = quartzTaskId,
                    PatternString = patternString,
                    StartDate = startDate,
                    TimeZoneId = timeZoneId
                }, _shutdown.Token);
                CheckResponseAndRethrow(result);
                // May be null when the actor reports no next run date.
                return result.NextRunDate;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Call [{func}] function failed", nameof(GetNextRunDateAsync));
                throw;
            }
        }

        private void CheckResponseAndRethrow(QuartzScheduleAckMessage response)
        {
            if (!response.Succeed)
            {
                throw new QuartzSchedulerException(response.FailCause);
            }
        }

        /// <summary>
        /// 执行保存在quartz数据库上的任务
        /// </summary>
        /// <param name="taskId">quartz任务ID</param>
        /// <param name="taskInfo">quartz任务信息</param>
        /// <param name="jobId">quartz jobid</param>
        /// <exception cref="InvalidOperationException"></exception>
        private async Task QuartzJobExecute(string taskId, string taskInfo, string jobId)
        {
            // Waits specifically for nodes with the "proxy" role, because the job runs on one of
            // them.
            CheckAvailable();
            await ClusterReady(new[] { "proxy" }).ConfigureAwait(false);
            // A new TaskID identifies this proxy request.
            var callId = TaskID.CreateNew();
          
            var ack = await _scheduleActor.Ask<GetAvailableProxyAckMessage>(new GetAvailableProxyMessage
            {
                TaskID = callId,
                Type = Quartz.QuartzJobExecute.Instance
            }).ConfigureAwait(false);
            
            // When no proxy is available, nothing was taken from the pool, so the method throws
            // without sending a return message.
            if (ack.Proxy.IsNobody())
                throw new InvalidOperationException("Could not find any proxy server for executing quartz job");
            
            // A failed remote execution is logged and not rethrown; the finally block always hands
            // the proxy back to the pool so later jobs can use it.
            try
            {
                await _system.CallRemoteQuartzJobExecute(ack.Proxy, new RemoteQuartzJobExecuteArguments
                {
                    TaskId = taskId,
                    TaskInfo = taskInfo,
                    JobId = jobId,
                }, _shutdown.Token);
            }
            catch (Exception e)
            {
                _logger.LogError(e,"call remote quartz job execute on {proxy} failed", ack.Proxy.Path);
            }
            finally
            {
                _scheduleActor.Tell(new ProxyDispatchActor.ReturnProxyMessage
                {
                    Proxy = ack.Proxy
                });
            }
        }

        
        #endregion
        
        #region CluserNodeManager
        
        /// <summary>
        /// Returns null before the cluster exists, for example before Start or in Proxy mode.
        /// </summary>
        public Node GetSelf()
        {
            var member = _cluster?.SelfMember;
            if (member == null) return null;
            return new Node()
            {
                Host = member.Address.Host, Port = member.Address.Port, Protocol = member.Address.Protocol,
                Uid = member.UniqueAddress.Uid, Roles = member.Roles.ToArray(),
            };
        }

        /// <summary>
        /// Returns nothing when the cluster is missing or terminated. Only Up and WeaklyUp members
        /// count as living.
        /// </summary>
        public IEnumerable<Node> GetAllLivingNodes(Predicate<Node> predicate = null)
        {
            if (_cluster == null || _cluster.IsTerminated)
                return Enumerable.Empty<Node>();
            
            // Cluster state is read once here, but the filtering and mapping are lazy, so they run
            // when the caller enumerates the result.
            var nodes = _cluster.State
                .Members.Where(p => p.Status == MemberStatus.Up || p.Status == MemberStatus.WeaklyUp)
                .Select(p => new Node()
                {
                    Host = p.Address.Host, Port = p.Address.Port, Protocol = p.Address.Protocol,
                    Uid = p.UniqueAddress.Uid,
                    Roles = p.Roles.ToArray()
                });
            // The caller's predicate is applied to the mapped Node values, one enumeration at a
            // time.
            if (predicate != null)
                nodes = nodes.Where(n => predicate(n));
            return nodes;
        }

        #endregion
    }

    #endregion
}
