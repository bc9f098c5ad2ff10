/*
 * Models the reporting worker's version 31 settings. It has the same four steps as the portal
 * node: filling from a V30 worker, building a Simplize copy with default-valued fields nulled, a
 * NeedSerialize check against the Default constants, and environment variables. Its backend
 * settings live in WorkerBackend, which is migrated from the V30 node's Backend property.
 * MakeEnvironments casts the root to SystemConfig to derive the server URL.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V31
{
    public class ReportingWorker : Service
    {
        /// <summary>
        /// These constants are both the initializers and the comparison baseline for Simplize and
        /// NeedSerialize.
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

        [DefaultValue(DefaultDisplayName)]
        public string DisplayName { get; set; } = DefaultDisplayName;

        public override List<string> DependsOn { get; set; } = new List<string> { "Server" };

        public WorkerBackend WorkerBackend { get; set; } = new WorkerBackend();
        /// <summary>
        /// False only for a single "Server" entry, ignoring case; null, an empty list or any extra
        /// entry gives true.
        /// </summary>
        protected override bool DependsOnNeedSerialize()
        {
            return DependsOn == null || DependsOn.Count != 1 || !string.Equals(DependsOn[0], "Server", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Nulls each field that equals its default, copies the others, and keeps WorkerBackend
        /// only when it is non-null and needs writing.
        /// </summary>
        public override IConfigNode Simplize(IConfigNode root)
        {
            var reportingWorker = new ReportingWorker();
            FillObject(root, reportingWorker);
            reportingWorker.Name = string.Equals(Name, DefaultName) ? null : Name;
            reportingWorker.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : WorkingDirectory;
            reportingWorker.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;
            reportingWorker.DisplayName = string.Equals(DisplayName, DefaultDisplayName) ? null : DisplayName;

            reportingWorker.DependsOn = !DependsOnNeedSerialize() ? null
                    : DependsOn?.Where(d => !string.IsNullOrEmpty(d))
                        .Select(d => d).ToList();
            reportingWorker.WorkerBackend = WorkerBackend != null && WorkerBackend.NeedSerialize(root) ? WorkerBackend.Simplize(root) as WorkerBackend : null;
            return reportingWorker;
        }

        /// <summary>
        /// Returns null for a null previous node. A prevNode that is not a V30.ReportingWorker
        /// throws InvalidCastException at the cast.
        /// </summary>
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode != null)
            {
                base.MigrateFromPrevious(prevNode, root);
                var w = (V30.ReportingWorker)prevNode;
                Name = w.Name;
                WorkingDirectory = w.WorkingDirectory;
                Assembly = w.Assembly;
                DisplayName = w.DisplayName;
                DependsOn = w.DependsOn?.Where(d => !string.IsNullOrEmpty(d))
                        .ToList();
                // The old node's Backend becomes the new WorkerBackend through a fresh instance's
                // migration.
                WorkerBackend = new WorkerBackend().MigrateFromPrevious(w.Backend, root) as WorkerBackend;
                return this;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Any non-empty Urls counts as worth writing, including the initial DefaultUrls.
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
                || (WorkerBackend != null && WorkerBackend.NeedSerialize(root));
        }

        protected override void MakeEnvironments(IConfigNode root)
        {
            base.MakeEnvironments(root);

            var serverPort = ((SystemConfig)root).Services.Server.Urls.Split(',')[0].Split(':')[2];
            _environmentVariables["Backend:ServerUrl"] = WorkerBackend != null
                    ? (string.IsNullOrEmpty(WorkerBackend.ServerUrl) ? "http://localhost:" + serverPort : WorkerBackend.ServerUrl)
                    : "http://localhost:" + serverPort;
            _environmentVariables["Server:DisplayName"] = DisplayName;
        }
    }
}
