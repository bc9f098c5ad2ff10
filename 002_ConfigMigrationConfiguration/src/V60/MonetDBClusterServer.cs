/*
 * Holds the V60 settings of the cluster server service. It follows the same migrate, compare,
 * simplize and environment steps as MonetDBClusterBootstrap, and reuses that class's seed-node
 * rule. It adds a nested MonetDbConfig, which is migrated, compared and simplized through its own
 * methods. The nested config's path, arguments, connection string and maintenance values are
 * turned into environment variables. Port here is a nullable integer rather than text, so it is
 * compared with == and != instead of string.Equals.
 */
using System;
using System.Collections.Generic;

using System.Linq;

namespace ConfigMigration.Configuration.V60
{
    public class MonetDBClusterServer : Service
    {
        public const string DefaultName = "AnalysisDBService";
        public const string DefaultUrl = null;
        public const string DefaultWorkingDirectory = "AnalysisDBService";
        public const string DefaultAssembly = "Belrovan.MonetDb.Cluster.Server.dll";
        public const string DefaultHostName = null;
        /// <summary>
        /// An int constant, so Port is compared through lifted nullable comparison: a null Port is
        /// unequal to 51999 and counts as changed.
        /// </summary>
        public const int DefaultPort = 51999;
        public const string DefaultUrlPort = "51998";

        [System.ComponentModel.DefaultValue(DefaultHostName)]
        public string HostName { get; set; }

        [System.ComponentModel.DefaultValue(DefaultPort)]
        public int? Port { get; set; } = DefaultPort;

        [System.ComponentModel.DefaultValue(null)]
        public List<string> SeedNodes { get; set; }

        /// <summary>
        /// Starts as a fresh MonetDbConfig with its platform defaults, so NeedSerialize and
        /// MakeEnvironments see values even without migration.
        /// </summary>
        public MonetDbConfig AnalysisDBConfig { get; set; } = new MonetDbConfig();

        [System.ComponentModel.DefaultValue(DefaultName)]
        public override string Name { get; set; } = DefaultName;

        [System.ComponentModel.DefaultValue(DefaultUrl)]
        public override string Urls { get; set; } = DefaultUrl;

        [System.ComponentModel.DefaultValue(DefaultWorkingDirectory)]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;

        [System.ComponentModel.DefaultValue(DefaultAssembly)]
        public override string Assembly { get; set; } = DefaultAssembly;


        [System.ComponentModel.DefaultValue(null)]
        public override List<string> DependsOn { get; set; }

        [System.ComponentModel.DefaultValue(DefaultPort)]
        public override string UrlPort { get; set; } = DefaultUrlPort;

        [System.ComponentModel.DefaultValue(null)]
        public AkkaHeartbeatConfig AkkaHeartbeat { get; set; }

        public override bool NeedSerialize(IConfigNode root)
        {
            // The nested database config decides for itself, through its own NeedSerialize,
            // whether it differs from defaults.
            return base.NeedSerialize(root)
                   || !string.Equals(Name, DefaultName)
                   || !string.Equals(Urls, DefaultUrl)
                   || !string.Equals(WorkingDirectory, DefaultWorkingDirectory)
                   || !string.Equals(Assembly, DefaultAssembly)
                   || !string.Equals(HostName, DefaultHostName)
                   || Port != DefaultPort
                   || MonetDBClusterBootstrap.SeedNodesNeedSerialize(SeedNodes)
                   || AnalysisDBConfig.NeedSerialize(root)
                   || AkkaHeartbeat != null && AkkaHeartbeat.NeedSerialize(root);
        }


        /// <summary>
        /// 迁移过程只迁移改变的数据（指根据旧版本数据生成新版本数据时将默认值清除了）
        /// </summary>
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Any other node type leaves this instance unchanged and returns it.
            if (prevNode is ConfigMigration.Configuration.V51.MonetDBClusterServer mdbCs)
            {
                HostName = mdbCs.HostName;
                Port = mdbCs.Port;
                if (mdbCs.SeedNodes != null
                    && mdbCs.SeedNodes.Any(s => !string.Equals(s, "akka.tcp://MonetDbCluster@localhost:51997", StringComparison.OrdinalIgnoreCase)))
                {
                    SeedNodes = mdbCs.SeedNodes;
                }
                // MonetDbConfig.MigrateFromPrevious returns its own instance on every path, so the
                // cast holds even when the V51 nested config has another type.
                AnalysisDBConfig = (MonetDbConfig)new MonetDbConfig().MigrateFromPrevious(mdbCs.AnalysisDBConfig, root);

                Name = mdbCs.Name;

                Urls = mdbCs.Urls;
                WorkingDirectory = mdbCs.WorkingDirectory;
                Assembly = mdbCs.Assembly;
                DependsOn = mdbCs.DependsOn?.ToList();

                // The three flat V51 heartbeat values become one object, kept only when it differs
                // from its defaults.
                var obj = new AkkaHeartbeatConfig(mdbCs.HeartbeatInterval, mdbCs.AcceptableHeartbeatPause, mdbCs.Threshold);
                AkkaHeartbeat = obj.NeedSerialize(root) ? obj : null;

                return this;
            }

            return this;
        }

        /// <summary>
        /// Assignments after FillObject override what it set. Each default-equal value, including a
        /// default nested database config, becomes null.
        /// </summary>
        public override IConfigNode Simplize(IConfigNode root)
        {
            var node = new MonetDBClusterServer();
            FillObject(root, node);

            node.Name = string.Equals(Name, DefaultName) ? null : Name;
            node.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory)
                ? null
                : WorkingDirectory;
            node.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;
            // HostName is also cleared when Utils.EqualToClusterNodeIp matches it to the cluster
            // node address in root.
            node.HostName = string.Equals(HostName, DefaultHostName) || Utils.EqualToClusterNodeIp(HostName, root) ? null : HostName;
            // For example, 51999 becomes null and 52000 is kept. A null Port also stays null.
            node.Port = Port == DefaultPort ? null : Port;
            node.SeedNodes = MonetDBClusterBootstrap.SeedNodesNeedSerialize(SeedNodes) ? SeedNodes : null;
            node.AnalysisDBConfig = AnalysisDBConfig.NeedSerialize(root)
                ? (MonetDbConfig)AnalysisDBConfig.Simplize(root)
                : null;
            node.AkkaHeartbeat = AkkaHeartbeat != null && AkkaHeartbeat.NeedSerialize(root)
                ? (AkkaHeartbeatConfig)AkkaHeartbeat.Simplize(root)
                : null;
            node.UrlPort = string.Equals(UrlPort, DefaultUrlPort) ? null : UrlPort;

            return node;
        }

        protected override bool DependsOnNeedSerialize()
        {
            return false;
        }

        /// <summary>
        /// Keys go under MonetDbCluster:Server:MonetDbServerConfig. The casts require root to be a
        /// SystemConfig.
        /// </summary>
        protected override void MakeEnvironments(IConfigNode root)
        {
            base.MakeEnvironments(root);

            var globalSettings = ((SystemConfig) root).GlobalSettings;
            var clusterHost = ((SystemConfig) root).Cluster.Host;

            _environmentVariables["MonetDbCluster:Server:MonetDbServerConfig:LogLevel"] =
            Utils.ConvertToAkkaLogLevel(LogLevel?.Default ?? globalSettings.LogLevel.Default);
            // A null HostName falls back to the cluster host.
            _environmentVariables["MonetDbCluster:Server:MonetDbServerConfig:HostName"] = HostName ?? clusterHost;
            _environmentVariables["MonetDbCluster:Server:MonetDbServerConfig:Port"] = Port.Value.ToString();

            // Uses the global seed list when none is set, and writes one indexed key per entry.
            var seeds = SeedNodes ?? globalSettings.AnalysisDBSeedNodes;
            for (var i = 0; i < seeds.Count; i++)
            {
                _environmentVariables[$"MonetDbCluster:Server:MonetDbServerConfig:SeedNodes:{i}"] = seeds[i];
            }

            // A null AnalysisDBConfig skips every database key; for example, a simplized copy
            // holds null when its config was default.
            if (AnalysisDBConfig != null)
            {
                var defaultConnectionString = MonetDbConfig.GetConnectionString(clusterHost);

                _environmentVariables["MonetDbCluster:Server:MonetDbServerConfig:MonetDbPath"] = AnalysisDBConfig.Path;
                _environmentVariables["MonetDbCluster:Server:MonetDbServerConfig:MonetDbArgs"] =
                    AnalysisDBConfig.Arguments;
                // Keeps the configured string unless it is empty or equals DefaultConnString,
                // which is built for 127.0.0.1. An untouched config therefore yields the same
                // string with the cluster host.
                _environmentVariables["MonetDbCluster:Server:MonetDbServerConfig:MonetDbConnectionString"] =
                    !string.Equals(AnalysisDBConfig.ConnectionString, MonetDbConfig.DefaultConnString)
                    && !string.IsNullOrEmpty(AnalysisDBConfig.ConnectionString)
                        ? AnalysisDBConfig.ConnectionString
                        : defaultConnectionString;
                if (AnalysisDBConfig.MaintenanceConfig != null)
                {
                    // Each maintenance pair gets its key prefixed. A pair with key K ends up under
                    // MaintenanceConfig:K.
                    foreach (var pair in AnalysisDBConfig.MaintenanceConfig.GenerateEnvironmentVariables())
                    {
                        _environmentVariables["MonetDbCluster:Server:MonetDbServerConfig:MaintenanceConfig:" + pair.Key] = pair.Value;
                    }
                }
            }

            _environmentVariables["MonetDbCluster:Server:MonetDbServerConfig:HeartbeatInterval"] =
                AkkaHeartbeatConfig.GetHeartbeatInterval(AkkaHeartbeat, null, globalSettings.AkkaHeartbeat).ToString();
            _environmentVariables["MonetDbCluster:Server:MonetDbServerConfig:AcceptableHeartbeatPause"] =
                AkkaHeartbeatConfig.GetHeartbeatAcceptablePause(AkkaHeartbeat, null, globalSettings.AkkaHeartbeat).ToString();
            _environmentVariables["MonetDbCluster:Server:MonetDbServerConfig:Threshold"] =
                AkkaHeartbeatConfig.GetHeartbeatThreshold(AkkaHeartbeat, null, globalSettings.AkkaHeartbeat).ToString();
        }
    }
}
