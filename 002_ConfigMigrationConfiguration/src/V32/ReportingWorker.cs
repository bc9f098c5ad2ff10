/*
 * Holds the reporting worker service's V32 settings, including its display name, backend link and
 * culture. MigrateFromPrevious runs the base migration, then copies the V31 fields and migrates
 * WorkerBackend, while Culture is reset to a new default rather than copied. Simplize nulls every
 * value equal to its default, and NeedSerialize asks for output if the base or any field differs
 * from its default. MakeEnvironments derives the backend URL from the root's Server URL when none
 * is configured.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V32
{
    /// <summary>
    /// ReportingWorker settings of grid
    /// </summary>
    public class ReportingWorker : Service
    {
        /// <summary>
        /// Internal rather than private, so other types in the assembly can read these defaults.
        /// </summary>
        internal const string DefaultName = "Reporting Worker";
        internal const string DefaultUrls = "http://localhost:51982";
        internal const string DefaultWorkingDirectory = "ReportingWorker";
        internal const string DefaultAssembly = "ReportingWorker.dll";
        internal const string DefaultDisplayName = "reporting-worker";

        [DefaultValue(DefaultName)]
        public override string Name { get; set; } = DefaultName;
        /// <summary>
        /// As in Portal, only a null or empty Urls counts as default in NeedSerialize, not
        /// DefaultUrls.
        /// </summary>
        [DefaultValue("")]
        public override string Urls { get; set; } = DefaultUrls;
        [DefaultValue(DefaultWorkingDirectory)]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;
        [DefaultValue(DefaultAssembly)]
        public override string Assembly { get; set; } = DefaultAssembly;
        [DefaultValue(DefaultDisplayName)]
        public string DisplayName { get; set; } = DefaultDisplayName;

        public override List<string> DependsOn { get; set; } = new List<string>{ "Server" };

        public WorkerBackend WorkerBackend { get; set; } = new WorkerBackend();
        public ServerCulture Culture { get; set; } = new ServerCulture();

        /// <summary>
        /// Same rule as Portal. A dependency list equal to ["Server"], ignoring case, is default,
        /// and null or any other list is not.
        /// </summary>
        protected override bool DependsOnNeedSerialize()
        {
            return DependsOn == null || 1 != DependsOn.Count
                || !string.Equals(DependsOn[0], "Server", StringComparison.OrdinalIgnoreCase);
        }

        public override IConfigNode Simplize(IConfigNode root)
        {
            ReportingWorker node = new ReportingWorker();
            // FillObject runs before the assignments below, so those assignments decide the
            // worker-specific properties.
            FillObject(root, node);
            node.Name = string.Equals(Name, DefaultName) ? null : Name;
            node.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : WorkingDirectory;
            node.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;
            node.DisplayName = string.Equals(DisplayName, DefaultDisplayName) ? null : DisplayName;
            // A non-default dependency list is written without its empty entries.
            node.DependsOn = DependsOnNeedSerialize() ? DependsOn?.Where(d => !string.IsNullOrEmpty(d)).Select(d => d).ToList() : null; ;
            // WorkerBackend and Culture are dereferenced without null checks, so both must be set
            // before Simplize or NeedSerialize is called.
            node.WorkerBackend = WorkerBackend.NeedSerialize(root) ? (WorkerBackend)WorkerBackend.Simplize(root) : null;
            node.Culture = Culture.NeedSerialize(root) ? (ServerCulture)Culture.Simplize(root) : null;

            return node;
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode != null)
            {
                base.MigrateFromPrevious(prevNode, root);
                // The previous node must be a V31 ReportingWorker, or this cast throws.
                var node = (Configuration.V31.ReportingWorker)prevNode;

                Name = node.Name;
                Urls = node.Urls;
                WorkingDirectory = node.WorkingDirectory;
                Assembly = node.Assembly;
                DisplayName = node.DisplayName;
                DependsOn = node.DependsOn?.Where(d => !string.IsNullOrEmpty(d)).ToList();

                WorkerBackend = (WorkerBackend)new WorkerBackend().MigrateFromPrevious(node.WorkerBackend, root);
                // Culture is not carried over from V31. Every migrated worker gets a fresh
                // ServerCulture instead.
                Culture = new ServerCulture(); // Default

                return this;
            }

            return null;
        }

        /// <summary>
        /// Any one differing field, or a nested node that reports a need, is enough to return true.
        /// </summary>
        public override bool NeedSerialize(IConfigNode root)
        {
            return base.NeedSerialize(root)
                || !string.Equals(Name, DefaultName)
                || !string.IsNullOrEmpty(Urls)
                || !string.Equals(WorkingDirectory, DefaultWorkingDirectory)
                || !string.Equals(Assembly, DefaultAssembly)
                || !string.Equals(DisplayName, DefaultDisplayName)
                || DependsOnNeedSerialize()
                || WorkerBackend.NeedSerialize(root)
                || Culture.NeedSerialize(root);
        }

        protected override void MakeEnvironments(IConfigNode root)
        {
            base.MakeEnvironments(root);

            string serverPort = ((SystemConfig)root).Services.Server.Urls.Split(',')[0].Split(':')[2];
            if (WorkerBackend != null)
            {
                // An empty ServerUrl falls back to the local Server address built from that port.
                _environmentVariables["Backend:ServerUrl"] = string.IsNullOrEmpty(WorkerBackend.ServerUrl) ? $"http://localhost:{serverPort}" : WorkerBackend.ServerUrl;
            }
            else
            {
                _environmentVariables["Backend:ServerUrl"] = $"http://localhost:{serverPort}";
            }

            _environmentVariables["Server:DisplayName"] = DisplayName;
            // Culture is read without a null check, so it must be set when environments are built.
            _environmentVariables["Server:DefaultCulture"] = Culture.Culture;
            _environmentVariables["Server:SupportedCultures"] = Culture.SupportedCultures;
        }
    }
}
