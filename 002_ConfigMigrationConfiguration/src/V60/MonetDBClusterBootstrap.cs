/*
 * Holds the V60 settings of the cluster bootstrap service and carries them through four steps.
 * MigrateFromPrevious fills the node from a V51 node. NeedSerialize reports whether any value
 * differs from its Default constant. Simplize builds a fresh copy in which default-equal values
 * become null. MakeEnvironments turns the values into environment variables for the hosted
 * process, falling back to the root SystemConfig wherever a value is null. The static
 * SeedNodesNeedSerialize is also called by MonetDBClusterServer and
 * MonetDbClusterClientConfigBase, so a change to its rule changes all three.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ConfigMigration.Configuration.V60
{
    /// <summary>
    /// Builds on Service, whose NeedSerialize, FillObject, MakeEnvironments and
    /// _environmentVariables the overrides below call or fill.
    /// </summary>
    public class MonetDBClusterBootstrap : Service
    {
        public const string DefaultName = "AnalysisDBPrimaryNode";
        public const string DefaultWorkingDirectory = "AnalysisDBPrimaryNode";
        public const string DefaultAssembly = "Belrovan.MonetDb.Cluster.Bootstrap.Host.dll";
        /// <summary>
        /// A null default means that an untouched Urls passes string.Equals(null, null) and counts
        /// as default.
        /// </summary>
        public const string DefaultUrl = null;
        public const string DefaultUrlPort = "51996";
        /// <summary>
        /// When HostName stays null, MakeEnvironments writes the cluster host instead.
        /// </summary>
        public const string DefaultHostName = null;
        public const string DefaultPort = "51997";
        public const string DefaultAutoDownUnreachable = "10s";
        /// <summary>
        /// Both seed constants count as defaults. A list that reduces to a single one of them is
        /// treated as unchanged by SeedNodesNeedSerialize.
        /// </summary>
        public const string DefaultSeedNode1 = "akka.tcp://MonetDbCluster@127.0.0.1:51997";
        public const string DefaultSeedNode2 = "akka.tcp://MonetDbCluster@localhost:51997";

        [System.ComponentModel.DefaultValue(DefaultHostName)]
        public string HostName { get; set; }

        /// <summary>
        /// Has no initializer, so it stays null unless it is set. MakeEnvironments then uses
        /// globalSettings.AnalysisDBSeedNodes.
        /// </summary>
        public List<string> SeedNodes { get; set; }

        [System.ComponentModel.DefaultValue(DefaultPort)]
        public string Port { get; set; } = DefaultPort;

        [System.ComponentModel.DefaultValue(DefaultAutoDownUnreachable)]
        public string AutoDownUnreachable { get; set; } = DefaultAutoDownUnreachable;

        [System.ComponentModel.DefaultValue(DefaultName)]
        public override string Name { get; set; } = DefaultName;

        [System.ComponentModel.DefaultValue(DefaultUrl)]
        public override string Urls { get; set; } = DefaultUrl;

        [System.ComponentModel.DefaultValue(DefaultWorkingDirectory)]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;

        [System.ComponentModel.DefaultValue(DefaultAssembly)]
        public override string Assembly { get; set; } = DefaultAssembly;


        [System.ComponentModel.DefaultValue(DefaultUrlPort)]
        public override string UrlPort { get; set; } = DefaultUrlPort;

        [System.ComponentModel.DefaultValue(null)]
        public override List<string> DependsOn { get; set; }

        /// <summary>
        /// A null value means the heartbeat values come only from the global heartbeat settings.
        /// </summary>
        public AkkaHeartbeatConfig AkkaHeartbeat { get; set; }


        /// <summary>
        /// 迁移过程只迁移改变的数据（指根据旧版本数据生成新版本数据时将默认值清除了）
        /// </summary>
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Any other node type leaves this instance as constructed, with all defaults, and
            // returns it.
            if (prevNode is ConfigMigration.Configuration.V51.MonetDBClusterBootstrap mdbCbs)
            {
                HostName = mdbCbs.HostName;

                // ToString turns the V51 port into text, and the null-conditional keeps a missing
                // V51 port as null instead of throwing.
                Port = mdbCbs.Port?.ToString();
                // The V51 list is taken only if at least one entry differs from DefaultSeedNode2,
                // ignoring case. A null list, an empty list, or a list holding only that address
                // leaves SeedNodes null. The assignment shares the V51 list rather than copying
                // it.
                if (mdbCbs.SeedNodes != null
                    && mdbCbs.SeedNodes.Any(s => !string.Equals(s, DefaultSeedNode2, StringComparison.OrdinalIgnoreCase)))
                {
                    SeedNodes = mdbCbs.SeedNodes;
                }

                AutoDownUnreachable = mdbCbs.AutoDownUnreachable;

                Name = mdbCbs.Name;

                Urls = mdbCbs.Urls;
                WorkingDirectory = mdbCbs.WorkingDirectory;
                Assembly = mdbCbs.Assembly;
                // ToList makes a separate list, so later edits do not reach the V51 node.
                DependsOn = mdbCbs.DependsOn?.ToList();

                // The three flat V51 heartbeat fields are grouped into one object, which is kept
                // only when it differs from its own defaults.
                var obj = new AkkaHeartbeatConfig(mdbCbs.HeartbeatInterval, mdbCbs.AcceptableHeartbeatPause, mdbCbs.Threshold);
                AkkaHeartbeat = obj.NeedSerialize(root) ? obj : null;

                return this;
            }

            return this;
        }

        /// <summary>
        /// Blank entries are dropped, the rest are trimmed, and duplicates are merged ignoring
        /// case. For example, two copies of DefaultSeedNode1 that differ only in case and
        /// surrounding spaces collapse to one entry and give false. DefaultSeedNode1 together with
        /// DefaultSeedNode2 leaves two entries and gives true. A null list gives false.
        /// </summary>
        public static bool SeedNodesNeedSerialize(IList<string> seedNodes)
        {
            if (seedNodes == null)
            {
                return false;
            }

            var al = seedNodes.Where(s => !string.IsNullOrWhiteSpace(s))
                .Select(s => s.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            // && binds tighter than ||, so the two default checks apply only when exactly one
            // entry remains.
            return al.Count > 1
                   || al.Count == 1
                   && !string.Equals(al[0], DefaultSeedNode1, StringComparison.OrdinalIgnoreCase)
                   && !string.Equals(al[0], DefaultSeedNode2, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Comparisons are ordinal, so a value that differs from its default only in letter case
        /// still counts as changed.
        /// </summary>
        public override bool NeedSerialize(IConfigNode root)
        {
            return base.NeedSerialize(root)
                   || !string.Equals(Name, DefaultName)
                   || !string.Equals(Urls, DefaultUrl)
                   || !string.Equals(WorkingDirectory, DefaultWorkingDirectory)
                   || !string.Equals(Assembly, DefaultAssembly)
                   || !string.Equals(HostName, DefaultHostName)
                   || SeedNodesNeedSerialize(SeedNodes)
                   || !string.Equals(Port, DefaultPort)
                   || !string.Equals(AutoDownUnreachable, DefaultAutoDownUnreachable)
                   || AkkaHeartbeat != null && AkkaHeartbeat.NeedSerialize(root);
        }


        /// <summary>
        /// FillObject runs first, and every assignment after it overwrites what it set. Values
        /// equal to their defaults become null so they can be left out.
        /// </summary>
        public override IConfigNode Simplize(IConfigNode root)
        {
            var node = new MonetDBClusterBootstrap();
            FillObject(root, node);

            node.Name = string.Equals(Name, DefaultName) ? null : Name;
            node.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory)
                ? null
                : WorkingDirectory;
            node.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;
            // HostName is also dropped when Utils.EqualToClusterNodeIp matches it against the
            // root.
            node.HostName = string.Equals(HostName, DefaultHostName) || Utils.EqualToClusterNodeIp(HostName, root) ? null : HostName;
            node.Port = string.Equals(Port, DefaultPort) ? null : Port;
            // A list that passes the check is kept as it is, including blank or duplicate entries.
            node.SeedNodes = SeedNodesNeedSerialize(SeedNodes) ? SeedNodes : null;
            node.AutoDownUnreachable = string.Equals(AutoDownUnreachable, DefaultAutoDownUnreachable)
                ? null
                : AutoDownUnreachable;
            // A non-default heartbeat is simplized in turn, so only its own changed values remain.
            node.AkkaHeartbeat = AkkaHeartbeat != null && AkkaHeartbeat.NeedSerialize(root)
                ? (AkkaHeartbeatConfig) AkkaHeartbeat.Simplize(root)
                : null;
            node.UrlPort = string.Equals(UrlPort, DefaultUrlPort) ? null : UrlPort;

            return node;
        }

        /// <summary>
        /// Reports DependsOn as never needing to be written for this service.
        /// </summary>
        protected override bool DependsOnNeedSerialize()
        {
            return false;
        }

        /// <summary>
        /// The base variables are written first. The casts require root to be a SystemConfig; any
        /// other IConfigNode throws InvalidCastException.
        /// </summary>
        protected override void MakeEnvironments(IConfigNode root)
        {
            base.MakeEnvironments(root);

            var globalSettings = ((SystemConfig) root).GlobalSettings;
            var clusterHost = ((SystemConfig) root).Cluster.Host;

            // The service's own LogLevel.Default wins when LogLevel is set; otherwise the global
            // default is converted.
            _environmentVariables["MonetDbCluster:Bootstrap:MonetDbBootstrapConfig:LogLevel"] =
            Utils.ConvertToAkkaLogLevel(LogLevel?.Default ?? globalSettings.LogLevel.Default);
            _environmentVariables["MonetDbCluster:Bootstrap:MonetDbBootstrapConfig:HostName"] = HostName ?? clusterHost;
            _environmentVariables["MonetDbCluster:Bootstrap:MonetDbBootstrapConfig:Port"] = Port;
            _environmentVariables["MonetDbCluster:Bootstrap:MonetDbBootstrapConfig:AutoDownUnreachable"] = AutoDownUnreachable;

            // Each seed gets its own indexed key. Two seeds give keys ending in SeedNodes:0 and
            // SeedNodes:1.
            var seeds = SeedNodes ?? globalSettings.AnalysisDBSeedNodes;
            for (var i = 0; i < seeds.Count; i++)
            {
                _environmentVariables[$"MonetDbCluster:Bootstrap:MonetDbBootstrapConfig:SeedNodes:{i}"] = seeds[i];
            }

            // Each heartbeat value is resolved by an AkkaHeartbeatConfig helper from this node's
            // AkkaHeartbeat and the global heartbeat settings, then written as text.
            _environmentVariables["MonetDbCluster:Bootstrap:MonetDbBootstrapConfig:HeartbeatInterval"] =
                AkkaHeartbeatConfig.GetHeartbeatInterval(AkkaHeartbeat, null, globalSettings.AkkaHeartbeat).ToString();
            _environmentVariables["MonetDbCluster:Bootstrap:MonetDbBootstrapConfig:AcceptableHeartbeatPause"] =
                AkkaHeartbeatConfig.GetHeartbeatAcceptablePause(AkkaHeartbeat, null, globalSettings.AkkaHeartbeat).ToString();
            _environmentVariables["MonetDbCluster:Bootstrap:MonetDbBootstrapConfig:Threshold"] =
                AkkaHeartbeatConfig.GetHeartbeatThreshold(AkkaHeartbeat, null, globalSettings.AkkaHeartbeat).ToString();
        }
    }
}
