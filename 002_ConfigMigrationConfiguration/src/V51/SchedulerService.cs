/*
 * Defines the V51 scheduler service and the scheduler settings shared by the server and worker
 * nodes, each with defaults, a NeedSerialize test and a Simplize that returns a new node with
 * default values set to null. SchedulerConfigBase holds the common mode, host, port, heartbeat and
 * threshold values. ServerSchedulerConfig adds a local port, and WorkerSchedulerConfig adds a
 * local port and an identity list whose defaults each subclass supplies. The migrations shown for
 * the scheduler service and SchedulerConfigBase do not read the previous version and return
 * default instances. MakeEnvironments writes the service's settings as variables, taking global
 * scheduler values from the root where they differ from the defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V51
{
    /// <summary>
    /// 调度服务
    /// </summary>
    public class SchedulerService : Service
    {
        /// <summary>
        /// These defaults are the initial values and the reference for NeedSerialize, Simplize and
        /// the global overrides in MakeEnvironments.
        /// </summary>
        public new const string DefaultName = "SchedulerService";
        public const string DefaultUrl = "http://localhost:51981";
        public new const string DefaultWorkingDirectory = "SchedulerService";
        public new const string DefaultAssembly = "Belrovan.Scheduler.Service.dll";
        public const string DefaultMode = "OutProcess";
        public const string DefaultHostName = "localhost";
        public const int DefaultPort = 51991;
        public const int DefaultHeartbeatInterval = 3;
        public const int DefaultAcceptableHeartbeatPause = 10;
        public const float DefaultThreshold = 12.0f;

        [DefaultValue(DefaultName)]
        public override string Name { get; set; } = DefaultName;

        [DefaultValue(DefaultUrl)]
        public override string Urls { get; set; } = DefaultUrl;


        [DefaultValue(DefaultWorkingDirectory)]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;

        [DefaultValue(DefaultAssembly)]
        public override string Assembly { get; set; } = DefaultAssembly;

        [DefaultValue(DefaultMode)]
        public string Mode { get; set; } = DefaultMode;

        [DefaultValue(DefaultHostName)]
        public string HostName { get; set; } = DefaultHostName;

        [DefaultValue(DefaultPort)]
        public int? Port { get; set; } = DefaultPort;

        [DefaultValue(DefaultHeartbeatInterval)]
        public int? HeartbeatInterval { get; set; } = DefaultHeartbeatInterval;

        [DefaultValue(DefaultAcceptableHeartbeatPause)]
        public int? AcceptableHeartbeatPause { get; set; } = DefaultAcceptableHeartbeatPause;

        [DefaultValue(DefaultThreshold)]
        public float? Threshold { get; set; } = DefaultThreshold;

        /// <summary>
        /// There are no dependencies by default, and DependsOnNeedSerialize reports false for any
        /// list.
        /// </summary>
        [DefaultValue(null)]
        public override List<string> DependsOn { get; set; }

        /// <summary>
        /// Ignores both arguments and returns a service with every default, so no V50 settings
        /// carry over.
        /// </summary>
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root) => new SchedulerService();

        /// <summary>
        /// True if the base or any field differs from its default; a null number counts as default,
        /// while a null string does not equal its default and counts as changed.
        /// </summary>
        public override bool NeedSerialize(IConfigNode root) => base.NeedSerialize(root) ||
         !string.Equals(Name, DefaultName) ||
         !string.Equals(Urls, DefaultUrl) ||
         !string.Equals(WorkingDirectory, DefaultWorkingDirectory) ||
         !string.Equals(Assembly, DefaultAssembly) ||
         !string.Equals(Mode, DefaultMode) ||
         !string.Equals(HostName, DefaultHostName) ||
         (Port.HasValue && Port.Value != DefaultPort) ||
         (HeartbeatInterval.HasValue && HeartbeatInterval.Value != DefaultHeartbeatInterval) ||
         (AcceptableHeartbeatPause.HasValue && AcceptableHeartbeatPause.Value != DefaultAcceptableHeartbeatPause) ||
         (Threshold.HasValue && Threshold.Value != DefaultThreshold);


        public override IConfigNode Simplize(IConfigNode root)
        {
            var node = new SchedulerService();
            // FillObject fills the new node from root first; the lines below then null each field
            // that equals its default.
            FillObject(root, node);

            node.Name = string.Equals(Name, DefaultName) ? null : this.Name;
            node.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : this.WorkingDirectory;
            node.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : this.Assembly;
            // Mode and HostName are compared ignoring case, and blank values are dropped too, so
            // "outprocess" becomes null.
            node.Mode = (string.IsNullOrWhiteSpace(Mode) || Mode.Equals(DefaultMode, StringComparison.OrdinalIgnoreCase)) ? null : this.Mode;
            node.HostName = (string.IsNullOrWhiteSpace(HostName) || HostName.Equals(DefaultHostName, StringComparison.OrdinalIgnoreCase)) ? null : this.HostName;
            // Numbers are kept only when set and different from the default: Port 51991 becomes
            // null and 52000 stays.
            node.Port = (Port.HasValue && Port.Value != DefaultPort) ? this.Port.Value : null;
            node.HeartbeatInterval = (HeartbeatInterval.HasValue && HeartbeatInterval.Value != DefaultHeartbeatInterval) ? this.HeartbeatInterval.Value : null;
            node.AcceptableHeartbeatPause = (AcceptableHeartbeatPause.HasValue && AcceptableHeartbeatPause.Value != DefaultAcceptableHeartbeatPause) ? this.AcceptableHeartbeatPause.Value : null;
            node.Threshold = (Threshold.HasValue && Threshold.Value != DefaultThreshold) ? this.Threshold.Value : null;


            return node;
        }

        protected override bool DependsOnNeedSerialize() => false;

        protected override void MakeEnvironments(IConfigNode root)
        {
            base.MakeEnvironments(root);

            // The root must be a SystemConfig. Its global scheduler settings may be null, and in
            // that case this service's own values are used throughout.
            var global = ((SystemConfig)root).GlobalSettings.SchedulerConfig;
            _environmentVariables["ScheduleConfig:LogLevel"] = Utils.ConvertToAkkaLogLevel(this.LogLevel?.Default);

            // A string from the global settings wins only when it is non-empty and does not equal
            // the default, ignoring case.
            _environmentVariables["ScheduleConfig:Mode"] = (!string.IsNullOrEmpty(global?.Mode) && !global.Mode.Equals(DefaultMode, StringComparison.OrdinalIgnoreCase)) ? global.Mode : this.Mode;
            _environmentVariables["ScheduleConfig:HostName"] = (!string.IsNullOrEmpty(global?.HostName) && !global.HostName.Equals(DefaultHostName, StringComparison.OrdinalIgnoreCase)) ? global.HostName : this.HostName;
            // Example: a global Port of 52000 gives "52000", while 51991 or no global value gives
            // this service's Port, which is read with .Value and so must be set.
            _environmentVariables["ScheduleConfig:Port"] = (global is null || !global.Port.HasValue || global.Port.Value == DefaultPort) ? this.Port.Value.ToString() : global.Port.Value.ToString();
            _environmentVariables["ScheduleConfig:HeartbeatInterval"] = (global is null || !global.HeartbeatInterval.HasValue || global.HeartbeatInterval.Value == DefaultHeartbeatInterval) ? this.HeartbeatInterval.Value.ToString() : global.HeartbeatInterval.Value.ToString();
            _environmentVariables["ScheduleConfig:AcceptableHeartbeatPause"] = (global is null || !global.AcceptableHeartbeatPause.HasValue || global.AcceptableHeartbeatPause.Value == DefaultAcceptableHeartbeatPause) ? this.AcceptableHeartbeatPause.Value.ToString() : global.AcceptableHeartbeatPause.Value.ToString();
            // Threshold is a float compared for exact equality with 12.0f, and its text uses the
            // current culture's number formatting.
            _environmentVariables["ScheduleConfig:Threshold"] = (global is null || !global.Threshold.HasValue || global.Threshold.Value == DefaultThreshold) ? this.Threshold.Value.ToString() : global.Threshold.Value.ToString();
        }
    }

    /// <summary>
    /// Scheduler values shared by the server and worker configs; each property starts at its
    /// default.
    /// </summary>
    public class SchedulerConfigBase : IConfigNode
    {
        public const string DefaultMode = "OutProcess";
        public const string DefaultLocalHost = "localhost";
        public const string DefaultServerHost = "localhost";
        public const int DefaultServerPort = 51991;
        public const int DefaultHeartbeatInterval = 3;
        public const int DefaultAcceptableHeartbeatPause = 10;
        public const float DefaultThreshold = 12.0f;

        [DefaultValue(DefaultMode)]
        public string Mode { get; set; } = DefaultMode;

        [DefaultValue(DefaultLocalHost)]
        public string LocalHost { get; set; } = DefaultLocalHost;

        [DefaultValue(DefaultServerHost)]
        public string ServerHost { get; set; } = DefaultServerHost;

        [DefaultValue(DefaultServerPort)]
        public int? ServerPort { get; set; } = DefaultServerPort;

        [DefaultValue(DefaultHeartbeatInterval)]
        public int? HeartbeatInterval { get; set; } = DefaultHeartbeatInterval;

        [DefaultValue(DefaultAcceptableHeartbeatPause)]
        public int? AcceptableHeartbeatPause { get; set; } = DefaultAcceptableHeartbeatPause;

        [DefaultValue(DefaultThreshold)]
        public float? Threshold { get; set; } = DefaultThreshold;

        /// <summary>
        /// Ignores prevNode and returns a default instance, which the subclass migrations build on.
        /// </summary>
        public virtual IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root) => new SchedulerConfigBase();

        /// <summary>
        /// True unless every field equals its default. Mode ignores case but the hosts are compared
        /// exactly, so "LocalHost" counts as changed, and null numbers count as default.
        /// </summary>
        public virtual bool NeedSerialize(IConfigNode root) => !(
            string.Equals(Mode, DefaultMode, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(LocalHost, DefaultLocalHost) &&
            string.Equals(ServerHost, DefaultServerHost) &&
            (!ServerPort.HasValue || ServerPort.Value == DefaultServerPort) &&
            (!HeartbeatInterval.HasValue || HeartbeatInterval.Value == DefaultHeartbeatInterval) &&
            (!AcceptableHeartbeatPause.HasValue || AcceptableHeartbeatPause.Value == DefaultAcceptableHeartbeatPause) &&
            (!Threshold.HasValue || Threshold.Value == DefaultThreshold));

        public virtual IConfigNode Simplize(IConfigNode root)
        {
            // Returns a plain SchedulerConfigBase even when called on a subclass, and the
            // overrides copy it into their own type. Blank strings and default values become null,
            // with both host names compared against "localhost" ignoring case.
            var node = new SchedulerConfigBase()
            {
                Mode = (string.IsNullOrWhiteSpace(Mode) || Mode.Equals(DefaultMode, StringComparison.OrdinalIgnoreCase)) ? null : this.Mode,
                LocalHost = (string.IsNullOrWhiteSpace(LocalHost) || LocalHost.Equals(DefaultLocalHost, StringComparison.OrdinalIgnoreCase)) ? null : this.LocalHost,
                ServerHost = (string.IsNullOrWhiteSpace(ServerHost) || ServerHost.Equals(DefaultLocalHost, StringComparison.OrdinalIgnoreCase)) ? null : this.ServerHost,

                ServerPort = (ServerPort.HasValue && ServerPort.Value != DefaultServerPort) ? this.ServerPort.Value : null,
                HeartbeatInterval = (HeartbeatInterval.HasValue && HeartbeatInterval.Value != DefaultHeartbeatInterval) ? this.HeartbeatInterval.Value : null,
                AcceptableHeartbeatPause = (AcceptableHeartbeatPause.HasValue && AcceptableHeartbeatPause.Value != DefaultAcceptableHeartbeatPause) ? this.AcceptableHeartbeatPause.Value : null,
                Threshold = (Threshold.HasValue && Threshold.Value != DefaultThreshold) ? this.Threshold.Value : null
            };
            return node;
        }
    }


    /// <summary>
    /// 调度服务的调度配置
    /// 测试发现服务器端口如果修改会导致服务器内部错误行为，因此服务器端口得固定下来
    /// </summary>
    public class ServerSchedulerConfig : SchedulerConfigBase
    {
        /// <summary>
        /// The local port of the scheduler server; MigrateFromPrevious sets LocalPort to this
        /// value.
        /// </summary>
        public const int DefaultLocalPort = 51990;

        [DefaultValue(DefaultLocalPort)]
        public int? LocalPort { get; set; } = DefaultLocalPort;

        public ServerSchedulerConfig() { }

        /// <summary>
        /// Copies the shared fields except ServerPort, which keeps its initial value of 51991
        /// rather than taking the source's value.
        /// </summary>
        public ServerSchedulerConfig(SchedulerConfigBase source)
        {
            this.AcceptableHeartbeatPause = source.AcceptableHeartbeatPause;
            this.HeartbeatInterval = source.HeartbeatInterval;
            this.LocalHost = source.LocalHost;
            this.Mode = source.Mode;
            this.ServerHost = source.ServerHost;
            this.Threshold = source.Threshold;
        }

        /// <summary>
        /// Wraps the default base node and sets LocalPort to 51990, so migration yields all
        /// defaults.
        /// </summary>
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root) => new ServerSchedulerConfig((SchedulerConfigBase)base.MigrateFromPrevious(prevNode, root))
        {
            LocalPort = DefaultLocalPort,
        };

        /// <summary>
        /// Adds LocalPort to the shared check, with a null port counted as default.
        /// </summary>
        public override bool NeedSerialize(IConfigNode root) => base.NeedSerialize(root) || (LocalPort.HasValue && LocalPort.Value != DefaultLocalPort);

        public override IConfigNode Simplize(IConfigNode root)
        {
            // LocalPort is kept only when set and not 51990; the copy constructor leaves
            // ServerPort at 51991 even where the base pass had set it to null.
            return new ServerSchedulerConfig((SchedulerConfigBase)base.Simplize(root))
            {
                LocalPort = LocalPort.HasValue && LocalPort.Value != DefaultLocalPort ? LocalPort : null
            };
        }
    }

    /// <summary>
    /// 工作节点的调度配置
    /// </summary>
    public abstract class WorkerSchedulerConfig : SchedulerConfigBase
    {
        /// <summary>
        /// The constructor sets it to the subclass default; null is allowed and counts as default
        /// in NeedSerialize.
        /// </summary>
        public int? LocalPort { get; set; }

        public List<string> Identities { get; set; }

        /// <summary>
        /// Supplied by each subclass. The constructor reads these, so an override runs before the
        /// subclass constructor body and must not depend on state set there.
        /// </summary>
        protected abstract int DefaultLocalPort { get; }
        protected abstract List<string> DefaultIdentities { get; }

        protected WorkerSchedulerConfig()
        {
            LocalPort = DefaultLocalPort;
            // Copied into a new list, so later edits to Identities do not alter what
            // DefaultIdentities returned.
            Identities = new List<string>(DefaultIdentities);
        }

        /// <summary>
        /// True when the list is null, has a different count, or holds an item missing from the
        /// defaults, compared case-sensitively. With defaults ["reporting"], ["reporting"] gives
        /// false, while ["Reporting"] or ["reporting", "pdf"] gives true.
        /// </summary>
        public bool IdentitiesNeedSerialize() => Identities == null || Identities.Count != DefaultIdentities.Count || Identities.Any(i => !DefaultIdentities.Contains(i));

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root) => base.MigrateFromPrevious(prevNode, root);

        /// <summary>
        /// Adds LocalPort and the identity check to the shared field check.
        /// </summary>
        public override bool NeedSerialize(IConfigNode root) => base.NeedSerialize(root) || (LocalPort.HasValue && LocalPort.Value != DefaultLocalPort) || IdentitiesNeedSerialize();

        public override IConfigNode Simplize(IConfigNode root)
        {
            // Returns only the shared simplified fields as a SchedulerConfigBase;
            // ReportingWorkerSchedulerConfig wraps that result and adds LocalPort and Identities.
            return base.Simplize(root);
        }
    }
}
