using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V50
{
    /// <summary>
    /// Settings for the reporting worker service, with the same default-trimming pattern as the
    /// portal.
    /// </summary>
    public class ReportingWorker : Service
    {
        [DefaultValue(DefaultName)]
        public override string Name { get; set; } = DefaultName;
        [DefaultValue("")]
        public override string Urls { get; set; } = DefaultUrls;
        [DefaultValue(DefaultWorkingDirectory)]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;
        [DefaultValue(DefaultAssembly)]
        public override string Assembly { get; set; } = DefaultAssembly;
        [DefaultValue(DefaultDisplayName)]
        public string DisplayName { get; set; } = DefaultDisplayName;
        public override List<string> DependsOn { get; set; } = new List<string> { "Server" };
        public WorkerBackend WorkerBackend { get; set; } = new WorkerBackend();
        public ServerCulture Culture { get; set; } = new ServerCulture();
        

        public const string DefaultName = "Reporting Worker";
        public const string DefaultPort = "51982";
        private const string DefaultUrls = "http://localhost:" + DefaultPort;
        public const string DefaultWorkingDirectory = "ReportingWorker";
        public const string DefaultAssembly = "ReportingWorker.dll";
        private const string DefaultDisplayName = "reporting-worker";

        protected override bool DependsOnNeedSerialize()
        {
            return DependsOn == null || DependsOn.Count != 1 || !string.Equals(DependsOn[0], "Server", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Each field equal to its default becomes null so it is left out; child nodes are kept
        /// only when they report changes.
        /// </summary>
        public override IConfigNode Simplize(IConfigNode root)
        {
            var node = new ReportingWorker();
            FillObject(root, node);
            node.Name = string.Equals(Name, DefaultName) ? null : Name;
            node.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : WorkingDirectory;
            node.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;
            node.DisplayName = string.Equals(DisplayName, DefaultDisplayName) ? null : DisplayName;
            node.DependsOn = !DependsOnNeedSerialize() ? default : DependsOn?.ToList();
            node.WorkerBackend = WorkerBackend.NeedSerialize(root) ? (WorkerBackend) WorkerBackend.Simplize(root) : default;
            node.Culture = Culture.NeedSerialize(root) ? (ServerCulture)Culture.Simplize(root) : default;
            return node;
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Release 4.0 is left out of the build, so migrating from it is compiled only with V40 defined.
#if V40
            if (prevNode != null)
            {
                // The base migration runs before the worker fields are copied from the previous
                // version.
                base.MigrateFromPrevious(prevNode, root);
                var prev = (ConfigMigration.Configuration.V40.ReportingWorker)prevNode;
                Name = prev.Name;
                Urls = prev.Urls;
                WorkingDirectory = prev.WorkingDirectory;
                Assembly = prev.Assembly;
                DisplayName = prev.DisplayName;
                DependsOn = prev.DependsOn?.ToList();
                WorkerBackend = (WorkerBackend)new WorkerBackend().MigrateFromPrevious(prev.WorkerBackend, root);
                Culture = (ServerCulture)new ServerCulture().MigrateFromPrevious(prev.Culture, root);
                return this;
            }
#endif

            return null;
        }

        public override bool NeedSerialize(IConfigNode root)
        {
            // As with the portal, any non-empty Urls forces writing, even though the property
            // starts as a localhost URL.
            return base.NeedSerialize(root) || !string.Equals(Name, DefaultName) || !string.IsNullOrEmpty(Urls) || !string.Equals(WorkingDirectory, DefaultWorkingDirectory) ||
                   !string.Equals(Assembly, DefaultAssembly) || !string.Equals(DisplayName, DefaultDisplayName) || DependsOnNeedSerialize() || 
                   WorkerBackend.NeedSerialize(root) || Culture.NeedSerialize(root);
        }

        protected override void MakeEnvironments(IConfigNode root)
        {
            base.MakeEnvironments(root);

            var mainBackendPort = 51981.ToString();
            var server = ((SystemConfig) root).Services.Server;
            if (server != null)
            {
                var urlParts = server.Urls.Split(',')[0].Split(':');
                if (urlParts.Length > 2)
                    mainBackendPort = urlParts[2];
            }
            if (WorkerBackend != null)
            {
                _environmentVariables["Backend:ServerUrl"] =
                    string.IsNullOrEmpty(WorkerBackend.ServerUrl) ? $"http://localhost:{mainBackendPort}" : WorkerBackend.ServerUrl;
            }
            else
            {
                _environmentVariables["Backend:ServerUrl"] =
                    $"http://localhost:{mainBackendPort}";
            }
            _environmentVariables["Server:DisplayName"] = DisplayName;
            // Culture must not be null here, or this throws.
            _environmentVariables["Server:DefaultCulture"] = Culture.Culture;
            _environmentVariables["Server:SupportedCultures"] = Culture.SupportedCultures;
        }
    }
}
