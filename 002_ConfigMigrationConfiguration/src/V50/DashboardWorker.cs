/*
 * Holds the settings for a worker service that starts from its own assembly and working directory,
 * with a default for every setting. Simplize builds a fresh copy in which values equal to their
 * defaults are set to null and the nested WorkerBackend is simplified. NeedSerialize reports
 * whether anything differs from the defaults. MakeEnvironments turns the settings into environment
 * entries and reads the Server service's URL from the root to build the backend address. Migration
 * from a previous node is not supported and yields null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ConfigMigration.Configuration.V50
{
    public class DashboardWorker : Service
    {
        public const string DefaultName = "Dashboard Worker";
        [System.ComponentModel.DefaultValue(DefaultName)]
        public override string Name { get; set; } = DefaultName;
        public const string DefaultPort = "51984";
        internal const string DefaultUrls = "http://localhost:" + DefaultPort;
        [System.ComponentModel.DefaultValue("")]
        public override string Urls { get; set; } = DefaultUrls;
        public const string DefaultWorkingDirectory = "DashboardWorker";
        [System.ComponentModel.DefaultValue(DefaultWorkingDirectory)]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;
        public const string DefaultAssembly = "Belrovan.Dashboards.Worker.dll";
        [System.ComponentModel.DefaultValue(DefaultAssembly)]
        public override string Assembly { get; set; } = DefaultAssembly;
        internal const string DefaultDisplayName = "dashboard-worker";
        [System.ComponentModel.DefaultValue(DefaultDisplayName)]
        public string DisplayName { get; set; } = DefaultDisplayName;
        public override List<string> DependsOn { get; set; } = new List<string> { "Server" };

        public WorkerBackend WorkerBackend { get; set; } = new WorkerBackend();
        /// <summary>
        /// 8 * 1024 * 1024 is 8,388,608 bytes (8 MiB), and MakeEnvironments passes it on as decimal
        /// text.
        /// </summary>
        private const int DefaultWriteFileBufferSize = 8 * 1024 * 1024;
        [System.ComponentModel.DefaultValue(DefaultWriteFileBufferSize)]
        public int? WriteFileBufferSize { get; set; } = DefaultWriteFileBufferSize;
        
        /// <summary>
        /// This is computed once, when the type is initialized. On Unix it is
        /// /opt/google/chrome/chrome, and elsewhere it comes from probing the Windows install
        /// folders, so the default can differ between machines.
        /// </summary>
        private static string DefaultChromeExecutablePath = System.Environment.OSVersion.Platform == System.PlatformID.Unix ? System.IO.Path.Combine("/opt", "google", "chrome", "chrome") : GetChromeDefatultPath();
        public string ChromeExecutablePath { get; set; } = DefaultChromeExecutablePath;

        private static string GetChromeDefatultPath()
        {
            var allSupportedPlatforms = new []{Path.Combine("C:\\Program Files (x86)", "Google", "Chrome", "Application", "chrome.exe"),Path.Combine("C:\\Program Files", "Google", "Chrome", "Application", "chrome.exe")};
            // The x86 folder is checked first, and the first candidate that exists on disk wins.
            // When neither exists, the x86 path is still returned instead of null.
            var realPath = allSupportedPlatforms.FirstOrDefault(r => File.Exists(r));
            if(!string.IsNullOrEmpty(realPath)) return realPath;
            return allSupportedPlatforms[0];
        }

        /// <summary>
        /// Returns false only when DependsOn is exactly one entry equal to "Server" in any case and
        /// the Chrome path is still its default. For example, ["server"] with the default path
        /// gives false, while ["Server", "Portal"] or null gives true.
        /// </summary>
        protected override bool DependsOnNeedSerialize()
        {
            return DependsOn == null || DependsOn.Count != 1 || !string.Equals(DependsOn[0], nameof(Server), StringComparison.OrdinalIgnoreCase) || !string.Equals(ChromeExecutablePath, DefaultChromeExecutablePath);
        }

        public override IConfigNode Simplize(IConfigNode root)
        {
            // Starts from a new instance, so every property begins at its default before
            // FillObject and the assignments below overwrite it.
            var service = new DashboardWorker();
            FillObject(root, service);

            // Each value equal to its default becomes null. Urls and ChromeExecutablePath are
            // copied unchanged.
            service.Name = string.Equals(Name, DefaultName) ? null : Name;
            service.Urls = Urls;
            service.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : WorkingDirectory;
            service.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;
            service.DisplayName = string.Equals(DisplayName, DefaultDisplayName) ? null : DisplayName;
            service.Disabled = (Disabled == false) ? null : Disabled;
            service.DependsOn = DependsOnNeedSerialize() ? DependsOn?.ToList() : null;
            // The nested backend is kept only when it has something to save, and then only in its
            // own simplified form.
            service.WorkerBackend = WorkerBackend.NeedSerialize(root) ? (WorkerBackend)WorkerBackend.Simplize(root) : null;
            service.WriteFileBufferSize = WriteFileBufferSize == DefaultWriteFileBufferSize ? null : WriteFileBufferSize;
            service.ChromeExecutablePath = ChromeExecutablePath;

            return service;
        }

        public override bool NeedSerialize(IConfigNode root)
        {
            return base.NeedSerialize(root) ||
                   !string.Equals(Name, DefaultName) ||
                   !string.IsNullOrEmpty(Urls) ||
                   !string.Equals(WorkingDirectory, DefaultWorkingDirectory) ||
                   !string.Equals(Assembly, DefaultAssembly) ||
                   !string.Equals(DisplayName, DefaultDisplayName) ||
                   !string.Equals(ChromeExecutablePath, null) ||
                   WriteFileBufferSize != DefaultWriteFileBufferSize ||
                   Disabled != false ||
                   DependsOnNeedSerialize() ||
                   WorkerBackend.NeedSerialize(root);

        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            return null;
        }

        protected override void MakeEnvironments(IConfigNode root)
        {
            base.MakeEnvironments(root);
            string serverPort = 51981.ToString();
            // The root must be a V50 SystemConfig, or this cast throws InvalidCastException. When
            // no Server service is set, the fallback port 51981 is used.
            if (((ConfigMigration.Configuration.V50.SystemConfig)root).Services.Server is Server server)
            {
                var urlParts = server.Urls.Split(',')[0].Split(':');
                if (urlParts.Length > 2)
                    serverPort = urlParts[2];
            }
            // A non-empty WorkerBackend.ServerUrl wins. Otherwise, including when WorkerBackend is
            // null, the address is localhost with the server port.
            if(this.WorkerBackend != null)
                _environmentVariables["Backend:ServerUrl"] = string.IsNullOrEmpty(this.WorkerBackend.ServerUrl) ? "http://localhost:" + serverPort : this.WorkerBackend.ServerUrl;
            else
                _environmentVariables["Backend:ServerUrl"] = "http://localhost:" + serverPort;
            _environmentVariables["Server:DisplayName"] = DisplayName;
            // A null WriteFileBufferSize becomes an empty string here.
            _environmentVariables["WriteFileBufferSize"] = WriteFileBufferSize.ToString();
            _environmentVariables["ChromeExecutablePath"] = ChromeExecutablePath;
        }
    }
}
