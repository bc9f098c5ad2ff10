/*
 * Hosts the worker side of an Akka.NET cluster for the task runners in the registries. The
 * constructor validates the registries against the configured identities. Start builds the actor
 * system once, using HOCON assembled from WorkerConfig, and spawns the worker actor and several
 * monitor actors. Coordinated shutdown hooks first clear _start and then schedule a restart that
 * runs InitActorSystem again. The _start flag tells whether a system is currently up.
 */
using Akka.Actor;
using Akka.Actor.Setup;
using Akka.Configuration;
using Akka.DependencyInjection;
using Grapecity.Enterprise.Scheduler.Common.Actors;
using Grapecity.Enterprise.Scheduler.Common.Tools;
using Grapecity.Enterprise.Scheduler.Configuration;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Worker;
using Grapecity.Enterprise.Scheduler.Worker.Actors;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Grapecity.Enterprise.Scheduler.Worker;

internal class AkkaScheduleWorker : IScheduleWorker
{
    private ActorSystem _system;
    private IActorRef _workerActor;
    private IActorRef _streamMonitorActor;
    private IActorRef _deadLetterMonitoringActor;
    private CancellationToken _stopToken;
    private readonly IServiceProvider _serviceProvider;
    private readonly IOptions<WorkerConfig> _config;
    private readonly TaskRunnerRegistry[] _registries;
    private readonly ILogger _logger;
    /// <summary>
    /// Volatile because shutdown tasks on Akka threads write it while Start reads it.
    /// </summary>
    private volatile bool _start;

    public AkkaScheduleWorker(IServiceProvider serviceProvider, IOptions<WorkerConfig> config,
                              ILogger<AkkaScheduleWorker> logger, TaskRunnerRegistry[] registries)
    {
        this._serviceProvider = serviceProvider;
        this._config = config;
        this._registries = registries;
        this._logger = logger;

        // At least one identity is required; these identities also become the cluster roles in
        // LoadConfig.
        var localIdentities = config.Value.Identities;
        if (localIdentities == null || localIdentities.Length == 0)
        {
            throw new ArgumentException($"The value of Identities in the configuration's {nameof(WorkerConfig)} section does not exist.");
        }

        HashSet<string> identities = new();
        // TaskTypeEqualityComparer decides what counts as a duplicate task type.
        HashSet<TaskType> types = new(new TaskTypeEqualityComparer());
        foreach (var reg in registries)
        {
            // The checks run in this order: duplicate type, then duplicate identity, then an
            // identity missing from the config. For example, two registries that share identity
            // "a" make the second one throw on the identity check.
            if (!types.Add(reg.Type))
                throw new ArgumentException($"TaskType <{reg.Type.UniqueType}> duplicate registration");

            if (!identities.Add(reg.Identity))
                throw new ArgumentException($"Identity <{reg.Identity}> duplicate registration");

            if (!localIdentities.Contains(reg.Identity))
                throw new ArgumentException($"The registry Identity <{reg.Identity}> could not be found in the {nameof(WorkerConfig)} section of the configuration");
        }
        // The sets serve only this validation and are not kept.
        identities.Clear();
        types.Clear();
    }

    /// <summary>
    /// A lambda is passed so the tool always reads the current _system, which changes after a
    /// restart.
    /// </summary>
    public void RegisterStop(CancellationToken stopToken) => RestartSystemTool.RegisterStop(stopToken, () => _system);

    public void Start()
    {
        // Calling Start again while running does nothing; after a failed init _start stays false,
        // so Start retries.
        if (_start) return;
        InitActorSystem();
    }

    private void InitActorSystem()
    {
        try
        {
            // The system name must match the "ScheduleCluster" used in the seed-node address built
            // in LoadConfig.
            _system = ActorSystem.Create("ScheduleCluster", LoadConfig());
            _workerActor = _system.ActorOf(WorkerTaskActor.Props(_registries, _serviceProvider), "worker");
            _streamMonitorActor = _system.ActorOf(StreamMonitor.Props(), "StreamMonitor");
            _deadLetterMonitoringActor = _system.ActorOf(Props.Create<DeadletterMonitor>(), "DeadLetterMonitor");
            _ = _system.ActorOf(Props.Create<QuarantinedMonitor>(), "QuarantinedMonitor");

            // This hook is in the before-service-unbind phase, which runs before the
            // cluster-shutdown phase, so _start is cleared before the restart is scheduled.
            CoordinatedShutdown.Get(_system).AddTask("before-service-unbind", "stop-receive-task", () =>
            {
                _start = false;
                return Task.FromResult(Akka.Done.Instance);
            });

            CoordinatedShutdown.Get(_system).AddTask("cluster-shutdown", "cluster-shut-down", async () =>
            {
                // The restart is not awaited, so this phase finishes at once. It gets the old
                // _system, and InitActorSystem overwrites the actor fields when it runs again.
                _ = Task.Run(async () => await RestartSystemTool.RestartAsync(() => { }, InitActorSystem, _logger, _system).ConfigureAwait(false));

                return Akka.Done.Instance;
            });

            // Set only after every actor and hook is in place; any exception is only logged and
            // leaves _start false.
            _start = true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "worker service initialize failed");
        }
    }

    private ActorSystemSetup LoadConfig()
    {
        // Roles come from Identities, each quoted, so identities a and b give roles = ["a","b"].
        // The seed node is ServerHost:ServerPort, the heartbeat values are in seconds, and Trim
        // strips the surrounding whitespace.
        Config conf = ConfigurationFactory.ParseString(
$@"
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
							  ""Grapecity.Enterprise.Scheduler.Common.Streaming.Serialization.TaskRunnerRegistryConverter, Belrovan.Scheduler""]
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
		roles = [{string.Join(",", _config.Value.Identities.Select(p => $"\"{p}\""))}]
		role = {{
			schedule.min-nr-of-members = 1
		}}
	}}
}}
".Trim(new char[] { ' ', '\r', '\n', '\t' }));
        // The result replaces conf and is given LocalHost and the logger.
        conf = DockerBootstrap.BootstrapFromDocker(conf, _config.Value.LocalHost, _logger);

        // Lets actors resolve services from _serviceProvider through Akka.DependencyInjection.
        var diSetup = ServiceProviderSetup.Create(_serviceProvider);
        return ActorSystemSetup.Create(BootstrapSetup.Create().WithConfig(conf)).And(diSetup);
    }
}
