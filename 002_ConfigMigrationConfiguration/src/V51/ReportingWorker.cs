/*
 * Describes the V51 settings of the reporting worker service, its scheduler settings and the
 * reports panel setting. Each node can be migrated from its V50 shape, tested with NeedSerialize,
 * and turned by Simplize into a new copy in which values equal to their defaults become null so
 * they are left out when written. Simplize asks each child node's NeedSerialize before calling
 * that child's Simplize. MakeEnvironments reads the root SystemConfig and writes the worker's
 * settings as environment variables, letting global scheduler values override this worker's own
 * unless they still hold the stock values.
 */
using ConfigMigration.Configuration.V50;
using ExtendedXmlSerializer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V51
{
    /// <summary>
    /// Reporting 计算独立服务
    /// </summary>
    public class ReportingWorker : Service
    {
        /// <summary>
        /// These defaults are the initial values and also the reference that Simplize and
        /// NeedSerialize compare against; a value equal to its default is dropped from the
        /// simplified node.
        /// </summary>
        public new const string DefaultName = "Reporting Worker";
        public const string DefaultPort = "51982";
        /// <summary>
        /// Built from DefaultPort, so the initial Urls is the local address on port 51982.
        /// </summary>
        const string DefaultUrls = "http://localhost:" + DefaultPort;
        public new const string DefaultWorkingDirectory = "ReportingWorker";
        public new const string DefaultAssembly = "ReportingWorker.dll";
        const string DefaultDisplayName = "reporting-worker";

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

        /// <summary>
        /// The default is one dependency on Server; DependsOnNeedSerialize treats exactly this
        /// single entry as the default.
        /// </summary>
        public override List<string> DependsOn { get; set; } = new List<string>() { "Server" };

        public WorkerBackend WorkerBackend { get; set; } = new WorkerBackend();

        public ServerCulture Culture { get; set; } = new ServerCulture();

        public new ReportingWorkerSchedulerConfig SchedulerConfig { get; set; } = new ReportingWorkerSchedulerConfig();

        public FontsFactorySettings FontsFactorySettings { get; set; } = new FontsFactorySettings();

        /// <summary>
        /// True unless the list holds exactly one entry equal to "Server" ignoring case: ["server"]
        /// gives false, while null, an empty list or ["Server", "Portal"] give true.
        /// </summary>
        protected override bool DependsOnNeedSerialize() => DependsOn == null || DependsOn.Count != 1 || !string.Equals(DependsOn[0], "Server", StringComparison.OrdinalIgnoreCase);

        public override IConfigNode Simplize(IConfigNode root)
        {
            // Builds a fresh node rather than editing this one; FillObject fills it from root
            // first, and the lines below overwrite each field with null when it matches its
            // default.
            var node = new ReportingWorker();
            FillObject(root, node);

            node.Name = string.Equals(Name, DefaultName) ? null : this.Name;
            node.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : this.WorkingDirectory;
            node.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : this.Assembly;
            node.DisplayName = string.Equals(DisplayName, DefaultDisplayName) ? null : DisplayName;
            // ToList gives the simplified node its own list instead of sharing this node's list.
            node.DependsOn = DependsOnNeedSerialize() ? this.DependsOn?.ToList() : null;

            // Child nodes are kept only when their NeedSerialize reports a non-default value, and
            // then in their own simplified form; FontsFactorySettings is also checked for null
            // before use.
            node.WorkerBackend = WorkerBackend.NeedSerialize(root) ? (WorkerBackend)WorkerBackend.Simplize(root) : null;
            node.Culture = Culture.NeedSerialize(root) ? (ServerCulture)Culture.Simplize(root) : null;
            node.SchedulerConfig = SchedulerConfig.NeedSerialize(root) ? (ReportingWorkerSchedulerConfig)SchedulerConfig.Simplize(root) : null;
            node.FontsFactorySettings = (FontsFactorySettings != null && FontsFactorySettings.NeedSerialize(root)) ? (FontsFactorySettings)FontsFactorySettings.Simplize(root) : null;
            return node;
        }

        /// <summary>
        /// Accepts only a V50 Services node whose Worker is a V50 ReportingWorker, fills this
        /// instance from it and returns it; any other input returns null and leaves this instance
        /// unchanged.
        /// </summary>
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V50.Services services && services.Worker is V50.ReportingWorker worker)
            {
                // The base fields are migrated first, so any member the base also sets is then
                // overwritten by the direct copies below.
                base.MigrateFromPrevious(worker, root);
                this.Name = worker.Name;
                this.Urls = worker.Urls;
                this.WorkingDirectory = worker.WorkingDirectory;
                this.Assembly = worker.Assembly;
                this.DisplayName = worker.DisplayName;
                this.DependsOn = worker.DependsOn?.ToList();

                this.Culture = (ServerCulture)new ServerCulture().MigrateFromPrevious(worker.Culture, root);
                // The scheduler config is migrated from null, and its base migration ignores its
                // input, so it starts as all defaults; the font settings are also given null
                // rather than V50 data.
                this.SchedulerConfig = (ReportingWorkerSchedulerConfig)new ReportingWorkerSchedulerConfig().MigrateFromPrevious(null, root);
                this.FontsFactorySettings = (FontsFactorySettings)new FontsFactorySettings().MigrateFromPrevious(null, root);
                var portal = services.Portal;
                // The backend settings come from the V50 Portal when one exists, and fall back to
                // the worker's own V50 WorkerBackend only when Portal is null.
                this.WorkerBackend = portal != null ? (WorkerBackend)new WorkerBackend().MigrateFromPrevious(portal, root) : (WorkerBackend)new WorkerBackend().MigrateFromPrevious(worker.WorkerBackend, root);

                return this;
            }
            return null;
        }

        /// <summary>
        /// True when the base or any own field differs from its default. Urls counts as non-default
        /// whenever it is non-empty, including the initial local address.
        /// </summary>
        public override bool NeedSerialize(IConfigNode root) => base.NeedSerialize(root)
            || !string.Equals(Name, DefaultName)
            || !string.IsNullOrEmpty(Urls)
            || !string.Equals(WorkingDirectory, DefaultWorkingDirectory)
            || !string.Equals(Assembly, DefaultAssembly)
            || !string.Equals(DisplayName, DefaultDisplayName)
            || DependsOnNeedSerialize()
            || WorkerBackend.NeedSerialize(root)
            || Culture.NeedSerialize(root)
            || SchedulerConfig.NeedSerialize(root)
            || FontsFactorySettings.NeedSerialize(root);

        protected override void MakeEnvironments(IConfigNode root)
        {
            // The base variables are added first, so the keys set below overwrite any the base
            // wrote under the same name.
            base.MakeEnvironments(root);

            // Falls back to port 51980 unless the root's Server service supplies a URL with an
            // explicit port.
            var serverPort = 51980.ToString();
            if (((SystemConfig)root).Services.Server is Server server)
            {
                var urlParts = server.Urls.Split(',')[0].Split(':');
                if (urlParts.Length > 2)
                    serverPort = urlParts[2];
            }

            // WorkerBackend
            if (WorkerBackend != null)
            {
                // An empty or null ServerUrl in WorkerBackend means the server on localhost at the
                // port found above.
                _environmentVariables["Backend:ServerUrl"] = string.IsNullOrEmpty(WorkerBackend.ServerUrl) ? "http://localhost:" + serverPort : WorkerBackend.ServerUrl;
            }
            else
            {
                _environmentVariables["Backend:ServerUrl"] = ("http://localhost:" + serverPort);
            }

            // Server
            _environmentVariables["Server:DisplayName"] = DisplayName;

            // Culture and TimeZone
            _environmentVariables["Server:DefaultCulture"] = Culture.Culture;
            _environmentVariables["Server:SupportedCultures"] = Culture.SupportedCultures;

            // The global scheduler settings may be null. Each value below uses the global setting
            // only when it is set and differs from the stock default, and otherwise uses this
            // worker's SchedulerConfig.
            var global = ((SystemConfig)root).GlobalSettings.SchedulerConfig;

            // Log
            _environmentVariables["WorkerConfig:LogLevel"] = Utils.ConvertToAkkaLogLevel(this.LogLevel?.Default);

            // SchedulerConfig
            _environmentVariables["WorkerConfig:LocalHost"] = SchedulerConfig.LocalHost;
            // LocalPort and the SchedulerConfig numbers below are read with .Value, so they must
            // be non-null here or InvalidOperationException is thrown.
            _environmentVariables["WorkerConfig:LocalPort"] = SchedulerConfig.LocalPort.Value.ToString();
            // The global HostName wins unless it is empty or exactly "localhost", compared
            // case-sensitively.
            _environmentVariables["WorkerConfig:ServerHost"] = (!string.IsNullOrEmpty(global?.HostName) && !global.HostName.Equals("localhost")) ? global.HostName : SchedulerConfig.ServerHost;
            // Example: a global Port of 52000 yields "52000", while a global Port of 51991 or no
            // global port yields SchedulerConfig.ServerPort instead.
            _environmentVariables["WorkerConfig:ServerPort"] = (global is null || !global.Port.HasValue || global.Port.Value == 51991) ? SchedulerConfig.ServerPort.Value.ToString() : global.Port.Value.ToString();
            _environmentVariables["WorkerConfig:HeartbeatInterval"] = (global is null || !global.HeartbeatInterval.HasValue || global.HeartbeatInterval.Value == 3) ? SchedulerConfig.HeartbeatInterval.Value.ToString() : global.HeartbeatInterval.Value.ToString();
            _environmentVariables["WorkerConfig:AcceptableHeartbeatPause"] = (global is null || !global.AcceptableHeartbeatPause.HasValue || global.AcceptableHeartbeatPause.Value == 10) ? SchedulerConfig.AcceptableHeartbeatPause.Value.ToString() : global.AcceptableHeartbeatPause.Value.ToString();
            _environmentVariables["WorkerConfig:Threshold"] = (global is null || !global.Threshold.HasValue || global.Threshold.Value == 12) ? SchedulerConfig.Threshold.Value.ToString() : global.Threshold.Value.ToString();
            if (SchedulerConfig.Identities != null)
            {
                // The list is flattened into indexed keys, so ["reporting"] becomes
                // WorkerConfig:Identities:0 = reporting.
                for (var i = 0; i < SchedulerConfig.Identities.Count; i++)
                {
                    _environmentVariables[$"WorkerConfig:Identities:{i}"] = SchedulerConfig.Identities[i];
                }
            }

            // FontsFactorySettings
            if (FontsFactorySettings != null)
            {
                if (FontsFactorySettings.Folders != null)
                {
                    var folders = FontsFactorySettings.Folders;
                    for (var i = 0; i < folders.Count; i++)
                    {
                        _environmentVariables[$"FontsFactorySettings:Folders:{i}:Path"] = folders[i].Path;
                        // The text of Recurse is written lowercased.
                        _environmentVariables[$"FontsFactorySettings:Folders:{i}:Recurse"] = folders[i].Recurse.ToString().ToLower();
                    }
                }
                if (FontsFactorySettings.FallbackFonts != null)
                {
                    var fallbackFonts = FontsFactorySettings.FallbackFonts;
                    for (var i = 0; i < fallbackFonts.Count; i++)
                    {
                        _environmentVariables[$"FontsFactorySettings:FallbackFonts:{i}"] = fallbackFonts[i];
                    }
                }
                if (FontsFactorySettings.Substitutes != null)
                {
                    foreach (var substitute in FontsFactorySettings.Substitutes)
                    {
                        // Substitutes are keyed by their own key rather than by an index, so each
                        // entry maps to FontsFactorySettings:Substitutes:<key>.
                        _environmentVariables[$"FontsFactorySettings:Substitutes:{substitute.Key}"] = substitute.Value;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scheduler settings for the reporting worker: local port 51992 and the single identity
    /// "reporting" are its defaults, on top of the shared scheduler defaults.
    /// </summary>
    public class ReportingWorkerSchedulerConfig : WorkerSchedulerConfig
    {
        const int PORT = 51992;
        protected override int DefaultLocalPort => PORT;

        /// <summary>
        /// Returns a new list on each call, so callers that keep or edit it do not change the
        /// default.
        /// </summary>
        protected override List<string> DefaultIdentities => new List<string>() { "reporting" };

        public ReportingWorkerSchedulerConfig() { }

        /// <summary>
        /// Copies only the SchedulerConfigBase fields; LocalPort and Identities keep the defaults
        /// set by the WorkerSchedulerConfig constructor.
        /// </summary>
        public ReportingWorkerSchedulerConfig(SchedulerConfigBase source)
        {
            this.AcceptableHeartbeatPause = source.AcceptableHeartbeatPause;
            this.HeartbeatInterval = source.HeartbeatInterval;
            this.LocalHost = source.LocalHost;
            this.Mode = source.Mode;
            this.Threshold = source.Threshold;
            this.ServerHost = source.ServerHost;
            this.ServerPort = source.ServerPort;
        }

        /// <summary>
        /// The base chain ends in SchedulerConfigBase.MigrateFromPrevious, which returns a default
        /// node regardless of prevNode, so the result is an all-default reporting scheduler config.
        /// </summary>
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root) => new ReportingWorkerSchedulerConfig((SchedulerConfigBase)base.MigrateFromPrevious(prevNode, root));

        public override IConfigNode Simplize(IConfigNode root)
        {
            // The base pass nulls the shared fields that equal their defaults; this adds the same
            // for LocalPort and Identities, so LocalPort 51992 becomes null while 51993 is kept.
            return new ReportingWorkerSchedulerConfig((SchedulerConfigBase)base.Simplize(root))
            {
                LocalPort = LocalPort.HasValue && LocalPort.Value != DefaultLocalPort ? LocalPort : null,
                Identities = IdentitiesNeedSerialize() ? Identities : null
            };
        }
    }

    /// <summary>
    /// Holds the position of the report parameters panel as text, with Top as the default.
    /// </summary>
    public class Reports : IConfigNode
    {

        public const ReportParametersPanelPositions DefaultPosition = ReportParametersPanelPositions.Top;

        public string ParametersPanelPosition { get; set; } = DefaultPosition.ToString();

        /// <summary>
        /// 从 旧版本属性获取新版属性
        /// </summary>
        /// <param name="prevNode">调用时传入的旧版属性</param>
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Only a V50 Reports node is migrated; anything else returns null.
            if (prevNode is V50.Reports node)
            {
                this.ParametersPanelPosition = node.ParametersPanelPosition;

                return this;
            }
            return null;
        }


        public bool NeedSerialize(IConfigNode root)
        {
            // A blank value counts as not set and is never written.
            if (string.IsNullOrWhiteSpace(ParametersPanelPosition))
            {
                return false;
            }
            // The comparison ignores case, so "top" and "TOP" are both treated as the default.
            return !string.Equals(this.ParametersPanelPosition, ReportParametersPanelPositions.Top.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 传入外层属性对象，返回一个新的，没有根内根外重复的干净属性对象
        /// </summary>
        public IConfigNode Simplize(IConfigNode root)
        {
            // Returns a new node that keeps the position only when NeedSerialize says it differs
            // from Top, and otherwise holds null.
            return new Reports()
            {
                ParametersPanelPosition = NeedSerialize(root) ? ParametersPanelPosition : null
            };
        }
    }
}
