/*
 * Describes the reporting worker service in the V60 configuration. It upgrades a V51 reporting
 * worker, decides whether the entry differs from its defaults, builds a reduced copy with default
 * values nulled out, and turns its settings into flat configuration keys for the worker process.
 * NeedSerialize and Simplize apply the same default comparisons, so a field that NeedSerialize
 * treats as unchanged is written as null by Simplize. MakeEnvironments resolves each scheduler,
 * heartbeat and log setting by trying this node, then the global settings of the root, then a
 * fixed default. The root passed to MakeEnvironments must be a V60 SystemConfig, because it is
 * cast without a check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V60
{
    /// <summary>
    /// The new constants hide the base Service defaults, so every default comparison inside this
    /// class uses the reporting values instead.
    /// </summary>
    public class ReportingWorker : Service
    {

        #region Default

        public new const string DefaultName = "Reporting Worker";

        public new const string DefaultPort = "51982";

        public new const string DefaultWorkingDirectory = "ReportingWorker";

        public new const string DefaultAssembly = "ReportingWorker.dll";

        /// <summary>
        /// A null default means Urls counts as changed as soon as it holds any non-empty text.
        /// </summary>
        public new const string DefaultUrls = null;

        public const string DefaultDisplayName = "reporting-worker";

        #endregion

        #region Properties

        [DefaultValue(typeof(String), "Reporting Worker")]
        public override String Name { get; set; } = "Reporting Worker";

        [DefaultValue(typeof(String), "ReportingWorker")]
        public override String WorkingDirectory { get; set; } = "ReportingWorker";

        [DefaultValue(typeof(String), "ReportingWorker.dll")]
        public override String Assembly { get; set; } = "ReportingWorker.dll";

        [DefaultValue(null)]
        public override String Urls { get; set; }

        [DefaultValue(typeof(String), "reporting-worker")]
        public String DisplayName { get; set; } = "reporting-worker";

        /// <summary>
        /// The single entry "Server" is the default, and DependsOnNeedSerialize treats it as
        /// unchanged whatever its letter case.
        /// </summary>
        public override List<String> DependsOn { get; set; } = new List<string>() { "Server" };

        /// <summary>
        /// Null by default, and every use checks for null; in MakeEnvironments a missing backend or
        /// a missing ServerUrl falls back to the global WorkerBackendConfig.
        /// </summary>
        public WorkerBackend WorkerBackend { get; set; }

        /// <summary>
        /// Starts as a non-null instance, and NeedSerialize, Simplize and MakeEnvironments all
        /// dereference it without a check, so it must never be set to null.
        /// </summary>
        public ServerCulture Culture { get; set; } = new ServerCulture();

        /// <summary>
        /// May be null; MakeEnvironments then takes every scheduler value from the global settings
        /// or the built-in defaults.
        /// </summary>
        public ReportingWorkerSchedulerConfig SchedulerConfig { get; set; }

        public FontsFactorySettings FontsFactorySettings { get; set; } = new FontsFactorySettings();

        [DefaultValue(typeof(String), "51982")]
        public override String UrlPort { get; set; } = "51982";

        public UserFunctionsReferences UserFunctionsReferences { get; set; }

        #endregion

        #region methods
        /// <summary>
        /// Returns false only for a list with exactly one entry equal to "Server", ignoring case:
        /// ["server"] gives false, while null, an empty list and ["Server","Db"] all give true.
        /// </summary>
        protected override Boolean DependsOnNeedSerialize()
        {
            return DependsOn == null || DependsOn.Count != 1 || !String.Equals(DependsOn[0], "Server", StringComparison.OrdinalIgnoreCase);
        }

        public override IConfigNode Simplize(IConfigNode root)
        {
            // The fresh node starts with the property defaults, but each reporting field below is
            // overwritten, and null means "same as default".
            var node = new ReportingWorker();

            //base
            FillObject(root, node);

            //other

            node.Name = String.Equals(Name, DefaultName) ? null : Name;
            node.WorkingDirectory = String.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : WorkingDirectory;
            node.Assembly = String.Equals(Assembly, DefaultAssembly) ? null : Assembly;
            node.DisplayName = String.Equals(DisplayName, DefaultDisplayName) ? null : DisplayName;
            // ToList gives the reduced node its own list; when DependsOn is null the result is
            // also null.
            node.DependsOn = DependsOnNeedSerialize() ? DependsOn?.ToList() : null;
            // A nested part is simplized only when it reports a difference; otherwise it is
            // dropped as null.
            node.WorkerBackend = WorkerBackend != null && WorkerBackend.NeedSerialize(root) ? (WorkerBackend)WorkerBackend.Simplize(root) : null;
            node.Culture = Culture.NeedSerialize(root) ? (ServerCulture)Culture.Simplize(root) : null;
            node.SchedulerConfig = SchedulerConfig != null && SchedulerConfig.NeedSerialize(root) ? (ReportingWorkerSchedulerConfig)SchedulerConfig.Simplize(root) : null;
            node.FontsFactorySettings = FontsFactorySettings != null && FontsFactorySettings.NeedSerialize(root) ? (FontsFactorySettings)FontsFactorySettings.Simplize(root) : null;
            node.UrlPort = String.Equals(UrlPort, DefaultPort) ? null : UrlPort;
            node.UserFunctionsReferences = UserFunctionsReferences != null && UserFunctionsReferences.NeedSerialize(root) ? (UserFunctionsReferences)UserFunctionsReferences.Simplize(root) : null;

            return node;
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Only a V51 reporting worker is accepted; for any other input the method returns null
            // and leaves this node as it was.
            if (prevNode is V51.ReportingWorker prev)
            {
                base.MigrateFromPrevious(prev, root);
                this.Name = prev.Name;
                this.Urls = prev.Urls;
                this.WorkingDirectory = prev.WorkingDirectory;
                this.Assembly = prev.Assembly;
                this.DisplayName = prev.DisplayName;
                // ToList copies the list so later edits to the V51 data do not reach this node.
                this.DependsOn = prev.DependsOn?.ToList();

                this.Culture = (ServerCulture)new ServerCulture().MigrateFromPrevious(prev.Culture, root);
                // When prev.SchedulerConfig is null the type test inside fails and the fresh
                // instance is returned, so SchedulerConfig ends up with local port 51992 and
                // identities ["reporting"] rather than null.
                this.SchedulerConfig = (ReportingWorkerSchedulerConfig)new ReportingWorkerSchedulerConfig().MigrateFromPrevious(prev.SchedulerConfig, root);
                this.FontsFactorySettings = (FontsFactorySettings)new FontsFactorySettings().MigrateFromPrevious(prev.FontsFactorySettings, root);
                this.WorkerBackend = (WorkerBackend)new WorkerBackend().MigrateFromPrevious(prev.WorkerBackend, root);
                // No V51 value is read for these references; they always start empty after
                // migration.
                this.UserFunctionsReferences = null;

                return this;
            }

            return null;
        }

        public override Boolean NeedSerialize(IConfigNode root)
        {
            // The checks short-circuit left to right; Urls counts as changed whenever it is
            // non-empty, because its default is null.
            return base.NeedSerialize(root)
                   || !String.Equals(Name, DefaultName)
                   || !string.IsNullOrEmpty(Urls)
                   || !string.Equals(WorkingDirectory, DefaultWorkingDirectory)
                   || !string.Equals(Assembly, DefaultAssembly)
                   || !string.Equals(DisplayName, DefaultDisplayName)
                   || DependsOnNeedSerialize()
                   || (WorkerBackend != null && WorkerBackend.NeedSerialize(root))
                   || Culture.NeedSerialize(root)
                   || SchedulerConfig != null && SchedulerConfig.NeedSerialize(root)
                   || (FontsFactorySettings != null && FontsFactorySettings.NeedSerialize(root))
                   || (UserFunctionsReferences != null && UserFunctionsReferences.NeedSerialize(root));
        }
        protected override void MakeEnvironments(IConfigNode root)
        {
            // The base entries are added first, so any key set below with the same name overwrites
            // them.
            base.MakeEnvironments(root);

            // For example, a WorkerBackend with a null ServerUrl still falls through to the global
            // WorkerBackendConfig, and the key may end up null when both are missing.
            _environmentVariables["Backend:ServerUrl"] = WorkerBackend?.ServerUrl ?? ((SystemConfig)root).GlobalSettings.WorkerBackendConfig?.ServerUrl;

            //Server
            _environmentVariables["Server:DisplayName"] = DisplayName;
            _environmentVariables["Server:DefaultCulture"] = Culture.Culture;
            _environmentVariables["Server:SupportedCultures"] = Culture.SupportedCultures;

            GlobalSettings globe = ((SystemConfig)root).GlobalSettings;
            var clusterNodeIp = ((SystemConfig)root).Cluster.Host;

            // This node's LogLevel.Default is used when present; otherwise the global LogLevel is
            // dereferenced, so the global settings must have one.
            _environmentVariables["WorkerConfig:LogLevel"] = Utils.ConvertToAkkaLogLevel(LogLevel?.Default ?? globe.LogLevel.Default);
            // The host resolves in order: this SchedulerConfig, then the global SchedulerConfig,
            // then the cluster node's host.
            _environmentVariables["WorkerConfig:ServerHost"] = SchedulerConfigBase.GetServerHost(SchedulerConfig, globe.SchedulerConfig, clusterNodeIp);
            _environmentVariables["WorkerConfig:ServerPort"] = SchedulerConfigBase.GetServerPort(SchedulerConfig, globe.SchedulerConfig).ToString();
            _environmentVariables["WorkerConfig:LocalHost"] = SchedulerConfigBase.GetLocalHost(SchedulerConfig, globe.SchedulerConfig, clusterNodeIp);
            // The local port has no global level: it comes from this SchedulerConfig or else from
            // ReportingWorkerSchedulerConfig.PORT, 51992.
            _environmentVariables["WorkerConfig:LocalPort"] = SchedulerConfigBase.GetLocalPort(SchedulerConfig, ReportingWorkerSchedulerConfig.PORT).ToString();
            // The heartbeat values use the same three levels for all three keys: this scheduler's
            // AkkaHeartbeat, then the global scheduler's, then the global AkkaHeartbeat.
            _environmentVariables["WorkerConfig:HeartbeatInterval"] = AkkaHeartbeatConfig.GetHeartbeatInterval(SchedulerConfig?.AkkaHeartbeat, globe.SchedulerConfig?.AkkaHeartbeat, globe.AkkaHeartbeat).ToString();
            _environmentVariables["WorkerConfig:AcceptableHeartbeatPause"] = AkkaHeartbeatConfig.GetHeartbeatAcceptablePause(SchedulerConfig?.AkkaHeartbeat, globe.SchedulerConfig?.AkkaHeartbeat, globe.AkkaHeartbeat).ToString();
            _environmentVariables["WorkerConfig:Threshold"] = AkkaHeartbeatConfig.GetHeartbeatThreshold(SchedulerConfig?.AkkaHeartbeat, globe.SchedulerConfig?.AkkaHeartbeat, globe.AkkaHeartbeat).ToString();

            // With no scheduler config or no identity list, the worker still gets the single
            // identity "reporting" under index 0.
            var identities = SchedulerConfig?.Identities;
            if (identities == null)
            {
                identities = new List<String>();
                identities.Add(ReportingWorkerSchedulerConfig.REPORTING);
            }
            for (int i = 0; i < identities.Count; i++)
            {
                // Each identity gets its own key, numbered from 0: ["a","b"] gives
                // WorkerConfig:Identities:0 = a and WorkerConfig:Identities:1 = b.
                _environmentVariables[$"WorkerConfig:Identities:{i}"] = identities[i];
            }

            if (FontsFactorySettings != null)
            {
                if (FontsFactorySettings.Folders != null)
                {
                    for (Int32 i = 0; i < FontsFactorySettings.Folders.Count; i++)
                    {
                        _environmentVariables[$"FontsFactorySettings:Folders:{i}:Path"] = FontsFactorySettings.Folders[i].Path;
                        // The boolean text is lowercased, so True becomes "true".
                        _environmentVariables[$"FontsFactorySettings:Folders:{i}:Recurse"] = FontsFactorySettings.Folders[i].Recurse.ToString().ToLower();
                    }
                }
                if (FontsFactorySettings.FallbackFonts != null)
                {
                    for (Int32 i = 0; i < FontsFactorySettings.FallbackFonts.Count; i++)
                    {
                        _environmentVariables[$"FontsFactorySettings:FallbackFonts:{i}"] = FontsFactorySettings.FallbackFonts[i];
                    }
                }
                if (FontsFactorySettings.Substitutes != null)
                {
                    foreach (var item in FontsFactorySettings.Substitutes)
                    {
                        // Substitutes are keyed by their own key rather than by position, so each
                        // pair becomes one key ending in that key.
                        _environmentVariables["FontsFactorySettings:Substitutes:" + item.Key] = item.Value;
                    }
                }
            }

            // For each language, assemblies and namespaces are listed under indices from 0; any
            // null level simply adds no keys.
            if (this.UserFunctionsReferences != null)
            {
                if (this.UserFunctionsReferences.CSharp != null)
                {
                    if (this.UserFunctionsReferences.CSharp.Assemblies != null)
                    {
                        for (Int32 i = 0; i < this.UserFunctionsReferences.CSharp.Assemblies.Count; i++)
                        {
                            _environmentVariables[$"UserFunctionsReferences:CSharp:Assemblies:{i}"] = this.UserFunctionsReferences.CSharp.Assemblies[i];
                        }
                    }
                    if (this.UserFunctionsReferences.CSharp.Namespaces != null)
                    {
                        for (Int32 i = 0; i < this.UserFunctionsReferences.CSharp.Namespaces.Count; i++)
                        {
                            _environmentVariables[$"UserFunctionsReferences:CSharp:Namespaces:{i}"] = this.UserFunctionsReferences.CSharp.Namespaces[i];
                        }
                    }
                }
                if (this.UserFunctionsReferences.VisualBasic != null)
                {
                    if (this.UserFunctionsReferences.VisualBasic.Assemblies != null)
                    {
                        for (Int32 i = 0; i < this.UserFunctionsReferences.VisualBasic.Assemblies.Count; i++)
                        {
                            _environmentVariables[$"UserFunctionsReferences:VisualBasic:Assemblies:{i}"] = this.UserFunctionsReferences.VisualBasic.Assemblies[i];
                        }
                    }
                    if (this.UserFunctionsReferences.VisualBasic.Namespaces != null)
                    {
                        for (Int32 i = 0; i < this.UserFunctionsReferences.VisualBasic.Namespaces.Count; i++)
                        {
                            _environmentVariables[$"UserFunctionsReferences:VisualBasic:Namespaces:{i}"] = this.UserFunctionsReferences.VisualBasic.Namespaces[i];
                        }
                    }
                }
            }
        }

        #endregion
    }
}
