/*
 * Describes the dashboard worker process: its identity, its dependency on Server, its file buffer
 * size, its browser executable path, and its backend and scheduler settings. MigrateFromPrevious
 * copies a V51 DashboardWorker field by field and migrates its nested scheduler and backend nodes.
 * NeedSerialize and Simplize compare the same values against their defaults, so only changes reach
 * the written config. MakeEnvironments turns the settings into the process's environment
 * variables, falling back to the root SystemConfig's global settings and cluster host.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using CurrentVersion = ConfigMigration.Configuration.V51;

namespace ConfigMigration.Configuration.V60
{
    public class DashboardWorker : Service
    {
        public const string DefaultName = "Dashboard Worker";
        [DefaultValue(DefaultName)]
        public override string Name { get; set; } = DefaultName;

        public const string DefaultPort = "51984";
        [DefaultValue(DefaultPort)]
        public override string UrlPort { get; set; } = DefaultPort;

        [DefaultValue("")]
        public override string Urls { get; set; } = DefaultUrls;

        public const string DefaultWorkingDirectory = "DashboardWorker";
        [DefaultValue(DefaultWorkingDirectory)]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;

        public const string DefaultAssembly = "Belrovan.Dashboards.Worker.dll";
        [DefaultValue(DefaultAssembly)]
        public override string Assembly { get; set; } = DefaultAssembly;

        internal const string DefaultDisplayName = "dashboard-worker";
        [DefaultValue(DefaultDisplayName)]
        public string DisplayName { get; set; } = DefaultDisplayName;

        /// <summary>
        /// The default is a single entry, Server, and DependsOnNeedSerialize treats exactly that
        /// list, ignoring case, as unchanged.
        /// </summary>
        public override List<string> DependsOn { get; set; } = new List<string> {
            "Server"
        };

        private const int DefaultWriteFileBufferSize = 8388608;
        [DefaultValue(DefaultWriteFileBufferSize)]
        public int? WriteFileBufferSize { get; set; } = DefaultWriteFileBufferSize;

        internal const string DefaultUrls = null;

        public WorkerBackend WorkerBackend { get; set; }

        public DashboardWorkerSchedulerConfig SchedulerConfig { get; set; }

        /// <summary>
        /// Computed once, when the class is first used. On Unix it is a fixed path under /opt;
        /// elsewhere it comes from GetChromeDefatultPath, which checks the disk. The default can
        /// therefore differ between machines, and a path equal to it counts as unchanged in
        /// NeedSerialize and Simplize.
        /// </summary>
        static string DefaultChromeExecutablePath = Environment.OSVersion.Platform == PlatformID.Unix ? 
            Path.Combine("/opt", "google", "chrome", "chrome") : GetChromeDefatultPath();

        public string ChromeExecutablePath { get; set; } = DefaultChromeExecutablePath;

        /// <summary>
        /// Returns the first of the two install paths that exists, trying the Program Files (x86)
        /// folder first. If neither exists it still returns the first path, so the result is never
        /// null.
        /// </summary>
        private static string GetChromeDefatultPath()
        {
            var paths = new string[] {
                Path.Combine(@"C:\Program Files (x86)","Google","Chrome","Application","chrome.exe"),
                Path.Combine(@"C:\Program Files","Google","Chrome","Application","chrome.exe")
            };
            var path = paths.FirstOrDefault(r => File.Exists(r));
            if (!string.IsNullOrEmpty(path))
            {
                return path;
            }
            return paths[0];
        }

        protected override bool DependsOnNeedSerialize()
        {
            // Returns true, meaning DependsOn must be written, when the list is null, has other
            // than one entry, or its entry is not Server ignoring case. A null list therefore
            // counts as a change, and Simplize writes it as null.
            return
             this.DependsOn == null
             || this.DependsOn.Count != 1
             || !string.Equals(this.DependsOn[0], "Server", StringComparison.OrdinalIgnoreCase);
        }

        public override IConfigNode Simplize(IConfigNode root)
        {
            var result = new DashboardWorker();

            // base.FillObject runs first, so the assignments below decide the fields they set.
            base.FillObject(root, result);

            result.Name = string.Equals(this.Name, DefaultName) ? null : this.Name;
            result.WorkingDirectory = string.Equals(this.WorkingDirectory, DefaultWorkingDirectory) ? null : this.WorkingDirectory;
            result.Assembly = string.Equals(this.Assembly, DefaultAssembly) ? null : this.Assembly;
            result.DisplayName = string.Equals(this.DisplayName, DefaultDisplayName) ? null : this.DisplayName;
            result.Disabled = this.Disabled == false ? null : this.Disabled;
            result.DependsOn = this.DependsOnNeedSerialize() ? this.DependsOn?.ToList() : null;
            // Nested nodes are simplified only when they report something to write; otherwise the
            // result holds null for them.
            result.WorkerBackend = (this.WorkerBackend != null && this.WorkerBackend.NeedSerialize(root)) ? 
                (WorkerBackend)this.WorkerBackend.Simplize(root) : 
                null;
            result.WriteFileBufferSize = this.WriteFileBufferSize == DefaultWriteFileBufferSize ? null : this.WriteFileBufferSize;
            // A blank path, or one equal to the computed default, becomes null; NeedSerialize uses
            // the same test.
            result.ChromeExecutablePath = (!string.IsNullOrWhiteSpace(this.ChromeExecutablePath) && !string.Equals(ChromeExecutablePath, DefaultChromeExecutablePath)) ?
                ChromeExecutablePath : null;
            result.SchedulerConfig = (this.SchedulerConfig != null && this.SchedulerConfig.NeedSerialize(root)) ? 
                (DashboardWorkerSchedulerConfig)this.SchedulerConfig.Simplize(root) : 
                null;
            result.UrlPort = string.Equals(this.UrlPort, DefaultPort) ? null : this.UrlPort;
            return result;
        }

        public override bool NeedSerialize(IConfigNode root)
        {
            // The checks stop at the first difference, running from the base class through plain
            // fields to nested nodes. All but the Urls test have a matching null-out in Simplize.
            if (base.NeedSerialize(root))
            {
                return true;
            }

            // Urls counts as changed only when it is neither null nor empty, so the null
            // initializer and the empty-string attribute default both count as unset.
            if (!string.Equals(this.Name, DefaultName) ||
                !string.IsNullOrEmpty(this.Urls) ||
                !string.Equals(this.UrlPort, DefaultPort) ||
                !string.Equals(this.WorkingDirectory, DefaultWorkingDirectory) ||
                !string.Equals(this.Assembly, DefaultAssembly) ||
                !string.Equals(this.DisplayName, DefaultDisplayName)
                )
            {
                return true;
            }

            if (!string.IsNullOrWhiteSpace(this.ChromeExecutablePath) && !string.Equals(ChromeExecutablePath, DefaultChromeExecutablePath))
            {
                return true;
            }

            if (this.WriteFileBufferSize != DefaultWriteFileBufferSize)
            {
                return true;
            }

            // Disabled is compared with false, so null and true both count as a change.
            if (this.Disabled != false)
            {
                return true;
            }

            if (this.DependsOnNeedSerialize())
            {
                return true;
            }

            if (this.WorkerBackend != null && this.WorkerBackend.NeedSerialize(root))
            {
                return true;
            }

            if (this.SchedulerConfig != null && this.SchedulerConfig.NeedSerialize(root))
            {
                return true;
            }

            return false;
        }


        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Only a V51 DashboardWorker is accepted; any other node, null included, gives null.
            var prev = prevNode as CurrentVersion.DashboardWorker;
            if (prev != null)
            {
                // The base migration runs first, and then this class's fields are overwritten from
                // the previous node, null values included.
                base.MigrateFromPrevious(prev, root);
                Name = prev.Name;
                Urls = prev.Urls;
                WorkingDirectory = prev.WorkingDirectory;
                Assembly = prev.Assembly;
                DisplayName = prev.DisplayName;
                Disabled = prev.Disabled;
                DependsOn = prev.DependsOn;
                WriteFileBufferSize = prev.WriteFileBufferSize;
                ChromeExecutablePath = prev.ChromeExecutablePath;
                // For the scheduler, a previous value that is not a V51
                // DashboardWorkerSchedulerConfig, null included, leaves a default new instance.
                SchedulerConfig = (DashboardWorkerSchedulerConfig)new DashboardWorkerSchedulerConfig().MigrateFromPrevious(prev.SchedulerConfig, root);
                WorkerBackend = (WorkerBackend)new WorkerBackend().MigrateFromPrevious(prev.WorkerBackend, root);
                return this;
            }

            return null;
        }
        protected override void MakeEnvironments(IConfigNode root)
        {
            base.MakeEnvironments(root);
            // The root is cast to SystemConfig, so this method needs the full system configuration
            // as its root.
            var systemConfig = (SystemConfig)root;
            // The worker's own backend URL wins over the global one, and the value is null when
            // neither is set.
            _environmentVariables["Backend:ServerUrl"] = this.WorkerBackend?.ServerUrl ?? systemConfig.GlobalSettings.WorkerBackendConfig?.ServerUrl;
            _environmentVariables["Server:DisplayName"] = this.DisplayName;
            // ToString on a nullable int with no value gives an empty string.
            _environmentVariables["WriteFileBufferSize"] = this.WriteFileBufferSize.ToString();
            _environmentVariables["ChromeExecutablePath"] = this.ChromeExecutablePath ?? string.Empty;

            var globalSettings = systemConfig.GlobalSettings;
            var clusterHost = systemConfig.Cluster.Host;
            _environmentVariables["WorkerConfig:LogLevel"] = Utils.ConvertToAkkaLogLevel(this.LogLevel?.Default ?? globalSettings.LogLevel.Default);
            // Host and port values are resolved by SchedulerConfigBase from this worker's
            // scheduler settings, the global scheduler settings and the cluster host. The local
            // port call is passed 51994, DashboardWorkerSchedulerConfig.PORT.
            _environmentVariables["WorkerConfig:ServerHost"] = ConfigMigration.Configuration.V60.SchedulerConfigBase.GetServerHost(this.SchedulerConfig, globalSettings.SchedulerConfig, clusterHost);
            _environmentVariables["WorkerConfig:ServerPort"] = ConfigMigration.Configuration.V60.SchedulerConfigBase.GetServerPort(this.SchedulerConfig, globalSettings.SchedulerConfig).ToString();
            _environmentVariables["WorkerConfig:LocalHost"] = ConfigMigration.Configuration.V60.SchedulerConfigBase.GetLocalHost(this.SchedulerConfig, globalSettings.SchedulerConfig, clusterHost);
            _environmentVariables["WorkerConfig:LocalPort"] = ConfigMigration.Configuration.V60.SchedulerConfigBase.GetLocalPort(this.SchedulerConfig, DashboardWorkerSchedulerConfig.PORT).ToString();
            // Each of the three heartbeat values is resolved from this worker's scheduler
            // heartbeat, the global scheduler heartbeat and the global heartbeat, passed in that
            // order.
            _environmentVariables["WorkerConfig:HeartbeatInterval"] = AkkaHeartbeatConfig.GetHeartbeatInterval(this.SchedulerConfig?.AkkaHeartbeat, globalSettings.SchedulerConfig?.AkkaHeartbeat, globalSettings.AkkaHeartbeat).ToString();
            _environmentVariables["WorkerConfig:AcceptableHeartbeatPause"] = AkkaHeartbeatConfig.GetHeartbeatAcceptablePause(this.SchedulerConfig?.AkkaHeartbeat, globalSettings.SchedulerConfig?.AkkaHeartbeat, globalSettings.AkkaHeartbeat).ToString();
            _environmentVariables["WorkerConfig:Threshold"] = AkkaHeartbeatConfig.GetHeartbeatThreshold(this.SchedulerConfig?.AkkaHeartbeat, globalSettings.SchedulerConfig?.AkkaHeartbeat, globalSettings.AkkaHeartbeat).ToString();
            // Without scheduler identities, the single identity dashboard is used. Each entry
            // becomes an indexed key, for example WorkerConfig:Identities:0 = dashboard.
            var identities = this.SchedulerConfig?.Identities ?? new List<string> { "dashboard" };
            for (var i = 0; i < identities.Count; i++)
            {
                _environmentVariables[$"WorkerConfig:Identities:{i}"] = identities[i];
            }
        }
    }
}
