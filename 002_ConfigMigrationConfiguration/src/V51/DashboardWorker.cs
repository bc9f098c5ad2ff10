/*
 * Describes the dashboard worker service: the defaults it starts with, how it trims itself for
 * saving, how it is built from the previous settings and which environment variables it hands to
 * the worker process. Simplize and NeedSerialize both treat a value equal to its Default constant
 * as unset, so a config that only holds defaults can be left out entirely. MigrateFromPrevious
 * fills an existing instance from the V50 services node, and takes the backend from the V50 Portal
 * when one exists. MakeEnvironments reads the root SystemConfig for the server port and the global
 * scheduler settings, so it needs a fully migrated root.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using ConfigMigration.Configuration.V50;
using DashboardWorkerSchedulerConfig = ConfigMigration.Configuration.V51.DashboardWorkerSchedulerConfig;

namespace ConfigMigration.Configuration.V51
{
    /// <summary>
    /// Service node for the dashboard worker; each property starts at its Default constant so a new
    /// instance matches an empty config section.
    /// </summary>
    public class DashboardWorker : Service
    {
        public const string DefaultName = "Dashboard Worker";
        public const string DefaultPort = "51984";
        /// <summary>
        /// A null default means Urls counts as unset, and NeedSerialize accepts null or empty as
        /// the default.
        /// </summary>
        internal const string DefaultUrls = null;
        public const string DefaultWorkingDirectory = "DashboardWorker";
        public const string DefaultAssembly = "Belrovan.Dashboards.Worker.dll";
        internal const string DefaultDisplayName = "dashboard-worker";
        private const int DefaultWriteFileBufferSize = 8388608;

        [DefaultValue(DefaultName)]
        public override string Name { get; set; } = DefaultName;

        [DefaultValue(DefaultUrls)]
        public override string Urls { get; set; } = DefaultUrls;

        [DefaultValue(DefaultWorkingDirectory)]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;

        [DefaultValue(DefaultAssembly)]
        public override string Assembly { get; set; } = DefaultAssembly;

        [DefaultValue(DefaultDisplayName)]
        public string DisplayName { get; set; } = DefaultDisplayName;
        /// <summary>
        /// By default the worker depends only on the Server service, which is exactly the case
        /// DependsOnNeedSerialize treats as not worth writing.
        /// </summary>
        public override List<string> DependsOn { get; set; } = new List<string> { nameof(Server) };
        public WorkerBackend WorkerBackend { get; set; } = new WorkerBackend();

        [DefaultValue(DefaultWriteFileBufferSize)]
        public int? WriteFileBufferSize { get; set; } = DefaultWriteFileBufferSize;

        public DashboardWorkerSchedulerConfig SchedulerConfig { get; set; }  = new DashboardWorkerSchedulerConfig();

        public string ChromeExecutablePath { get; set; } = DefaultChromeExecutablePath;

        /// <summary>
        /// Static field, evaluated once per process: Unix gets a fixed /opt path, any other
        /// platform probes the two usual Windows install folders.
        /// </summary>
        private static string DefaultChromeExecutablePath = Environment.OSVersion.Platform == PlatformID.Unix
            ? Path.Combine("/opt", "google", "chrome", "chrome")
            : GetChromeDefatultPath();


        /// <summary>
        /// Returns the first candidate that exists on disk; when neither exists it still returns
        /// the x86 path, so the result is never null.
        /// </summary>
        private static string GetChromeDefatultPath()
        {
            var defaultPathes = new[]
            {
                Path.Combine("C:\\Program Files (x86)", "Google", "Chrome", "Application", "chrome.exe"),
                Path.Combine("C:\\Program Files", "Google", "Chrome", "Application", "chrome.exe")
            };

            // FirstOrDefault yields null when no candidate exists, which the empty check below
            // catches.
            var path = defaultPathes.FirstOrDefault(r => File.Exists(r));

            if (!string.IsNullOrEmpty(path))
            {
                return path;
            }

            return defaultPathes[0];
        }

        /// <summary>
        /// True unless DependsOn is exactly one entry equal to "Server" ignoring case, and also
        /// true whenever ChromeExecutablePath differs from the platform default, so a custom Chrome
        /// path forces DependsOn to be written.
        /// </summary>
        protected override bool DependsOnNeedSerialize()
        {
            return DependsOn == null || 1 != DependsOn.Count || !string.Equals(DependsOn[0], nameof(Server), StringComparison.OrdinalIgnoreCase) ||!string.Equals(ChromeExecutablePath, DefaultChromeExecutablePath);
        }

        /// <summary>
        /// Builds a new instance that keeps only non-default values: each default is replaced by
        /// null so it is left out on save, while Urls and ChromeExecutablePath are always copied as
        /// they stand.
        /// </summary>
        public override IConfigNode Simplize(IConfigNode root)
        {
            var serivce = new DashboardWorker();
            FillObject(root, serivce);

            serivce.Name = string.Equals(Name, DefaultName) ? null : Name;
            serivce.Urls = Urls;
            serivce.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : WorkingDirectory;
            serivce.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;
            serivce.DisplayName = string.Equals(DisplayName, DefaultDisplayName) ? null : DisplayName;
            serivce.Disabled = Disabled == false ? null : Disabled;
            // ToList gives the trimmed node its own list instead of sharing this instance's list.
            serivce.DependsOn = DependsOnNeedSerialize() ? DependsOn?.ToList() : null;
            serivce.WorkerBackend = WorkerBackend.NeedSerialize(root) ? (WorkerBackend)WorkerBackend.Simplize(root) : null;
            serivce.WriteFileBufferSize = WriteFileBufferSize == DefaultWriteFileBufferSize ? null : WriteFileBufferSize;
            serivce.ChromeExecutablePath = ChromeExecutablePath;
            // Nested nodes are simplified only when they report something worth writing; otherwise
            // they become null.
            serivce.SchedulerConfig = SchedulerConfig != null && SchedulerConfig.NeedSerialize(root) ? (DashboardWorkerSchedulerConfig)SchedulerConfig.Simplize(root) : null;

            return serivce;
        }

        /// <summary>
        /// Returns true as soon as any own field differs from its default; when all of them match,
        /// the answer depends only on the scheduler settings.
        /// </summary>
        public override bool NeedSerialize(IConfigNode root)
        {
            if (base.NeedSerialize(root) == false
                && string.Equals(Name, DefaultName)
                && string.IsNullOrEmpty(Urls)
                && string.Equals(WorkingDirectory, DefaultWorkingDirectory)
                && string.Equals(Assembly, DefaultAssembly)
                && string.Equals(DisplayName, DefaultDisplayName)
                && string.Equals(ChromeExecutablePath, null)
                && WriteFileBufferSize == DefaultWriteFileBufferSize
                && Disabled == false
                && DependsOnNeedSerialize() == false
                && WorkerBackend.NeedSerialize(root) == false)
            {
                // SchedulerConfig is not null-checked here, so it must be set when every other
                // field is at its default.
                return SchedulerConfig.NeedSerialize(root);
            }
            return true;
        }

        /// <summary>
        /// Returns this instance filled from the V50 services node, or null when that node is not a
        /// V50.Services or holds no DashboardWorker.
        /// </summary>
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V50.Services v5Services
                && v5Services.DashboardWorker != null)
            {
                var node = v5Services.DashboardWorker;
                base.MigrateFromPrevious(node, root);
                Name = node.Name;
                Urls = node.Urls;
                WorkingDirectory = node.WorkingDirectory;
                Assembly = node.Assembly;
                DisplayName = node.DisplayName;
                Disabled = node.Disabled;
                DependsOn = node.DependsOn;
                WriteFileBufferSize = node.WriteFileBufferSize;
                ChromeExecutablePath = node.ChromeExecutablePath;
                // The scheduler section is built from a null previous node, so it starts from what
                // the base migration yields for no input.
                SchedulerConfig = (DashboardWorkerSchedulerConfig)(new DashboardWorkerSchedulerConfig()).MigrateFromPrevious(null, root);
                var portal = v5Services.Portal;
                // A V50 Portal, when present, is the source of the backend settings; otherwise the
                // worker's own V50 WorkerBackend is used.
                WorkerBackend = portal != null ? (WorkerBackend)new WorkerBackend().MigrateFromPrevious(portal, root) : (WorkerBackend)new WorkerBackend().MigrateFromPrevious(node.WorkerBackend, root);
                return this;
            }
            return null;
        }
        protected override void MakeEnvironments(IConfigNode root)
        {
            base.MakeEnvironments(root);

            // Fallback port used when the server has no Urls or its first URL carries no port.
            var serverPort = 51980.ToString();

            var server = ((SystemConfig)root).Services.Server;
            if (server != null && !string.IsNullOrEmpty(server.Urls))
            {
                var urlParts = server.Urls.Split(',')[0].Split(':');
                if (urlParts.Length > 2)
                {
                    serverPort = urlParts[2];
                }
            }

            if (WorkerBackend != null)
            {
                // An explicit backend ServerUrl wins; otherwise the worker talks to the local
                // server on the port found above.
                _environmentVariables["Backend:ServerUrl"] = string.IsNullOrEmpty(WorkerBackend.ServerUrl) ? "http://localhost:" + serverPort : WorkerBackend.ServerUrl;
            }
            else
            {
                _environmentVariables["Backend:ServerUrl"] = "http://localhost:" + serverPort;
            }

            _environmentVariables["Server:DisplayName"] = DisplayName;
            // A null WriteFileBufferSize becomes an empty string here, since a null nullable int
            // formats as empty.
            _environmentVariables["WriteFileBufferSize"] = WriteFileBufferSize.ToString();
            _environmentVariables["ChromeExecutablePath"] = ChromeExecutablePath;

            _environmentVariables["WorkerConfig:LogLevel"] = Utils.ConvertToAkkaLogLevel(LogLevel?.Default);
            _environmentVariables["WorkerConfig:LocalHost"] = SchedulerConfig.LocalHost;
            // LocalPort, ServerPort, HeartbeatInterval, AcceptableHeartbeatPause and Threshold are
            // read through .Value and must be set, or these lines throw InvalidOperationException.
            _environmentVariables["WorkerConfig:LocalPort"] = SchedulerConfig.LocalPort.Value.ToString();

            var globalScheduler = ((SystemConfig) root).GlobalSettings.SchedulerConfig;
            // The global host name is used only when it is non-empty and not "localhost";
            // otherwise the worker's own ServerHost is kept.
            _environmentVariables["WorkerConfig:ServerHost"] = !string.IsNullOrEmpty(globalScheduler?.HostName) && !globalScheduler.HostName.Equals("localhost") ? globalScheduler.HostName : SchedulerConfig.ServerHost;
            // Each global value overrides the worker's only when it is set and differs from the
            // listed number: a global Port of 51991 keeps the worker's ServerPort, while a global
            // Port of 52000 is used as is.
            _environmentVariables["WorkerConfig:ServerPort"] = (globalScheduler == null || !globalScheduler.Port.HasValue || globalScheduler.Port.Value == 51991) ? SchedulerConfig.ServerPort.Value.ToString() : globalScheduler.Port.Value.ToString();
            _environmentVariables["WorkerConfig:HeartbeatInterval"] = (globalScheduler == null || !globalScheduler.HeartbeatInterval.HasValue || globalScheduler.HeartbeatInterval.Value == 3) ? SchedulerConfig.HeartbeatInterval.Value.ToString() : globalScheduler.HeartbeatInterval.Value.ToString();
            _environmentVariables["WorkerConfig:AcceptableHeartbeatPause"] = (globalScheduler == null || !globalScheduler.AcceptableHeartbeatPause.HasValue || globalScheduler.AcceptableHeartbeatPause.Value == 10) ? SchedulerConfig.AcceptableHeartbeatPause.Value.ToString() : globalScheduler.AcceptableHeartbeatPause.Value.ToString();
            _environmentVariables["WorkerConfig:Threshold"] = (globalScheduler == null || !globalScheduler.Threshold.HasValue|| globalScheduler.Threshold.Value == 12f) ? SchedulerConfig.Threshold.Value.ToString() : globalScheduler.Threshold.Value.ToString();

            if (SchedulerConfig.Identities != null)
            {
                for (int i = 0; i < SchedulerConfig.Identities.Count; i++)
                {
                    // Identities become indexed keys, so ["dashboard", "x"] yields
                    // WorkerConfig:Identities:0 and WorkerConfig:Identities:1.
                    _environmentVariables[$"WorkerConfig:Identities:{i}"] = SchedulerConfig.Identities[i];
                }
            }
        }
    }

    /// <summary>
    /// Scheduler settings for the dashboard worker, whose defaults are local port 51994 and the
    /// single identity "dashboard".
    /// </summary>
    public class DashboardWorkerSchedulerConfig : WorkerSchedulerConfig
    {
        protected override int DefaultLocalPort => PORT;

        protected override List<string> DefaultIdentities => new List<string> { DASHBOARD };

        private const int PORT = 51994;
        private const string DASHBOARD = "dashboard";

        public DashboardWorkerSchedulerConfig()
        {
        }

        /// <summary>
        /// Copies seven shared settings from a base scheduler node; LocalPort and Identities are
        /// not copied and keep whatever this new instance starts with.
        /// </summary>
        public DashboardWorkerSchedulerConfig(SchedulerConfigBase bb)
        {
            AcceptableHeartbeatPause = bb.AcceptableHeartbeatPause;
            HeartbeatInterval = bb.HeartbeatInterval;
            LocalHost = bb.LocalHost;
            Mode = bb.Mode;
            Threshold = bb.Threshold;
            ServerHost = bb.ServerHost;
            ServerPort = bb.ServerPort;
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Wraps the base migration result so the caller gets this derived type, which the cast
            // in DashboardWorker.MigrateFromPrevious relies on.
            return new DashboardWorkerSchedulerConfig((SchedulerConfigBase)base.MigrateFromPrevious(prevNode, root));
        }

        public override IConfigNode Simplize(IConfigNode root)
        {
            // Starts from the base trimmed copy, then drops LocalPort when it is null or 51994 and
            // drops Identities when IdentitiesNeedSerialize says they hold nothing to write.
            var config = new DashboardWorkerSchedulerConfig((SchedulerConfigBase)base.Simplize(root))
            {
                LocalPort = ( LocalPort == null || LocalPort.Value == DefaultLocalPort) ? null : LocalPort,
                Identities = IdentitiesNeedSerialize() ? Identities : null,
            };
            return config;
        }
    }
}
