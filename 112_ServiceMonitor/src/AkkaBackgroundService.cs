/*
 * Runs the node's actor-cluster runtime as a hosted service and drives the monitored services
 * around it. Startup waits for the database when needed, then builds an actor system whose
 * configuration and cluster join target come from the node's role. It then creates the
 * role-specific actors and starts all services. Restart and stop tear the current system down
 * through the shared `_actorSys` field. Custom actions from configuration run through an optional
 * state machine at each start and stop stage.
 */
using Akka.Actor;
using Akka.Cluster;
using Akka.Cluster.Tools.Client;
using Microsoft.Extensions.Hosting;
using ServiceMonitor.CustomActions;
using ServiceMonitor.Utils;
using System.Collections.Generic;
using Akka.Configuration.Hocon;
using Microsoft.Extensions.DependencyInjection;
using ServiceMonitor.Actors.Remote;
using ServiceMonitor.Actors.Local;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Diagnostics;
using ServiceMonitor.Services;
using Akka.Streams.Implementation;
using ConfigMigration.Configuration.V60;
using System.Collections.Concurrent;
using Akka.Streams;
using System.Configuration;
using Serilog;
using ConfigMigration;
using System.Linq;
using ServiceMonitor.Events;
using App.Metrics.Reporting;
using SharedMessages;
using Akka.Streams.Dsl;
using GrapeCity.Enterprise.Monitor.Common.Utils;
using Npgsql;
using ServiceMonitor.Utils.Metrics;
using System.Net.Http;
using System.IO;
using ServiceMonitor.Actors;

using ConfigManager = ServiceMonitor.Utils.ConfigManager;

namespace ServiceMonitor
{
    public class AkkaBackgroundService : IHostedService, IAKKAService
    {
        /// <summary>
        /// Handed to the actors that need services and used to resolve the cleaner, the node DAO
        /// and the database initializer on demand.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Null when no custom actions are configured, so every state change is guarded with the
        /// null-conditional operator.
        /// </summary>
        private readonly IFSM _stateMachine;
        /// <summary>
        /// Makes `OnStop` run once per start. `StartAkka` clears it, so a stop after a restart
        /// tears down again.
        /// </summary>
        private bool _stopped = false;
        /// <summary>
        /// The running actor system. `StartAkka` assigns it only after every actor is created, and
        /// restart, stop and the metrics handler all read it.
        /// </summary>
        private ActorSystem _actorSys;

        public AkkaBackgroundService(IServiceProvider serviceProvider, IHostApplicationLifetime applicationLifetime)
        {
            _serviceProvider = serviceProvider;
            // Built at construction time, so custom actions are read once from the configuration
            // loaded at that moment.
            _stateMachine = InitStateMachine(ConfigManager.ServicesConfig.CustomActions);
        }

        /// <summary>
        /// Checks are made in order and only the first failure is reported in `err`. A working
        /// directory is optional, but if one is given it must exist when the check runs.
        /// </summary>
        bool IsValidCustomAction(CustomAction action, out string err)
        {
            err = string.Empty;
            if (action == null) { err = @"the given custom action is null."; return false; }
            if (string.IsNullOrWhiteSpace(action.Name)) { err = @"the name of the custom action cannot be empty."; return false; }
            if (string.IsNullOrWhiteSpace(action.Process)) { err = @"no process specified for the custom action."; return false; }
            if (!string.IsNullOrWhiteSpace(action.WorkingDirectory) && !Directory.Exists(action.WorkingDirectory))
            {
                err = $"the working directory '{action.WorkingDirectory}' does not exist."; return false;
            }
            return true;
        }

        /// <summary>
        /// The state machine starts in `SystemInitializing`. Each action is attached to the stage
        /// named by its `ExecutionStage` string. Actions with an unparseable stage or invalid
        /// fields are logged and skipped rather than failing startup.
        /// </summary>
        IFSM InitStateMachine(IEnumerable<CustomAction> actions)
        {
            if (actions != null && actions.Any())
            {
                var machine = new DefaultStateMachine(SystemStates.SystemInitializing);
                Log.Information("Registering custom actions...");
                foreach (var action in actions)
                {
                    // Plain `Enum.TryParse` matches member names case-sensitively and also accepts
                    // numeric strings.
                    if (Enum.TryParse<SystemStates>(action.ExecutionStage, out var stage))
                    {
                        if (IsValidCustomAction(action, out var err)) machine.Register(stage, new ExecutableAction(action));
                        else Log.Warning($"Invalid custom action '{action?.Name ?? string.Empty}' detected, {err}");
                    }
                    else Log.Warning($"Unknown execution stage '{action.ExecutionStage}' detected in action '{action?.Name ?? string.Empty}'.");
                }
                return machine;
            }
            // With no actions the machine is null, and the lifecycle methods then skip every state
            // change.
            return null;
        }

        /// <summary>
        /// Waits five seconds before restarting. The wait can be cancelled, and cancelling abandons
        /// the restart. When `restartAllServices` is false, only the actor system is replaced and
        /// the monitored services keep running.
        /// </summary>
        public async Task RestartAkka(bool restartAllServices, CancellationToken cancellationToken)
        {
            string warning = "The node will auto restart after 5 seconds.";
            if (!restartAllServices) warning += " Only ActorSystem is restarting.";
            Log.Warning(warning);

            try
            {
                await Task.Delay(TimeSpan.FromSeconds(5), cancellationToken);
            }
            catch (Exception)
            {
                // Any exception from the delay, including cancellation, ends the restart here
                // before anything has been torn down.
                Log.Information("System restart is canceled.");
                return;
            }

            // The old system is terminated before a new one is created, because both would claim
            // the same configured host and port.
            if (_actorSys != null) await _actorSys.Terminate();
            if (restartAllServices)
            {
                Monitor.StopAllServices();
            }
            // The same flag decides whether the new start also launches every service.
            await StartAkka(restartAllServices);
        }

        /// <summary>
        /// Waits for the database, creates the actor system, and then spawns actors by role. Any
        /// exception, including an unsupported role or a missing primary node, is logged and
        /// swallowed, so callers continue as if the start finished.
        /// </summary>
        public async Task StartAkka(bool startAllServices)
        {
            try
            {
                _stopped = false;
                // This wait logs its own failures instead of throwing, so the actor system is
                // created even if the database never answered.
                await WaitingDataBaseReadyAsync();
                var actorSys = CreateActorSystem();

                //init actors
                var memberListenerActor = actorSys.ActorOf(MemberStateListener.CreateProps(_serviceProvider), null);
                actorSys.ActorOf(MetricListener.CreateProps(), null);
                // The named actors below are reachable by path under `/user/`. For example,
                // `/user/AppMetrics` is what the metrics event handler addresses.
                var restartActor = actorSys.ActorOf(ServiceControlActor.CreateProps(), "ModuleLife");
                var configurationManagerActor = actorSys.ActorOf(ConfigurationManagerActor.CreateProps(_serviceProvider), "ConfigurationManager");
                var versionProviderActor = actorSys.ActorOf(VersionProviderActor.CreateProps(), "VersionProvider");

                var cluster = Akka.Cluster.Cluster.Get(actorSys);
                var pushActor = actorSys.ActorOf(PushActor.CreateProps(), "Push");

                //secondary
                if (cluster.SelfRoles.Contains("secondary"))
                {
                    var versionComparerActor = actorSys.ActorOf(VersionComparerActor.CreateProps(), "VersionCheck");
                }
                else if (cluster.SelfRoles.Contains("primary")) //primary
                {
                    var agentActor = actorSys.ActorOf(NodeManagerActor.CreateProps(_serviceProvider), "Agent");
                    var productVersionInfoActor = actorSys.ActorOf(ProductVersionInfoActor.CreateProps(), "ProductVersionInfo");
                    var agentReceptionistActor = actorSys.ActorOf(NodeManagerWrapperActor.CreateProps(_serviceProvider.GetRequiredService<INodeDao>()), "AgentManager");
                    var restartReceptionistActor = actorSys.ActorOf(ServiceControlWrapperActor.CreateProps(_serviceProvider), "ModuleLifeManager");
                    // Registering the wrapper actors lets cluster clients outside the cluster
                    // reach them through the receptionist.
                    ClusterClientReceptionist.Get(actorSys).RegisterService(agentReceptionistActor);
                    ClusterClientReceptionist.Get(actorSys).RegisterService(restartReceptionistActor);

                    // 需要保持该actor处于监听状态，以便接受集群不可达的消息
                    actorSys.ActorOf(Props.Create(() => new ReceptionistListener(ClusterClientReceptionist.Get(actorSys).Underlying)));
                }

                //App Metrics && Collect 
                if (ConfigManager.ServicesConfig.Metrics.EnableCollector.Value)
                {
                    var appMetricsSenderActor = actorSys.ActorOf(AppMetricsSenderActor.CreateProps(_serviceProvider), "AppMetrics");
                    // The event is a process-wide singleton. Each start subscribes again, so the
                    // shutdown task below removes the handler when this system's coordinated
                    // shutdown runs. Without it, repeated restarts would forward each metric
                    // several times.
                    AppMetricEvent.GetInstance().EventHandler += AkkaBackgroundService_EventHandler;
                    CoordinatedShutdown.Get(actorSys).AddTask(
                        CoordinatedShutdown.PhaseBeforeServiceUnbind,
                        "unregister-metrics-event",
                        () =>
                        {
                            AppMetricEvent.GetInstance().EventHandler -= AkkaBackgroundService_EventHandler;
                            return Task.FromResult(Akka.Done.Instance);
                        });
                }

                // Published only after setup succeeds. If an exception is thrown earlier, the
                // field still refers to the previous system.
                _actorSys = actorSys;

                //Start all the services
                Monitor.IsStopping = false;
                if (startAllServices) Monitor.StartAllServices(ConfigManager.ServicesConfig.Services.GetServiceList(), out var error, CancellationToken.None);
            }
            catch (Exception e)
            {
                Log.Error(e, @"Start akka failed.");
            }
        }

        /// <summary>
        /// Forwards metric data to the `AppMetrics` actor of whichever system is current. While
        /// `_actorSys` is null the data is dropped.
        /// </summary>
        void AkkaBackgroundService_EventHandler(object sender, AppMetricEventArgs args)
        {
            _actorSys?.ActorSelection("/user/AppMetrics").Tell(args.MetricsData);
        }

        //Waiting embedded database daemon process start.
        private async Task WaitDatabaseStartAsync(string connectionString)
        {
            // The loop retries one connection. `tryCount` is read before it is incremented, so
            // failures see t = 0, 1, ... and the loop gives up when t reaches 31. That is 32 open
            // attempts with a one-second pause after each of the first 31 failures. On giving up
            // it only logs and returns, so startup still continues.
            using var sqlconnection = new NpgsqlConnection(connectionString);
            int tryCount = 0;
            while (true)
            {
                try
                {
                    await sqlconnection.OpenAsync();
                    Log.Information(@"Postgres database is started.");
                    return;
                }
                catch (Exception e)
                {
                    int t = tryCount++;
                    if (t > 30)
                    {
                        Log.Error(e, @"Postgres database has not started.");
                        return;
                    }
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// Waits for the database only when the server's storage type is Postgres and the port is
        /// 5444. It then seeds the database on primary nodes. Errors from either step are logged by
        /// message and not rethrown.
        /// </summary>
        private async Task WaitingDataBaseReadyAsync()
        {
            async Task WaitingDataBaseReadyCoreAsync()
            {
                var systemConfig = ConfigManager.ServicesConfig;

                // The explicit cast means a missing or differently typed `Server` entry surfaces
                // as an exception caught below, skipping `InitDatabase` as well.
                var server = (Server)systemConfig.Services["Server"];
                if (server != null && server.Storage.StorageType.Equals("Postgres", StringComparison.OrdinalIgnoreCase))
                {
                    // When connection-string encryption is enabled globally, the stored value is
                    // decoded before parsing. Otherwise it is used as written.
                    var serverConnectionString = systemConfig.GlobalSettings.EnableEncryptedConnectionString.GetValueOrDefault(false) ?
                        DecryptionUtils.Decode(server.Storage.ConnectionString) :
                        server.Storage.ConnectionString;

                    var builder = new NpgsqlConnectionStringBuilder(serverConnectionString);
                    if (builder.Port == 5444)
                    {
                        Log.Information(@"Use built-in Postgres database, start verify the database connection.");
                        // The probe targets the `postgres` database instead of the configured one,
                        // so only server availability is tested.
                        builder.Database = "postgres";
                        await WaitDatabaseStartAsync(builder.ToString());
                    }
                }
            }

            try
            {
                await WaitingDataBaseReadyCoreAsync();
                InitDatabase();
            }
            catch (Exception e)
            {
                Log.Error("Error occurs when starting all the services, error message: " + e.Message);
            }
        }

        /// <summary>
        /// Runs only on nodes whose configured role is primary, compared case-insensitively.
        /// </summary>
        private void InitDatabase()
        {
            var role = ConfigManager.ServicesConfig?.Cluster?.Role;
            if (!"primary".Equals(role, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            // Subscribed before `Init`, so secrets saved during initialization are copied into
            // configuration. A `client` secret goes to the server's cluster settings and a
            // `primary` secret goes to the cluster settings. The configuration is saved for every
            // event type, including ones matching neither.
            SecretSaveEvent.GetSingleton().SecretSavedEvent += (object sender, SecretSavedEventArgs args) =>
            {
                if ("client" == args.Type)
                {
                    var server = ConfigManager.ServicesConfig.Services.Server;
                    if (server != null)
                    {
                        server.ServerCluster.Secret = args.Secret;
                    }
                }
                else if ("primary" == args.Type)
                {
                    ConfigManager.ServicesConfig.Cluster.Secret = args.Secret;
                }

                ConfigManager.SaveConfig();
            };

            var initDatabase = _serviceProvider.GetRequiredService<JsonInitialization>();
            initDatabase.Init();
        }

        /// <summary>
        /// Chooses the configuration by role. A primary joins its own host and port, which makes it
        /// the seed that forms the cluster. A secondary joins the configured primary node. Any
        /// other role throws `NotSupportedException`.
        /// </summary>
        private ActorSystem CreateActorSystem()
        {
            // A default log level of `Debug`, in any letter case, turns on every Akka debug switch
            // listed. Any other value gives INFO with those switches off.
            static string AddLogLevelForAkka()
            {
                string coreLogLevel = ConfigManager.ServicesConfig.GlobalSettings.LogLevel.Default;
                if ("Debug".Equals(coreLogLevel, StringComparison.OrdinalIgnoreCase))
                {
                    return @"
							akka.stdout-loglevel = DEBUG
							akka.loglevel = DEBUG
							akka.log-config-on-start = on
							akka.actor.debug.receive = on
							akka.actor.debug.autoreceive = on
							akka.actor.debug.lifecycle = on
							akka.actor.debug.event-stream = on
							akka.actor.debug.unhandled = on
							akka.remote.dot-netty.tcp.log-sent-messages = on
							akka.remote.dot-netty.tcp.log-received-messages = on
							akka.cluster.debug.verbose-heartbeat-logging = on";
                }
                else
                {
                    return @"
							akka.stdout-loglevel = INFO
							akka.loglevel = INFO
							akka.log-config-on-start = off
							akka.actor.debug.receive = off
							akka.actor.debug.autoreceive = off
							akka.actor.debug.lifecycle = off
							akka.actor.debug.event-stream = off
							akka.actor.debug.unhandled = off
							akka.remote.dot-netty.tcp.log-sent-messages = off
							akka.remote.dot-netty.tcp.log-received-messages = off
							akka.cluster.debug.verbose-heartbeat-logging = off";
                }
            }


            // Reads the `akka` section from the application configuration file. The role-specific
            // settings below override its keys through `WithFallback`.
            static Akka.Configuration.Config GetAkkaBaseConfig()
            {
                return ((AkkaConfigurationSection)ConfigurationManager.GetSection(@"akka")).AkkaConfig;
            }

            // The roles become the base roles plus `primary`, deduplicated and with empties
            // removed. For example, base roles [web, ""] give `[web,primary]`. The heartbeat
            // values are written as seconds, and the threshold is cast to float before formatting.
            Akka.Configuration.Config GetPrimaryConfiguration()
            {
                var akkaConfig = GetAkkaBaseConfig();
                IList<string> clusterRoles = akkaConfig.GetStringList(@"akka.cluster.roles");
                var systemConfig = ConfigManager.ServicesConfig;
                var targetHost = systemConfig.Cluster.Host;
                var port = int.Parse(systemConfig.Cluster.Port);
                var heartbeatInterval = AkkaHeartbeatConfig.GetHeartbeatInterval(
                    systemConfig.Cluster.AkkaHeartbeat, null, systemConfig.GlobalSettings.AkkaHeartbeat);
                var acceptablePause = AkkaHeartbeatConfig.GetHeartbeatAcceptablePause(
                    systemConfig.Cluster.AkkaHeartbeat, null, systemConfig.GlobalSettings.AkkaHeartbeat);
                var threshold = AkkaHeartbeatConfig.GetHeartbeatThreshold(
                    systemConfig.Cluster.AkkaHeartbeat, null, systemConfig.GlobalSettings.AkkaHeartbeat);

                // This check only logs. Startup proceeds with the values as given.
                if (port < 0 || string.IsNullOrEmpty(targetHost))
                {
                    Log.Error("The host or port of the primary node should not be empty or null.");
                }
                clusterRoles.Add("primary");

                return Akka.Configuration.ConfigurationFactory
                    .ParseString($@"{AddLogLevelForAkka()}
						akka.remote.dot-netty.tcp.hostname = ""{targetHost}""
						akka.remote.dot-netty.tcp.port = {port}
						akka.cluster.roles = [{string.Join(",", clusterRoles.Distinct().Where(r => !string.IsNullOrEmpty(r)))}]
						akka.cluster.failure-detector.heartbeat-interval = {heartbeatInterval} s
						akka.cluster.failure-detector.acceptable-heartbeat-pause = {acceptablePause} s
						akka.cluster.failure-detector.threshold = {(float)threshold}")
                    .WithFallback(akkaConfig);
            }

            // Adds `secondary` and the configured secret as cluster roles alongside the base
            // roles. An empty secret is dropped by the empty-string filter. For example, base
            // [web] with secret `s1` gives `[web,secondary,s1]`.
            Akka.Configuration.Config GetSecondaryNodeConfiguration()
            {
                var systemConfig = ConfigManager.ServicesConfig;
                var akkaConfig = GetAkkaBaseConfig();

                IList<string> clusterRoles = akkaConfig.GetStringList(@"akka.cluster.roles");
                var port = int.Parse(systemConfig.Cluster.Port);
                var host = systemConfig.Cluster.Host;
                var secret = systemConfig.Cluster.Secret;
                var heartbeatInterval = AkkaHeartbeatConfig.GetHeartbeatInterval(
                    systemConfig.Cluster.AkkaHeartbeat, null, systemConfig.GlobalSettings.AkkaHeartbeat);
                var acceptablePause = AkkaHeartbeatConfig.GetHeartbeatAcceptablePause(
                    systemConfig.Cluster.AkkaHeartbeat, null, systemConfig.GlobalSettings.AkkaHeartbeat);
                var threshold = AkkaHeartbeatConfig.GetHeartbeatThreshold(
                    systemConfig.Cluster.AkkaHeartbeat, null, systemConfig.GlobalSettings.AkkaHeartbeat);

                // As on the primary path, this check logs and does not stop startup.
                if (port < 0 || string.IsNullOrEmpty(host) || string.IsNullOrEmpty(secret))
                {
                    Log.Error("The host, port or secret of the secondary node should not be empty or null.");
                }

                clusterRoles.Add("secondary");
                clusterRoles.Add(secret);

                return Akka.Configuration.ConfigurationFactory
                    .ParseString($@"{AddLogLevelForAkka()}
						akka.remote.dot-netty.tcp.hostname = ""{host}""
						akka.remote.dot-netty.tcp.port = {port}
						akka.cluster.roles = [{string.Join(",", clusterRoles.Distinct().Where(r => !string.IsNullOrEmpty(r)))}]
						akka.cluster.failure-detector.heartbeat-interval = {heartbeatInterval} s
						akka.cluster.failure-detector.acceptable-heartbeat-pause = {acceptablePause} s
						akka.cluster.failure-detector.threshold = {(float)threshold}")
                    .WithFallback(akkaConfig);
            }

            var systemConfig = ConfigManager.ServicesConfig;
            var section = (AkkaConfigurationSection)ConfigurationManager.GetSection("akka");
            var config = section.AkkaConfig;
            IList<string> clusterRoles = config.GetStringList(@"akka.cluster.roles");
            var role = systemConfig.Cluster.Role;
            ActorSystem actorSys = null;
            if ("primary".Equals(role, StringComparison.OrdinalIgnoreCase))
            {
                config = GetPrimaryConfiguration();
                actorSys = ActorSystem.Create(@"GrapecityCyravex", config);
                var cluster = Akka.Cluster.Cluster.Get(actorSys);
                cluster.Join(new Address(@"akka.tcp", @"GrapecityCyravex", systemConfig.Cluster.Host, int.Parse(systemConfig.Cluster.Port)));
            }
            else if ("secondary".Equals(role, StringComparison.OrdinalIgnoreCase))
            {
                // Checked before any actor system exists, so the exception leaves nothing to clean
                // up. `StartAkka` catches it and logs it.
                if (systemConfig.Cluster.PrimaryNode == null)
                {
                    var message = @"Can not find primary host from config file. please check your cluster node.";
                    Log.Error(message);
                    throw new InvalidOperationException(message);
                }

                config = GetSecondaryNodeConfiguration();
                actorSys = ActorSystem.Create(@"GrapecityCyravex", config);
                var cluster = Akka.Cluster.Cluster.Get(actorSys);
                // The port is parsed from configuration text, so a non-numeric value throws here
                // after the actor system has already been created.
                cluster.Join(new Address(@"akka.tcp", @"GrapecityCyravex", systemConfig.Cluster.PrimaryNode.Host, int.Parse(systemConfig.Cluster.PrimaryNode.Port)));
            }
            else
            {
                throw new NotSupportedException($@"Node with role [{role}] is not supported.");
            }
            return actorSys;
        }

        /// <summary>
        /// The order is: run the pre-start actions, start the temp cleaner, start the cluster and
        /// all services, then run the post-start actions. Because `StartAkka` swallows its errors,
        /// the post-start actions run even after a failed start.
        /// </summary>
        public async Task StartAsync(CancellationToken cancellationToken)
        {
            Log.Information(@"Background Service is starting.");
            _stateMachine?.ChangeState(SystemStates.BeforeStartingServices);

            _serviceProvider.GetRequiredService<ZipTempCleaner>().Start();
            await StartAkka(true);

            _stateMachine?.ChangeState(SystemStates.AfterServicesStarted);
        }

        /// <summary>
        /// Stops synchronously. `OnStop` blocks until the actor system has terminated, and only
        /// then are the after-stop actions run.
        /// </summary>
        public Task StopAsync(CancellationToken cancellationToken)
        {
            Log.Warning(@"Background Service was stopping.");
            _stateMachine?.ChangeState(SystemStates.BeforeStoppingServices);
            OnStop();
            _stateMachine?.ChangeState(SystemStates.AfterServicesStopped);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Each teardown step has its own try block, so a failure in one step is logged and the
        /// next step still runs. The finally block logs how long the whole stop took.
        /// </summary>
        private void OnStop()
        {
            if (_stopped) return;
            var sw = Stopwatch.StartNew();
            try
            {
                _serviceProvider.GetRequiredService<ZipTempCleaner>().Dispose();
            }
            catch (Exception e)
            {
                Log.Error(e, "Try to stop ZipTempCleaner failed.");
            }

            try
            {
                // Set before stopping services, so a second stop call returns early even if this
                // one throws.
                _stopped = true;
                Monitor.StopAllServices();
            }
            catch (Exception e)
            {
                Log.Error(e, "Try to stop all service failed.");
            }

            try
            {
                // Blocks the calling thread until termination completes. This matches the
                // synchronous `StopAsync`.
                _actorSys?.Terminate().Wait();
            }
            catch (Exception e)
            {
                Log.Error(e, "Try to stop akka service failed.");
            }
            finally
            {
                sw.Stop();
                Log.Information($@"on stop akka: {sw.Elapsed}");
            }
        }
    }
}
