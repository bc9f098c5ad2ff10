/*
 * Models the reporting worker's service entry in the version 3.0 configuration.
 * MigrateFromPrevious copies a V20.ReportingWorker into this shape. Simplize and NeedSerialize
 * drop values equal to the internal defaults. MakeEnvironments writes the worker's settings into
 * the inherited _environmentVariables. The backend is a nested WorkerBackend node handled through
 * the same calls. MakeEnvironments casts the root to SystemConfig to read the server's port.
 */
using ConfigMigration.Configuration.V20;
using ExtendedXmlSerialization.ContentModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V30
{
    public class ReportingWorker : Service
    {
        /// <summary>
        /// These constants are both the initial values and the baselines that Simplize and
        /// NeedSerialize compare against.
        /// </summary>
        internal const string DefaultName = "Reporting Worker";
        internal const string DefaultUrls = "http://localhost:51982";
        internal const string DefaultWorkingDirectory = "ReportingWorker";
        internal const string DefaultAssembly = "ReportingWorker.dll";
        internal const string DefaultDisplayName = "reporting-worker";

        [DefaultValue(DefaultName)]
        public override string Name { get; set; } = DefaultName;

        [DefaultValue("")]
        public override string Urls { get; set; } = DefaultUrls;

        [DefaultValue(DefaultWorkingDirectory)]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;

        [DefaultValue(DefaultAssembly)]
        public override string Assembly { get; set; } = DefaultAssembly;

        /// <summary>
        /// MakeEnvironments emits this as Server:DisplayName.
        /// </summary>
        [DefaultValue(DefaultDisplayName)]
        public string DisplayName { get; set; } = DefaultDisplayName;

        public override List<string> DependsOn { get; set; } = new List<string> { "Server" };

        public WorkerBackend Backend { get; set; } = new WorkerBackend();

        /// <summary>
        /// Counts as default only for the one-entry list "Server", ignoring case; null, empty or
        /// longer lists count as changed.
        /// </summary>
        protected override bool DependsOnNeedSerialize()
        {
            return DependsOn == null || DependsOn.Count != 1 || !string.Equals(DependsOn[0], "Server", System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns a new node with defaults nulled out. Unlike MakeEnvironments, this method needs
        /// Backend to be non-null.
        /// </summary>
        public override IConfigNode Simplize(IConfigNode root)
        {
            var newNode = new ReportingWorker();
            FillObject(root, newNode);
            newNode.Name = string.Equals(Name, DefaultName) ? null : Name;
            newNode.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : WorkingDirectory;
            newNode.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;
            newNode.DisplayName = string.Equals(DisplayName, DefaultDisplayName) ? null : DisplayName;
            newNode.DependsOn = DependsOnNeedSerialize() ? DependsOn?.Where(d => !string.IsNullOrEmpty(d)).Select(d => d).ToList() : null;
            newNode.Backend = Backend.NeedSerialize(root) ? (WorkerBackend)Backend.Simplize(root) : null;
            return newNode;
        }

        /// <summary>
        /// Returns null for a null previous node. Otherwise it requires a V20.ReportingWorker,
        /// copies its values (nulls included) and returns this.
        /// </summary>
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode != null)
            {
                base.MigrateFromPrevious(prevNode, root);
                var oldNode = (V20.ReportingWorker)prevNode;
                Name = oldNode.Name;
                WorkingDirectory = oldNode.WorkingDirectory;
                Assembly = oldNode.Assembly;
                DisplayName = oldNode.DisplayName;
                DependsOn = oldNode.DependsOn?.Where(d => !string.IsNullOrEmpty(d)).ToList();
                Backend = (WorkerBackend)new WorkerBackend().MigrateFromPrevious(oldNode.Backend, root);
                return this;
            }

            return null;
        }

        /// <summary>
        /// Urls counts as changed whenever it is non-empty; the other checks compare against the
        /// constants above.
        /// </summary>
        public override bool NeedSerialize(IConfigNode root) => base.NeedSerialize(root) ||
                                                                !string.Equals(Name, DefaultName) ||
                                                                !string.IsNullOrEmpty(Urls) ||
                                                                !string.Equals(WorkingDirectory, DefaultWorkingDirectory) ||
                                                                !string.Equals(Assembly , DefaultAssembly) ||
                                                                !string.Equals(DisplayName, DefaultDisplayName) ||
                                                                DependsOnNeedSerialize() ||
                                                                Backend.NeedSerialize(root);

        protected override void MakeEnvironments(IConfigNode root)
        {
            base.MakeEnvironments(root);
            // Gets the server's port as the third ':'-separated piece of the first comma-separated
            // Urls entry; this throws if that entry has no explicit port.
            var port = ((SystemConfig) root).Services.Server.Urls.Split(',')[0].Split(':')[2];
            // With no backend, or an empty ServerUrl, the worker is pointed at localhost on the
            // server's port.
            if ( Backend != null )
            {
                _environmentVariables["Backend:ServerUrl"] = string.IsNullOrEmpty(Backend.ServerUrl) ? "http://localhost:" + port : Backend.ServerUrl;
            }
            else
            {
                _environmentVariables["Backend:ServerUrl"] = "http://localhost:" + port;
            }
            _environmentVariables["Server:DisplayName"] = DisplayName;
        }
    }
}
