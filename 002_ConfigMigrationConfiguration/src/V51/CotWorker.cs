/*
 * Settings for the cot worker service in the V51 schema, plus its scheduler and analysis database
 * client sub-configs. MigrateFromPrevious builds the worker from a V50.Services node. Simplize and
 * NeedSerialize strip or detect values that differ from the defaults, so only changes are saved.
 * MakeEnvironments turns the effective settings into colon-separated configuration keys in
 * _environmentVariables, and several of them prefer the root's GlobalSettings when a global value
 * is set and differs from its default. The two nested config classes narrow shared base types by
 * supplying cot-specific default ports and identities.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.Enterprise.Monitor.Common.Utils;


namespace ConfigMigration.Configuration.V51
{
    public class CotWorker : Service
    {
        public const string DefaultName = "Cot Worker";
        public const string DefaultPort = "51983";
        internal const string DefaultUrls = "http://localhost:51983";
        public const string DefaultWorkingDirectory = "CotWorker";
        public const string DefaultAssembly = "Belrovan.CotWorker.dll";
        internal const string DefaultDisplayName = "cot-worker";
        private const int DefaultWriteFileBufferSize = 8388608;

        [DefaultValue(DefaultName)] public override string Name { get; set; } = DefaultName;
        [DefaultValue("")] public override string Urls { get; set; } = DefaultUrls;
        [DefaultValue(DefaultWorkingDirectory)] public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;
        [DefaultValue(DefaultAssembly)] public override string Assembly { get; set; } = DefaultAssembly;
        [DefaultValue(DefaultDisplayName)] public string DisplayName { get; set; } = DefaultDisplayName;

        /// <summary>
        /// The default dependency list is a single "Server" entry, which DependsOnNeedSerialize
        /// treats as nothing to save.
        /// </summary>
        public override List<string> DependsOn { get; set; } = new List<string> {"Server"};

        protected override bool DependsOnNeedSerialize()
        {
            // True unless the list holds exactly one entry equal to "Server" in any case:
            // ["server"] gives false, while null, an empty list or ["Server", "Db"] give true.
            return DependsOn == null || DependsOn.Count != 1 || !string.Equals(DependsOn[0], "Server", StringComparison.OrdinalIgnoreCase);
        }

        public WorkerBackend WorkerBackend { get; set; } = new WorkerBackend();
        [DefaultValue(DefaultWriteFileBufferSize)] public int? WriteFileBufferSize { get; set; } = DefaultWriteFileBufferSize;
        public DataSourceProxy DataSourceProxy { get; set; } = new DataSourceProxy();

        public CotWorkerSchedulerConfig SchedulerConfig { get; set; } = new CotWorkerSchedulerConfig();

        public CotWorkerMonetDbClusterClientConfig AnalysisDBClientConfig { get; set; } = new CotWorkerMonetDbClusterClientConfig();
        
        public override IConfigNode Simplize(IConfigNode root)
        {
            var cotWorker = new CotWorker();
            // FillObject runs first, so any values it sets for the same members are overwritten by
            // the assignments below.
            FillObject(root, cotWorker);
            cotWorker.Name = string.Equals(Name, DefaultName) ? null : Name;
            // Urls is copied as is rather than being nulled when it equals the default.
            cotWorker.Urls = Urls;
            cotWorker.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : WorkingDirectory;
            cotWorker.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;
            cotWorker.DisplayName = string.Equals(DisplayName, DefaultDisplayName) ? null : DisplayName;
            cotWorker.Disabled = Disabled != false ? Disabled : null;
            cotWorker.DependsOn = DependsOnNeedSerialize() ? DependsOn?.ToList() : null;
            // WorkerBackend is dereferenced without a null check here and in NeedSerialize, so it
            // must be set before either of them runs.
            cotWorker.WorkerBackend = WorkerBackend.NeedSerialize(root) ? (WorkerBackend)WorkerBackend.Simplize(root) : null;
            // A null size compares unequal to the default and is copied as null, so both null and
            // 8388608 end up as null.
            cotWorker.WriteFileBufferSize = WriteFileBufferSize == DefaultWriteFileBufferSize ? null : WriteFileBufferSize;
            cotWorker.DataSourceProxy = DataSourceProxy != null && DataSourceProxy.NeedSerialize(root)
                ? (DataSourceProxy)DataSourceProxy.Simplize(root)
                : null;
            cotWorker.SchedulerConfig = SchedulerConfig != null && SchedulerConfig.NeedSerialize(root) ? (CotWorkerSchedulerConfig)SchedulerConfig.Simplize(root) : null;
            cotWorker.AnalysisDBClientConfig = AnalysisDBClientConfig != null && AnalysisDBClientConfig.NeedSerialize(root)
                ? (CotWorkerMonetDbClusterClientConfig)AnalysisDBClientConfig.Simplize(root)
                : null;

            return cotWorker;
        }

        public override bool NeedSerialize(IConfigNode root)
        {
            // True when the base reports changes or when any value here differs from what Simplize
            // would drop; Urls counts whenever it is non-empty, so the default URL alone makes
            // this true.
            return base.NeedSerialize(root) ||
                   !string.Equals(Name, DefaultName) ||
                   !string.IsNullOrEmpty(Urls) ||
                   !string.Equals(WorkingDirectory, DefaultWorkingDirectory) ||
                   !string.Equals(Assembly, DefaultAssembly) ||
                   !string.Equals(DisplayName, DefaultDisplayName) ||
                   Disabled != false ||
                   DependsOnNeedSerialize() ||
                   WorkerBackend.NeedSerialize(root) ||
                   WriteFileBufferSize != DefaultWriteFileBufferSize ||
                   DataSourceProxy != null && DataSourceProxy.NeedSerialize(root) ||
                   SchedulerConfig != null && SchedulerConfig.NeedSerialize(root) ||
                   AnalysisDBClientConfig != null && AnalysisDBClientConfig.NeedSerialize(root);
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Takes the whole V50.Services node rather than a V50 cot worker, because its Portal
            // sibling feeds WorkerBackend; null is returned when there is no cot worker.
            if (prevNode is V50.Services services && services.CotWorker != null)
            {
                var portal = services.Portal;
                var cotWorker = services.CotWorker;
                base.MigrateFromPrevious(cotWorker, root);
                Name = cotWorker.Name;
                Urls = cotWorker.Urls;
                WorkingDirectory = cotWorker.WorkingDirectory;
                Assembly = cotWorker.Assembly;
                DisplayName = cotWorker.DisplayName;
                Disabled = cotWorker.Disabled;
                DependsOn = cotWorker.DependsOn?.ToList();
                DataSourceProxy = (DataSourceProxy)new DataSourceProxy().MigrateFromPrevious(cotWorker.DataSourceProxy, root);
                // The buffer size and the scheduler and analysis client settings are not taken
                // from the V50 worker: the size gets its default and both configs are migrated
                // from null.
                WriteFileBufferSize = DefaultWriteFileBufferSize;
                SchedulerConfig = (CotWorkerSchedulerConfig)new CotWorkerSchedulerConfig().MigrateFromPrevious(null, root);
                AnalysisDBClientConfig = (CotWorkerMonetDbClusterClientConfig)new CotWorkerMonetDbClusterClientConfig().MigrateFromPrevious(null, root);
                // A V50 portal takes precedence as the backend source; only when there is no
                // portal is the old cot worker's own WorkerBackend migrated.
                WorkerBackend = portal != null
                    ? (WorkerBackend)new WorkerBackend().MigrateFromPrevious(portal, root)
                    : (WorkerBackend)new WorkerBackend().MigrateFromPrevious(cotWorker.WorkerBackend, root);

                return this;
            }
            return null;
        }

        protected override void MakeEnvironments(IConfigNode root)
        {
            // Base environment entries are written first, so keys set below replace any with the
            // same name.
            base.MakeEnvironments(root);
            // Fallback port, used when the server entry is missing from the configuration or its
            // first URL has no explicit port.
            var serverPort = 51980.ToString();
            
            var globalSettings = ((SystemConfig)root).GlobalSettings;
            var globalSchedulerService = globalSettings.SchedulerConfig;
            var server = ((SystemConfig)root).Services.Server;
            // A fresh DataSourceProxy supplies the default URI, user name and password for any
            // that are blank on this worker.
            var dataSourceProxy = new DataSourceProxy();
            if(!string.IsNullOrWhiteSpace(DataSourceProxy.URI))
            {
                _environmentVariables["DataSourceProxy:URI"] = DataSourceProxy.URI;
            }
            else
            {
                _environmentVariables["DataSourceProxy:URI"] = dataSourceProxy.URI;
            }
            if(!string.IsNullOrEmpty(DataSourceProxy.Auth.UserName))
            {
                _environmentVariables["DataSourceProxy:Auth:UserName"] = DataSourceProxy.Auth.UserName;
            }
            else
            {
                _environmentVariables["DataSourceProxy:Auth:UserName"] = dataSourceProxy.Auth.UserName;
            }
            if(!string.IsNullOrWhiteSpace(DataSourceProxy.Auth.Password))
            {
                _environmentVariables["DataSourceProxy:Auth:Password"] = DataSourceProxy.Auth.Password;
            }
            else
            {
                _environmentVariables["DataSourceProxy:Auth:Password"] = dataSourceProxy.Auth.Password;
            }
            if (server != null)
            {
                var urlParts = server.Urls.Split(',')[0].Split(':');
                if (urlParts.Length > 2)
                    serverPort = urlParts[2];
            }
            if (WorkerBackend != null)
                _environmentVariables["Backend:ServerUrl"] = string.IsNullOrEmpty(WorkerBackend.ServerUrl) ? $"http://localhost:{serverPort}" : WorkerBackend.ServerUrl;
            else
            {
                _environmentVariables["Backend:ServerUrl"] = $"http://localhost:{serverPort}";
            }

            _environmentVariables["Server:DisplayName"] = DisplayName;
            _environmentVariables["WriteFileBufferSize"] = WriteFileBufferSize.ToString();

            // The same converted log level is written here and again for the analysis database
            // client below.
            _environmentVariables["WorkerConfig:LogLevel"] = Utils.ConvertToAkkaLogLevel(LogLevel?.Default);

            _environmentVariables["WorkerConfig:LocalHost"] = SchedulerConfig.LocalHost;
            // SchedulerConfig and its LocalPort must be non-null here because .Value is read
            // directly; the same holds for ServerPort, HeartbeatInterval, AcceptableHeartbeatPause
            // and Threshold whenever the global value is not used.
            _environmentVariables["WorkerConfig:LocalPort"] = SchedulerConfig.LocalPort.Value.ToString();

            // A global host name wins unless it is empty or exactly "localhost" (the check is
            // case-sensitive), in which case the worker's own ServerHost is used.
            _environmentVariables["WorkerConfig:ServerHost"] = !string.IsNullOrEmpty(globalSchedulerService?.HostName) && !globalSchedulerService.HostName.Equals("localhost")
                ? globalSchedulerService.HostName
                : SchedulerConfig.ServerHost;
            // The global value counts as unset when missing or equal to 51991, and then the
            // worker's own value is used; a global port of 52000 is written as "52000". The three
            // settings below follow the same rule with 3, 10 and 12.
            _environmentVariables["WorkerConfig:ServerPort"] = globalSchedulerService == null || (!globalSchedulerService.Port.HasValue || globalSchedulerService.Port.Value == 51991)
                ? SchedulerConfig.ServerPort.Value.ToString()
                : globalSchedulerService.Port.Value.ToString();
            _environmentVariables["WorkerConfig:HeartbeatInterval"] = globalSchedulerService == null || (!globalSchedulerService.HeartbeatInterval.HasValue || globalSchedulerService.HeartbeatInterval.Value == 3)
                ? SchedulerConfig.HeartbeatInterval.Value.ToString()
                : globalSchedulerService.HeartbeatInterval.Value.ToString();
            _environmentVariables["WorkerConfig:AcceptableHeartbeatPause"] = globalSchedulerService == null || (!globalSchedulerService.AcceptableHeartbeatPause.HasValue || globalSchedulerService.AcceptableHeartbeatPause.Value == 10)
                ? SchedulerConfig.AcceptableHeartbeatPause.Value.ToString()
                : globalSchedulerService.AcceptableHeartbeatPause.Value.ToString();
            _environmentVariables["WorkerConfig:Threshold"] = globalSchedulerService == null ||
                                                              (!globalSchedulerService.Threshold.HasValue ||
                                                               globalSchedulerService.Threshold.Value == 12f)
                ? SchedulerConfig.Threshold.Value.ToString()
                : globalSchedulerService.Threshold.Value.ToString();

            // Each identity gets an indexed key: ["cot", "x"] gives WorkerConfig:Identities:0 and
            // WorkerConfig:Identities:1.
            if (SchedulerConfig.Identities != null)
                for (var i = 0; i < SchedulerConfig.Identities.Count; i++)
                    _environmentVariables[$"WorkerConfig:Identities:{i}"] = SchedulerConfig.Identities[i];

            _environmentVariables["MonetDbCluster:Client:MonetDbClientConfig:LogLevel"] =
                Utils.ConvertToAkkaLogLevel(LogLevel?.Default);
            _environmentVariables["MonetDbCluster:Client:MonetDbClientConfig:HostName"] =
                AnalysisDBClientConfig.HostName;
            _environmentVariables["MonetDbCluster:Client:MonetDbClientConfig:Port"] =
                AnalysisDBClientConfig.Port.Value.ToString();

            // The global seed nodes replace the client's own whenever GlobalSettings reports them
            // as worth saving; the chosen list must be non-null.
            var seedNodes = globalSettings.AnalysisDBSeedNodesNeedSerialize()
                ? globalSettings.AnalysisDBSeedNodes
                : AnalysisDBClientConfig.SeedNodes;
            for (var i = 0; i < seedNodes.Count; i++)
                _environmentVariables[$"MonetDbCluster:Client:MonetDbClientConfig:SeedNodes:{i}"] =
                    seedNodes[i];

            _environmentVariables["MonetDbCluster:Client:MonetDbClientConfig:HeartbeatInterval"] =
                AnalysisDBClientConfig.HeartbeatInterval.ToString();
            _environmentVariables["MonetDbCluster:Client:MonetDbClientConfig:AcceptableHeartbeatPause"] =
                AnalysisDBClientConfig.AcceptableHeartbeatPause.ToString();
            _environmentVariables["MonetDbCluster:Client:MonetDbClientConfig:Threshold"] =
                AnalysisDBClientConfig.Threshold.ToString();
        }
    }

    /// <summary>
    /// Scheduler settings for the cot worker, with the local port defaulting to 51993 and the
    /// identities to a single "cot" entry.
    /// </summary>
    public class CotWorkerSchedulerConfig : WorkerSchedulerConfig
    {
        const int PORT = 51993;
        const string COT = "cot";
        protected override int DefaultLocalPort => PORT;
        protected override List<string> DefaultIdentities => new List<string> {COT};

        public CotWorkerSchedulerConfig()
        {
        }

        /// <summary>
        /// Copies seven shared scheduler fields; LocalPort and Identities are not copied and keep
        /// whatever the new instance starts with.
        /// </summary>
        public CotWorkerSchedulerConfig(SchedulerConfigBase source)
        {
            AcceptableHeartbeatPause = source.AcceptableHeartbeatPause;
            HeartbeatInterval = source.HeartbeatInterval;
            LocalHost = source.LocalHost;
            Mode = source.Mode;
            Threshold = source.Threshold;
            ServerHost = source.ServerHost;
            ServerPort = source.ServerPort;
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // The base result is rewrapped so that the returned node has this cot-specific type.
            return new CotWorkerSchedulerConfig((SchedulerConfigBase)base.MigrateFromPrevious(prevNode, root));
        }

        public override IConfigNode Simplize(IConfigNode root)
        {
            var configNode = new CotWorkerSchedulerConfig((SchedulerConfigBase)base.Simplize(root))
            {
                LocalPort = LocalPort == null || LocalPort.Value == DefaultLocalPort ? null : LocalPort
            };
            // Identities are read from this instance, since the copy constructor does not carry
            // them over.
            configNode.Identities = IdentitiesNeedSerialize()
                ? Identities
                : null;

            return configNode;
        }
    }

    /// <summary>
    /// Analysis database client settings for the cot worker, with 51995 as the default port.
    /// </summary>
    public class CotWorkerMonetDbClusterClientConfig : MonetDbClusterClientConfigBase
    {
        private const int PORT = 51995;
        protected override int DefaultPort => PORT;

        public CotWorkerMonetDbClusterClientConfig()
        {
        }

        /// <summary>
        /// Only HostName and SeedNodes are copied, the seed list by reference; both callers below
        /// set Port themselves.
        /// </summary>
        public CotWorkerMonetDbClusterClientConfig(MonetDbClusterClientConfig source)
        {
            HostName = source.HostName;
            SeedNodes = source.SeedNodes;
        }


        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Port is set to the default 51995 instead of being taken from the migrated base
            // result.
            return new CotWorkerMonetDbClusterClientConfig((MonetDbClusterClientConfig)base.MigrateFromPrevious(prevNode, root))
            {
                Port = DefaultPort
            };
        }

        public override IConfigNode Simplize(IConfigNode root)
        {
            return new CotWorkerMonetDbClusterClientConfig((MonetDbClusterClientConfig)base.Simplize(root))
            {
                Port = Port == null || Port.Value == DefaultPort ? null : Port
            };
        }
    }
}
