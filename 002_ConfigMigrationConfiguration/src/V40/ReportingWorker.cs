/*
 * Holds the V40 reporting worker settings. It migrates them from a V32.ReportingWorker, drops
 * values equal to their defaults when simplifying, and writes environment variables.
 * MakeEnvironments takes the server's port from the root SystemConfig to build a fallback backend
 * URL.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ConfigMigration.Configuration;
using YamlDotNet.Serialization;

namespace ConfigMigration.Configuration.V40
{
    public class ReportingWorker : Service
    {
        private const string DefaultName = "Reporting Worker";
        private const string DefaultUrls = "http://localhost:51982";
        private const string DefaultWorkingDirectory = "ReportingWorker";
        private const string DefaultAssembly = "ReportingWorker.dll";
        private const string DefaultDisplayName = "reporting-worker";

        /// <summary>
        /// Returns false only for a single "Server" entry, ignoring case; null, empty or longer
        /// lists give true.
        /// </summary>
        protected override bool DependsOnNeedSerialize()
        {
            return DependsOn == null //
                   || DependsOn.Count != 1 || !string.Equals(DependsOn[0], "Server", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Copies into a fresh worker with default-valued strings nulled. Worker backend and
        /// culture are simplified only if their own NeedSerialize is true, and both must be
        /// non-null.
        /// </summary>
        public override IConfigNode Simplize(IConfigNode root)
        {
            ReportingWorker wrapper = new ReportingWorker();

            base.FillObject(root, wrapper);

            wrapper.Name = string.Equals(Name, DefaultName) ? null : Name;
            wrapper.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory)
                ? null
                : WorkingDirectory;
            wrapper.Assembly = string.Equals(Assembly, DefaultAssembly)
                ? null
                : Assembly;
            wrapper.DisplayName = string.Equals(DisplayName, DefaultDisplayName)
                ? null
                : DisplayName;
            // Empty entries are dropped; a lone "Server" entry becomes null.
            wrapper.DependsOn = DependsOnNeedSerialize() ? DependsOn?.Where(d => !string.IsNullOrEmpty(d)).Select(d => d).ToList() : null;
            wrapper.WorkerBackend = this.WorkerBackend.NeedSerialize(root) ? this.WorkerBackend.Simplize(root) as WorkerBackend : null;
            wrapper.Culture = this.Culture.NeedSerialize(root) ? this.Culture.Simplize(root) as ServerCulture : null;

            return wrapper;
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode != null)
            {
                base.MigrateFromPrevious(prevNode, root);

                // Any node that is not a V32.ReportingWorker throws InvalidCastException here.
                ConfigMigration.Configuration.V32.ReportingWorker prevCast = (ConfigMigration.Configuration.V32.ReportingWorker)prevNode;

                Name = prevCast.Name;
                Urls = prevCast.Urls;
                WorkingDirectory = prevCast.WorkingDirectory;
                Assembly = prevCast.Assembly;
                DisplayName = prevCast.DisplayName;
                DependsOn = prevCast.DependsOn?.Where(d => !string.IsNullOrEmpty(d)).ToList();
                // Direct casts throw if the nested migration returns another node type; a null
                // result is stored as null.
                WorkerBackend = (WorkerBackend)new WorkerBackend().MigrateFromPrevious(prevCast.WorkerBackend, root);
                Culture = (ServerCulture)new ServerCulture().MigrateFromPrevious(prevCast.Culture, root);

                return this;
            }

            // A null previous node returns null.
            return null;
        }

        public override bool NeedSerialize(IConfigNode root)
        {
            // Any non-empty Urls, including the default, makes this true.
            if (base.NeedSerialize(root) ||
                !string.Equals(Name, DefaultName) ||
                !string.IsNullOrEmpty(Urls) ||
                !string.Equals(WorkingDirectory, DefaultWorkingDirectory) ||
                !string.Equals(Assembly, DefaultAssembly) ||
                !string.Equals(DisplayName, DefaultDisplayName) ||
                DependsOnNeedSerialize() ||
                WorkerBackend.NeedSerialize(root) ||
                Culture.NeedSerialize(root))
            {
                return true;
            }

            return false;
        }

        protected override void MakeEnvironments(IConfigNode root)
        {
            base.MakeEnvironments(root);

            string serverPort = string.Empty;
            serverPort = 51981.ToString();

            Server serverConfig = ((SystemConfig)root).Services.Server;

            if (serverConfig != null)
            {
                serverPort = serverConfig.Urls.Split(',')[0].Split(':')[2];
            }

            _environmentVariables["Backend:ServerUrl"] = this.WorkerBackend != null
                        ? (string.IsNullOrEmpty(this.WorkerBackend.ServerUrl)
                                ? "http://localhost:" + serverPort : this.WorkerBackend.ServerUrl)
                        : "http://localhost:" + serverPort;

            _environmentVariables["Server:DisplayName"] = DisplayName;
            // Culture is read without a null check, so it must be set.
            _environmentVariables["Server:DefaultCulture"] = Culture.Culture;
            _environmentVariables["Server:SupportedCultures"] = Culture.SupportedCultures;
        }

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
    }
}
