/*
 * Defines the server service's settings in the V51 configuration schema and moves them between
 * three forms. MigrateFromPrevious builds them from a V50 services node by merging its separate
 * Server and Portal sections. Simplize and NeedSerialize compare every value with its default so
 * that unchanged values can be left out. MakeEnvironments flattens the result into colon-separated
 * keys in the inherited _environmentVariables dictionary. Each nested section has its own
 * MigrateFromPrevious, NeedSerialize and Simplize, and the methods here delegate to them with the
 * same root node. The static default members are both the starting property values and the
 * baseline for every default comparison.
 */
using ConfigMigration.Configuration.V50;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Utils = ConfigMigration.Configuration.Utils;

namespace ConfigMigration.Configuration.V51
{
    /// <summary>
    /// Overrides the inherited Name, Urls, WorkingDirectory, Assembly and DependsOn with server
    /// defaults and adds server-only sections. A freshly constructed instance holds exactly the
    /// values that NeedSerialize treats as unchanged, except Authentication, which starts null.
    /// </summary>
    public class Server : Service
    {
        /// <summary>
        /// Simplize and NeedSerialize compare Name against this constant, while the Name
        /// initializer repeats the literal, so the two must stay equal for a new instance to count
        /// as default.
        /// </summary>
        public const string DefaultName = "Server";
        /// <summary>
        /// Serves as both the initial Urls value and the Urls baseline in NeedSerialize.
        /// </summary>
        private const string DefaultUrl = "http://*:51980";
        public const string DefaultWorkingDirectory = "Server";
        public const string DefaultAssembly = "Belrovan.Server.dll";
        /// <summary>
        /// Reference plugin list. Each instance copies it into its own Plugins list, so editing
        /// Plugins leaves it untouched. PluginsNeedSerialize and MigratePlugins read it directly.
        /// </summary>
        private static List<string> DefaultPlugins = new List<string>()
            {
                "Plugins/Dashboard/Belrovan.Dashboards.Plugin.dll",
                "Plugins/Reporting/Belrovan.Reporting.Plugin.dll",
                "Plugins/Dataset/Belrovan.Dataset.Plugin.dll",
                "Plugins/Account/Belrovan.Account.Plugin.dll",
                "Plugins/AnalysisModel/Belrovan.AnalysisModel.Plugin.dll"
            };

        /// <summary>
        /// Dependencies listed by default. DependsOnNeedSerialize compares against it without
        /// regard to order, and migration appends it to any dependencies carried over from V50.
        /// </summary>
        private static List<string> DefaultDependsOn = new List<string>()
            {
                "AnalysisDBPrimaryNode",
                "AnalysisDBService"
            };

        private const string DefaultPortalUri = "http://localhost:51980";
        private const bool DefaultEnableMultipleServers = false;
        /// <summary>
        /// Null, so LoopbackUrl counts as default only while unset; string.Equals(null, null)
        /// returns true.
        /// </summary>
        private const string DefaultLoopbackUrl = null;

        public const int DefaultOriginalPort = 51981;
        public const int DefaultPort = 51980;
        /// <summary>
        /// ProductEdition is compared to this case-insensitively in Simplize but with ordinal
        /// case-sensitive string.Equals in NeedSerialize.
        /// </summary>
        internal const string DefaultProductEdition = "ZH";
        private const string DefaultVersionsManagerURL = "https://releases.example";
        private const bool DefaultEnableCreateSemanticModel = false;
        internal const bool DefaultEnableSwagger = true;
        private const bool DefaultRequireHttps = false;
        private const bool DefaultShowSysConfig = true;
        private const bool DefaultHideWelcomeScreen = false;

        [DefaultValue("Server")] public override string Name { get; set; } = "Server";

        [DefaultValue("")] public override string Urls { get; set; } = DefaultUrl;

        [DefaultValue("Server")]
        public override string WorkingDirectory { get; set; } = "Server";

        [DefaultValue("Belrovan.Server.dll")]
        public override string Assembly { get; set; } = "Belrovan.Server.dll";

        /// <summary>
        /// Copied per instance so dependencies can be added or removed without changing
        /// DefaultDependsOn.
        /// </summary>
        public override List<string> DependsOn { get; set; } = new List<string>(DefaultDependsOn);
        public List<string> Plugins { get; set; } = new List<string>(DefaultPlugins);

        public DataExtraction DataExtraction { get; set; } = new DataExtraction();
        public ServerStorage Storage { get; set; } = new ServerStorage();
        public ServerScheduling Scheduling { get; set; } = new ServerScheduling();
        public ServerUpload Upload { get; set; } = new ServerUpload();
        public IdentityServerNode IdentityServer { get; set; } = new IdentityServerNode();
        [DefaultValue(DefaultProductEdition)]
        public string ProductEdition { get; set; } = DefaultProductEdition;
        [DefaultValue(DefaultEnableSwagger)]
        public bool? EnableSwagger { get; set; } = DefaultEnableSwagger;
        public ServerCulture Culture { get; set; } = new ServerCulture();

        [DefaultValue(DefaultPortalUri)] public string PortalUri { get; set; } = DefaultPortalUri;

        /// <summary>
        /// The only section without an initializer, so it starts null. Simplize, NeedSerialize and
        /// MakeEnvironments each test it for null before use.
        /// </summary>
        public ExternalAuthentication Authentication { get; set; }
        public CookieOptions Cookie { get; set; } = new CookieOptions();

        public Reports Reports { get; set; } = new Reports();

        [DefaultValue(DefaultVersionsManagerURL)]
        public string VersionsManagerURL { get; set; } = DefaultVersionsManagerURL;
        public AnalysisService AnalysisService { get; set; } = new AnalysisService();
        public ThemeDesigner ThemeDesigner { get; set; } = new ThemeDesigner();

        public ServerCluster ServerCluster { get; set; } = new ServerCluster();

        public DataSourceProxy DataSourceProxy { get; set; } = new DataSourceProxy();
        public MemoryDBProxy MemoryDBProxy { get; set; } = new MemoryDBProxy();

        public WebPage Webpage { get; set; } = new WebPage();

        [DefaultValue(DefaultRequireHttps)]
        public bool? RequireHttps { get; set; } = DefaultRequireHttps;
        [DefaultValue(DefaultShowSysConfig)]
        public bool? ShowSysConfig { get; set; } = DefaultShowSysConfig;

        [DefaultValue(DefaultHideWelcomeScreen)]
        public bool? HideWelcomeScreen { get; set; } = DefaultHideWelcomeScreen;

        public Cors Cors { get; set; } = new Cors();

        public ApplicationInsights ApplicationInsights { get; set; } = new ApplicationInsights();
        public BuiltInHttps BuiltInHttps { get; set; } = new BuiltInHttps();

        /// <summary>
        /// v5.2.4
        /// Get or set a value which determines whather enables the multiple servers mode.
        /// </summary>
        [DefaultValue(DefaultEnableMultipleServers)]
        public bool? EnableMultipleServers { get; set; } = DefaultEnableMultipleServers;
        public CacheOptions Cache { get; set; } = new CacheOptions();

        public ServerSchedulerConfig SchedulerConfig { get; set; } = new ServerSchedulerConfig();

        public ServerMonetDbClusterClientConfig AnalysisDBClientConfig { get; set; } = new ServerMonetDbClusterClientConfig();

        [DefaultValue(DefaultEnableCreateSemanticModel)]
        public bool? EnableCreateSemanticModel { get; set; } = DefaultEnableCreateSemanticModel;
        /// <summary>
        /// Has no initializer and starts null, matching DefaultLoopbackUrl. Migration gives it a
        /// value only when the V50 portal had built-in HTTPS enabled.
        /// </summary>
        [DefaultValue(DefaultLoopbackUrl)]
        public string LoopbackUrl { get; set; }
        public RemoteDeploymentOptions RemoteDeployment { get; set; } = new RemoteDeploymentOptions();

        /// <summary>
        /// Reports whether DependsOn differs from the default set, ignoring order. A null list
        /// reports false, which Simplize turns into an omitted value. Example: the two defaults in
        /// reverse order have count 2 and every item is a default, so false. A single default entry
        /// has count 1, not 2, so true.
        /// </summary>
        protected override bool DependsOnNeedSerialize()
        {
            if (DependsOn == null)
            {
                return false;
            }
            return DependsOn.Count != DefaultDependsOn.Count || DependsOn.Any(d => !DefaultDependsOn.Contains(d));
        }
        /// <summary>
        /// Unlike DependsOn, a null Plugins list reports true. Otherwise it is true when the count
        /// differs or any default path is missing, checked with exact case-sensitive Equals.
        /// Example: the five defaults plus one extra gives count 6, not 5, so true. The five
        /// defaults in another order give false.
        /// </summary>
        private bool PluginsNeedSerialize()
        {
            return Plugins == null || DefaultPlugins.Count != Plugins.Count || DefaultPlugins.Any(dp => !Plugins.Any(p => p.Equals(dp)));
        }

        /// <summary>
        /// Builds a new Server holding only the non-default values, with null in every slot that
        /// matches its default. Scalars are compared to the constants. Each child section is kept
        /// as its own Simplize result only when its NeedSerialize returns true. The original object
        /// is left unchanged.
        /// </summary>
        public override IConfigNode Simplize(IConfigNode root)
        {
            var node = new Server();
            // Runs before the per-property assignments below, so anything FillObject sets on these
            // same properties is overwritten by them.
            FillObject(root, node);
            node.Name = string.Equals(Name, DefaultName) ? null : Name;
            node.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : WorkingDirectory;
            node.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;
            node.PortalUri = string.Equals(PortalUri, DefaultPortalUri) ? null : PortalUri;
            // Case-insensitive, so "zh" is also treated as the default and dropped.
            node.ProductEdition = string.Equals(ProductEdition, DefaultProductEdition, System.StringComparison.OrdinalIgnoreCase) ? null : ProductEdition;
            // Nullable comparison: true equals the default and becomes null; false is kept; null
            // stays null.
            node.EnableSwagger = EnableSwagger == DefaultEnableSwagger ? null : EnableSwagger;
            // DependsOn is copied into a new list when kept, so the simplified node does not share
            // this instance's list.
            node.DependsOn = DependsOnNeedSerialize()
                ? DependsOn.ToList()
                : null;
            // When the list is kept, empty and null entries are removed. If Plugins itself is
            // null, PluginsNeedSerialize is true but ?. still produces null.
            node.Plugins = PluginsNeedSerialize() ? Plugins?.Where(p => !string.IsNullOrEmpty(p))?.ToList() : null;
            node.DataExtraction = DataExtraction.NeedSerialize(root) ? DataExtraction.Simplize(root) as DataExtraction : null;
            node.Storage = Storage.NeedSerialize(root) ? Storage.Simplize(root) as ServerStorage : null;
            node.Scheduling = Scheduling.NeedSerialize(root) ? Scheduling.Simplize(root) as ServerScheduling : null;
            node.Upload = Upload.NeedSerialize(root) ? Upload.Simplize(root) as ServerUpload : null;
            node.Culture = Culture.NeedSerialize(root) ? Culture.Simplize(root) as ServerCulture : null;
            // Unlike the sibling sections, Simplize here receives this server node rather than
            // root, while NeedSerialize still receives root.
            node.IdentityServer = IdentityServer.NeedSerialize(root) ? IdentityServer.Simplize(this) as IdentityServerNode : null;
            node.Cookie = Cookie.NeedSerialize(root) ? Cookie.Simplize(root) as CookieOptions : null;
            // Authentication may be null after construction or migration, so null is checked
            // before NeedSerialize is called.
            node.Authentication = Authentication == null || !Authentication.NeedSerialize(root)
                ? null
                : Authentication.Simplize(root) as ExternalAuthentication;
            // From here on each section is null-checked first, because migration assigns them
            // through an as cast that can produce null.
            node.Reports = this.Reports != null && this.Reports.NeedSerialize(root) ? this.Reports.Simplize(root) as Reports : null;
            node.VersionsManagerURL = string.Equals(VersionsManagerURL, DefaultVersionsManagerURL)
                ? null
                : VersionsManagerURL;
            node.AnalysisService = this.AnalysisService != null && this.AnalysisService.NeedSerialize(root) ? this.AnalysisService.Simplize(root) as AnalysisService : null;
            node.ThemeDesigner = this.ThemeDesigner != null && this.ThemeDesigner.NeedSerialize(root) ? this.ThemeDesigner.Simplize(root) as ThemeDesigner : null;
            node.ServerCluster = this.ServerCluster != null && this.ServerCluster.NeedSerialize(root) ? this.ServerCluster.Simplize(root) as ServerCluster : null;
            node.DataSourceProxy = this.DataSourceProxy != null && this.DataSourceProxy.NeedSerialize(root) ? this.DataSourceProxy.Simplize(root) as DataSourceProxy : null;
            node.MemoryDBProxy = this.MemoryDBProxy != null && this.MemoryDBProxy.NeedSerialize(root) ? this.MemoryDBProxy.Simplize(root) as MemoryDBProxy : null;
            node.Webpage = Webpage != null && Webpage.NeedSerialize(root) ? Webpage.Simplize(root) as WebPage : null;
            node.EnableMultipleServers = EnableMultipleServers == DefaultEnableMultipleServers ? null : EnableMultipleServers;
            node.Cache = Cache != null && Cache.NeedSerialize(root) ? Cache.Simplize(root) as CacheOptions : null;
            node.SchedulerConfig = SchedulerConfig != null && SchedulerConfig.NeedSerialize(root) ? SchedulerConfig.Simplize(root) as ServerSchedulerConfig : null;
            node.AnalysisDBClientConfig = AnalysisDBClientConfig != null && AnalysisDBClientConfig.NeedSerialize(root) ? AnalysisDBClientConfig.Simplize(root) as ServerMonetDbClusterClientConfig : null;
            node.EnableCreateSemanticModel = EnableCreateSemanticModel == DefaultEnableCreateSemanticModel ? null : EnableCreateSemanticModel;
            node.LoopbackUrl = string.Equals(LoopbackUrl, DefaultLoopbackUrl) ? null : LoopbackUrl;
            node.RemoteDeployment = RemoteDeployment != null && RemoteDeployment.NeedSerialize(root) ? RemoteDeployment.Simplize(root) as RemoteDeploymentOptions : null;
            node.RequireHttps = RequireHttps == DefaultRequireHttps ? null : RequireHttps;
            node.ShowSysConfig = ShowSysConfig == DefaultShowSysConfig ? null : ShowSysConfig;
            node.HideWelcomeScreen = HideWelcomeScreen == DefaultHideWelcomeScreen ? null : HideWelcomeScreen;
            node.Cors = this.Cors != null && this.Cors.NeedSerialize(root) ? this.Cors.Simplize(root) as Cors : null;
            node.ApplicationInsights = this.ApplicationInsights != null && this.ApplicationInsights.NeedSerialize(root) ? this.ApplicationInsights.Simplize(root) as ApplicationInsights : null;
            node.BuiltInHttps = this.BuiltInHttps != null && this.BuiltInHttps.NeedSerialize(root) ? this.BuiltInHttps.Simplize(root) as BuiltInHttps : null;
            return node;
        }

        /// <summary>
        /// Merges the default plugin paths with the V50 ones, defaults first. It keeps only paths
        /// whose file exists under "../" relative to the process's current directory, then removes
        /// case-insensitive duplicates, keeping the first occurrence. Example: a previous list of
        /// one extra path that is absent on disk yields only the default files found on disk.
        /// </summary>
        private List<string> MigratePlugins(List<string> plugins)
        {
            var mergedPlugins = plugins == null ? DefaultPlugins : DefaultPlugins.Concat(plugins);
            return mergedPlugins.Where(p => File.Exists(Path.Combine("../", p)))
                .Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }
        /// <summary>
        /// Accepts only a V50 Services node; any other node type returns null and changes nothing.
        /// The Server section is applied first and the Portal section second, so portal values
        /// replace server values where both set the same property. If both sections are null, this
        /// instance is returned with its defaults.
        /// </summary>
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is Configuration.V50.Services services)
            {
                if (services.Server != null)
                {
                    var prev = services.Server;
                    // The base class migrates the inherited service settings first; the explicit
                    // assignments below then overwrite Name, WorkingDirectory, Assembly and
                    // DependsOn.
                    base.MigrateFromPrevious(prev, root);
                    this.Name = prev.Name;
                    this.WorkingDirectory = prev.WorkingDirectory;
                    this.Assembly = prev.Assembly;
                    // Keeps previous entries first and appends the defaults, removing exact
                    // duplicates. Example: a previous list of "X" and "AnalysisDBService" becomes
                    // X, AnalysisDBService, AnalysisDBPrimaryNode.
                    this.DependsOn = prev.DependsOn == null ? DefaultDependsOn : prev.DependsOn.Concat(DefaultDependsOn).Distinct().ToList();
                    this.EnableSwagger = prev.EnableSwagger;
                    this.Plugins = MigratePlugins(prev.Plugins);
                    // Each child is a fresh V51 section migrated from the matching V50 section, so
                    // nothing in the new tree references the old objects.
                    this.DataExtraction = new DataExtraction().MigrateFromPrevious(prev.DataExtraction, root) as DataExtraction;
                    this.Storage = new ServerStorage().MigrateFromPrevious(prev.Storage, root) as ServerStorage;
                    this.Scheduling = new ServerScheduling().MigrateFromPrevious(prev.Scheduling, root) as ServerScheduling;
                    this.Upload = new ServerUpload().MigrateFromPrevious(prev.Upload, root) as ServerUpload;
                    this.Culture = new ServerCulture().MigrateFromPrevious(prev.Culture, root) as ServerCulture;
                    this.IdentityServer = new IdentityServerNode().MigrateFromPrevious(prev.IdentityServer, root) as IdentityServerNode;
                    this.Cookie = new CookieOptions().MigrateFromPrevious(prev.Cookie, root) as CookieOptions;
                    this.Authentication=new ExternalAuthentication().MigrateFromPrevious(prev.Authentication, root) as ExternalAuthentication;
                    this.Reports = new Reports().MigrateFromPrevious(prev.Reports, root) as Reports;
                    this.VersionsManagerURL = prev.VersionsManagerURL;
                    this.AnalysisService = new AnalysisService().MigrateFromPrevious(prev.AnalysisService, root) as AnalysisService;
                    this.ThemeDesigner = new ThemeDesigner().MigrateFromPrevious(prev.ThemeDesigner, root) as ThemeDesigner;
                    this.DataSourceProxy = new DataSourceProxy().MigrateFromPrevious(prev.DataSourceProxy, root) as DataSourceProxy;
                    // V50 has no counterpart for this section, so null is passed and the section's
                    // own MigrateFromPrevious decides its initial state. Cache, SchedulerConfig,
                    // AnalysisDBClientConfig and RemoteDeployment are handled the same way.
                    this.MemoryDBProxy = new MemoryDBProxy().MigrateFromPrevious(null, root) as MemoryDBProxy;
                    this.Webpage = new WebPage().MigrateFromPrevious(prev.Webpage, root) as WebPage;
                    // These V51-only flags are set to false explicitly rather than left at their
                    // initializer values.
                    this.EnableMultipleServers = false;
                    this.Cache = new CacheOptions().MigrateFromPrevious(null, root) as CacheOptions;
                    this.SchedulerConfig = new  ServerSchedulerConfig().MigrateFromPrevious(null, root) as  ServerSchedulerConfig;
                    this.AnalysisDBClientConfig = new ServerMonetDbClusterClientConfig().MigrateFromPrevious(null, root) as ServerMonetDbClusterClientConfig;
                    this.ServerCluster = new ServerCluster().MigrateFromPrevious(prev.ServerCluster, root) as ServerCluster;
                    this.EnableCreateSemanticModel = false;
                    this.LoopbackUrl = null;
                    this.RemoteDeployment = new RemoteDeploymentOptions().MigrateFromPrevious(null, root) as RemoteDeploymentOptions;
                }

                // In V50 the portal was a separate service. Its listening URLs and web options are
                // folded into this server node here.
                if (services.Portal != null)
                {
                    var prev = services.Portal;
                    this.Urls = prev.Urls;
                    // Derives the public address by replacing the wildcard host with localhost, so
                    // a URL list bound to * becomes one reachable locally. A null Urls leaves
                    // PortalUri null.
                    this.PortalUri = prev.Urls?.Replace("*", "localhost");
                    this.HealthCheckUrl = prev.HealthCheckUrl;
                    this.RequireHttps = prev.RequireHttps;
                    this.ShowSysConfig = prev.ShowSysConfig;
                    this.HideWelcomeScreen = prev.HideWelcomeScreen;
                    this.Cors = new Cors().MigrateFromPrevious(prev.Cors, root) as Cors;
                    this.ApplicationInsights = new ApplicationInsights().MigrateFromPrevious(prev.ApplicationInsights, root) as ApplicationInsights;
                    this.BuiltInHttps = new BuiltInHttps().MigrateFromPrevious(prev.BuiltInHttps, root) as BuiltInHttps;
                    // When the V50 portal served HTTPS itself, a fixed localhost loopback address
                    // is added. LoopbackUrl gets that address, and it is appended to Urls after
                    // any trailing semicolon is removed. Example: "a;b;" becomes "a;b;" followed
                    // by the loopback address, with one separator.
                    if (prev.BuiltInHttps != null)
                    {
                        if (prev.BuiltInHttps.EnableBuiltInHttps.GetValueOrDefault(false))
                        {
                            this.LoopbackUrl = "http://localhost:51910";
                            this.Urls = this.Urls.TrimEnd(';') + ";http://localhost:51910";
                        }
                    }
                    // When the V50 portal was the identity provider (matched case-insensitively),
                    // the portal's IdentityServer and Authentication settings replace those
                    // already migrated from the Server section.
                    if (prev.IdentityServer != null && String.Equals("portal", prev.IdentityServer.Provider, StringComparison.OrdinalIgnoreCase))
                    {
                        this.IdentityServer = new IdentityServerNode().MigrateFromPrevious(prev.IdentityServer, root) as IdentityServerNode;
                        this.Authentication = new ExternalAuthentication().MigrateFromPrevious(prev.Authentication, root) as ExternalAuthentication;
                    }
                }

                return this;
            }
            return null;
        }

        /// <summary>
        /// Returns false only when the base service needs nothing and every property and child
        /// section matches its default. Any single difference makes it true.
        /// </summary>
        public override bool NeedSerialize(IConfigNode root)
        {
            // For the nullable flags, null is treated as the default. RequireHttps,
            // HideWelcomeScreen, EnableMultipleServers and EnableCreateSemanticModel trigger
            // serialization only when true, and ShowSysConfig only when false. A child section
            // that is null counts as not needing serialization through the ?? false fallbacks.
            if (!base.NeedSerialize(root) &&
                    string.Equals(Name, DefaultName) &&
                    string.Equals(Urls, DefaultUrl) &&
                    string.Equals(WorkingDirectory, DefaultWorkingDirectory) &&
                    string.Equals(Assembly, DefaultAssembly) &&
                    string.Equals(PortalUri, DefaultPortalUri) &&
                    string.Equals(ProductEdition, DefaultProductEdition) &&
                    EnableSwagger == DefaultEnableSwagger &&
                    !DependsOnNeedSerialize() &&
                    !PluginsNeedSerialize() &&
                    !this.DataExtraction.NeedSerialize(root) &&
                    !this.Storage.NeedSerialize(root) &&
                    !this.Scheduling.NeedSerialize(root) &&
                    !this.Upload.NeedSerialize(root) &&
                    !this.Culture.NeedSerialize(root) &&
                    !this.IdentityServer.NeedSerialize(root) &&
                    !this.Cookie.NeedSerialize(root) &&
                    !(this.Authentication?.NeedSerialize(root) ?? false) &&
                    !(this.Reports?.NeedSerialize(root) ?? false) &&
                    string.Equals(VersionsManagerURL, DefaultVersionsManagerURL) &&
                    !(this.AnalysisService?.NeedSerialize(root) ?? false) &&
                    !(this.ThemeDesigner?.NeedSerialize(root) ?? false) &&
                    !(this.ServerCluster?.NeedSerialize(root) ?? false) &&
                    !(this.DataSourceProxy?.NeedSerialize(root) ?? false) &&
                    !(this.MemoryDBProxy?.NeedSerialize(root) ?? false) &&
                    !(this.Webpage?.NeedSerialize(root) ?? false) &&
                    RequireHttps != true &&
                    ShowSysConfig != false &&
                    HideWelcomeScreen != true &&
                    !(this.Cors?.NeedSerialize(root) ?? false) &&
                    !(this.ApplicationInsights?.NeedSerialize(root) ?? false) &&
                    !(this.BuiltInHttps?.NeedSerialize(root) ?? false) &&
                    EnableMultipleServers != true &&
                    !(this.Cache?.NeedSerialize(root) ?? false) &&
                    !(this.SchedulerConfig?.NeedSerialize(root) ?? false) &&
                    !(this.AnalysisDBClientConfig?.NeedSerialize(root) ?? false) &&
                    EnableCreateSemanticModel != true &&
                    string.Equals(LoopbackUrl, DefaultLoopbackUrl) &&
                    !(this.RemoteDeployment?.NeedSerialize(root) ?? false)
                )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills the inherited _environmentVariables dictionary with colon-separated keys after the
        /// base class adds its own. Each key is assigned by indexer, so a later write to the same
        /// key replaces the earlier one. Some entries are written only under conditions, and others
        /// fall back to defaults or to the global settings on root.
        /// </summary>
        protected override void MakeEnvironments(IConfigNode root)
        {
            // Runs first so the server-specific keys below can override any the base writes with
            // the same name.
            base.MakeEnvironments(root);
            _environmentVariables["Storage:StorageType"] = this.Storage.StorageType;
            // Connection strings are stored encoded in the configuration and are passed through
            // EncryptionContext.Decode before being written.
            _environmentVariables["Storage:ConnectionString"] = EncryptionContext.Decode(this.Storage.ConnectionString);

            _environmentVariables["DataExtraction:StorageType"] = this.DataExtraction.StorageType;
            _environmentVariables["DataExtraction:ConnectionString"] = EncryptionContext.Decode(this.DataExtraction.ConnectionString);

            _environmentVariables["Portal:PortalUri"] = this.PortalUri;

            _environmentVariables["Scheduling:Engine"] = this.Scheduling.Engine;

            _environmentVariables["Upload:TempDirectoryPath"] = this.Upload.TempDirectory;

            // Written as lowercase "true" or "false", or null when EnableSwagger is unset.
            _environmentVariables["EnableSwagger"] = this.EnableSwagger?.ToString().ToLower();

            _environmentVariables["ProductEdition"] = this.ProductEdition;

            _environmentVariables["Server:DefaultCulture"] = this.Culture.Culture;
            _environmentVariables["Server:SupportedCultures"] = this.Culture.SupportedCultures;

            _environmentVariables["IdentityServer:Provider"] = this.IdentityServer?.Provider;

            _environmentVariables["IdentityServer:StorageType"] = this.IdentityServer?.StorageType;
            _environmentVariables["IdentityServer:ConnectionString"] = EncryptionContext.Decode(this.IdentityServer?.ConnectionString);
            // bool.ToString gives "True" or "False", so ToLower is needed for the lowercase form
            // used by the other flags here.
            _environmentVariables["IdentityServer:HideCyravexIcon"] = this.IdentityServer.HideCyravexIcon.ToString().ToLower();
            _environmentVariables["IdentityServer:HideTrialKeyButton"] = this.IdentityServer.HideTrialKeyButton.ToString().ToLower();
            _environmentVariables["VersionsManagerURL"] = this.VersionsManagerURL;

            // Plugin paths become an indexed list, Plugins:Paths:0, Plugins:Paths:1 and so on,
            // each prefixed with "..", the same parent folder MigratePlugins checked.
            for (var i = 0; i < Plugins.Count; i++)
            {
                _environmentVariables[$"Plugins:Paths:{i}"] = Path.Combine("..", Plugins[i]);
            }

            _environmentVariables["Cookie:SameSite"] = this.Cookie.SameSite;

            // Defaults to "false" and is overwritten only when ShareCookie is exactly true, so
            // null and false give the same result.
            _environmentVariables["Cookie:ShareCookie"] = "false";

            if (Cookie.ShareCookie == true)
            {
                _environmentVariables["Cookie:ShareCookie"] = "true";
                _environmentVariables["Cookie:CookieName"] = this.Cookie.CookieName;
                // An empty domain or "localhost" (any case) is written as null instead.
                _environmentVariables["Cookie:CookieDomain"] = string.IsNullOrEmpty(this.Cookie.CookieDomain) || string.Equals(this.Cookie.CookieDomain, "localhost", System.StringComparison.OrdinalIgnoreCase)
                    ? null
                    : this.Cookie.CookieDomain;
                _environmentVariables["Cookie:DataProtectionKey"] = this.Cookie.DataProtectionKey;
                _environmentVariables["Cookie:Secure"] = this.Cookie.Secure == true ? "true" : "false";
            }
            // Each OAuth scheme is written under its dictionary key. Example: a scheme keyed
            // "Corp" produces Authentication:OAuth:Corp:ClientId and the related keys.
            if (Authentication != null && Authentication.OAuth != null && Authentication.OAuth.Any())
            {
                foreach (var schema in Authentication.OAuth)
                {
                    _environmentVariables[$"Authentication:OAuth:{schema.Key}:DisplayName"] = schema.Value.DisplayName;
                    _environmentVariables[$"Authentication:OAuth:{schema.Key}:ClientId"] = schema.Value.ClientId;
                    _environmentVariables[$"Authentication:OAuth:{schema.Key}:ClientSecret"] = schema.Value.ClientSecret;
                    _environmentVariables[$"Authentication:OAuth:{schema.Key}:AuthorizationEndpoint"] = schema.Value.AuthorizationEndpoint;
                    _environmentVariables[$"Authentication:OAuth:{schema.Key}:TokenEndpoint"] = schema.Value.TokenEndpoint;
                    _environmentVariables[$"Authentication:OAuth:{schema.Key}:UserInformationEndpoint"] = schema.Value.UserInformationEndpoint;
                    _environmentVariables[$"Authentication:OAuth:{schema.Key}:CallbackPath"] = schema.Value.CallbackPath;
                    _environmentVariables[$"Authentication:OAuth:{schema.Key}:RemoteAuthenticationTimeout"] = schema.Value.RemoteAuthenticationTimeout.ToString();
                    _environmentVariables[$"Authentication:OAuth:{schema.Key}:SaveTokens"] = schema.Value.SaveTokens.ToString().ToLower();
                    // Scopes are written as an indexed list under the scheme, starting at
                    // Scopes:0.
                    for (var i = 0; i < schema.Value.Scopes.Count; i++)
                    {
                        _environmentVariables[$"Authentication:OAuth:{schema.Key}:Scopes:{i}"] = schema.Value.Scopes[i];
                    }

                    // Claim mappings are optional per scheme and are written only when present.
                    if (schema.Value.ClaimMappings != null)
                    {
                        _environmentVariables[$"Authentication:OAuth:{schema.Key}:ClaimMappings:Id"] = schema.Value.ClaimMappings.Id;
                        _environmentVariables[$"Authentication:OAuth:{schema.Key}:ClaimMappings:Name"] = schema.Value.ClaimMappings.Name;
                        _environmentVariables[$"Authentication:OAuth:{schema.Key}:ClaimMappings:Email"] = schema.Value.ClaimMappings.Email;
                        _environmentVariables[$"Authentication:OAuth:{schema.Key}:ClaimMappings:Surname"] = schema.Value.ClaimMappings.Surname;
                        _environmentVariables[$"Authentication:OAuth:{schema.Key}:ClaimMappings:GivenName"] = schema.Value.ClaimMappings.GivenName;
                        _environmentVariables[$"Authentication:OAuth:{schema.Key}:ClaimMappings:MobilePhone"] = schema.Value.ClaimMappings.MobilePhone;
                        _environmentVariables[$"Authentication:OAuth:{schema.Key}:ClaimMappings:Avatar"] = schema.Value.ClaimMappings.Avatar;
                    }
                }
            }

            // The stored text is parsed case-insensitively into ReportParametersPanelPositions. A
            // null, missing or unparseable value falls back to Bottom.
            if (this.Reports?.ParametersPanelPosition != null && Enum.TryParse(this.Reports.ParametersPanelPosition, true, out ReportParametersPanelPositions position))
            {
                // The enum's numeric value is written with literal double quotes around it, so the
                // number n becomes the text "n" including the quote characters.
                _environmentVariables["Reports:Reporting:ParametersPanelPosition"] = $"\"{(int)position}\"";
            }
            else
            {
                _environmentVariables["Reports:Reporting:ParametersPanelPosition"] = $"\"{(int)ReportParametersPanelPositions.Bottom}\"";
            }

            // Written only when a connection string is set; otherwise no key is added for it.
            if (!string.IsNullOrEmpty(this.AnalysisService?.ConnectionString))
            {
                _environmentVariables["AnalysisService:ConnectionString"] = EncryptionContext.Decode(this.AnalysisService.ConnectionString);
            }

            // Url and Timeout are each written only when present, so blank or missing values leave
            // their keys out.
            if (this.ThemeDesigner != null)
            {
                if (!string.IsNullOrWhiteSpace(this.ThemeDesigner.Url))
                {
                    _environmentVariables["ThemeDesigner:Url"] = this.ThemeDesigner.Url;
                }

                if (this.ThemeDesigner.Timeout.HasValue)
                {
                    _environmentVariables["ThemeDesigner:Timeout"] = this.ThemeDesigner.Timeout.Value.ToString();
                }
            }
            // Cluster keys are written only when a primary node is configured; without one, no
            // Cluster keys are added.
            if (this.ServerCluster != null && this.ServerCluster.PrimaryNode != null)
            {
                _environmentVariables[$"Cluster:PrimaryNode:Host"] = this.ServerCluster.PrimaryNode.Host;
                // A missing port is written as an empty string instead of null.
                _environmentVariables[$"Cluster:PrimaryNode:Port"] = this.ServerCluster.PrimaryNode.Port ?? "";
                _environmentVariables[$"Cluster:Host"] = this.ServerCluster.Host;
                _environmentVariables[$"Cluster:Port"] = this.ServerCluster.Port ?? "";
                _environmentVariables[$"Cluster:Secret"] = this.ServerCluster.Secret;
                _environmentVariables[$"Cluster:HeartbeatInterval"] = this.ServerCluster.HeartbeatInterval.ToString();
                _environmentVariables[$"Cluster:AcceptableHeartbeatPause"] = this.ServerCluster.AcceptableHeartbeatPause.ToString();
                _environmentVariables[$"Cluster:Threshold"] = this.ServerCluster.Threshold.ToString();
            }

            // A fresh DataSourceProxy supplies the fallback values, so whatever its constructor
            // sets is used for blank fields below.
            var DefaultDataSourceProxy = new DataSourceProxy();
            if (!string.IsNullOrWhiteSpace(this.DataSourceProxy.URI))
            {
                _environmentVariables["DataSourceProxy:URI"] = this.DataSourceProxy.URI;
            }
            else
            {
                _environmentVariables["DataSourceProxy:URI"] = DefaultDataSourceProxy.URI;
            }
            // UserName uses IsNullOrEmpty, so a whitespace-only user name is kept. URI and
            // Password use IsNullOrWhiteSpace, so whitespace there falls back to the default.
            if (!string.IsNullOrEmpty(this.DataSourceProxy.Auth.UserName))
            {
                _environmentVariables["DataSourceProxy:Auth:UserName"] = this.DataSourceProxy.Auth.UserName;
            }
            else
            {
                _environmentVariables["DataSourceProxy:Auth:UserName"] = DefaultDataSourceProxy.Auth.UserName;
            }
            if (!string.IsNullOrWhiteSpace(this.DataSourceProxy.Auth.Password))
            {
                _environmentVariables["DataSourceProxy:Auth:Password"] = this.DataSourceProxy.Auth.Password;
            }
            else
            {
                _environmentVariables["DataSourceProxy:Auth:Password"] = DefaultDataSourceProxy.Auth.Password;
            }


            // Same fallback pattern as the data source proxy, but the URI is written under the
            // MemoryDBService:Urls key.
            var DefaultMemoryDBProxy = new MemoryDBProxy();
            if (!string.IsNullOrWhiteSpace(this.MemoryDBProxy.URI))
            {
                _environmentVariables["MemoryDBService:Urls"] = this.MemoryDBProxy.URI;
            }
            else
            {
                _environmentVariables["MemoryDBService:Urls"] = DefaultMemoryDBProxy.URI;
            }
            if (!string.IsNullOrEmpty(this.MemoryDBProxy.Auth.UserName))
            {
                _environmentVariables["MemoryDBService:Auth:UserName"] = this.MemoryDBProxy.Auth?.UserName;
            }
            else
            {
                _environmentVariables["MemoryDBService:Auth:UserName"] = DefaultMemoryDBProxy.Auth?.UserName;
            }
            if (!string.IsNullOrWhiteSpace(this.MemoryDBProxy.Auth.Password))
            {
                _environmentVariables["MemoryDBService:Auth:Password"] = this.MemoryDBProxy.Auth?.Password;
            }
            else
            {
                _environmentVariables["MemoryDBService:Auth:Password"] = DefaultMemoryDBProxy.Auth?.Password;
            }

            // The cast throws InvalidCastException if root is not a V51 SystemConfig.
            // GlobalSettings from it is also read by the scheduler and analysis client blocks
            // below.
            var systemConfigV51 = (SystemConfig)root;
            var globalSettings = systemConfigV51.GlobalSettings;
            // PathBase is added only when the global setting is not blank.
            if (!string.IsNullOrWhiteSpace(globalSettings.PathBase))
            {
                _environmentVariables["PathBase"] = globalSettings.PathBase;
            }

            if (this.Webpage?.AllowRelativeUrl != null)
            {
                _environmentVariables["Webpage:AllowRelativeUrl"] =
                    this.Webpage.AllowRelativeUrl.Value.ToString().ToLower();
            }

            // RequireHttps is always written, and null gives "false".
            _environmentVariables["RequireHttps"] = this.RequireHttps == true ? "true" : "false";
            // Unlike the other flags, these two use bool.ToString without lowercasing, giving
            // "True" or "False", or null when unset.
            _environmentVariables["ShowSysConfig"] = this.ShowSysConfig?.ToString();
            _environmentVariables["HideWelcomeScreen"] = this.HideWelcomeScreen?.ToString();

            if (this.Cors != null)
            {
                // Lists are joined with semicolons. An empty or null list writes null.
                _environmentVariables["CORS:AllowOrigins"] = this.Cors.AllowedOrigins != null && this.Cors.AllowedOrigins.Any() ? string.Join(";", this.Cors.AllowedOrigins) : null;
                _environmentVariables["CORS:ExposedHeaders"] = this.Cors.ExposedHeaders != null && this.Cors.ExposedHeaders.Any() ? string.Join(";", this.Cors.ExposedHeaders) : null;
            }
            if (this.ApplicationInsights != null)
            {
                // Missing values fall back to "false" and an empty instrumentation key.
                _environmentVariables["ApplicationInsights:UseApplicationInsights"] =
                    (this.ApplicationInsights.UseApplicationInsights ?? false).ToString().ToLower();
                _environmentVariables["ApplicationInsights:InstrumentationKey"] =
                    this.ApplicationInsights.InstrumentationKey ?? string.Empty;
            }
            if (this.BuiltInHttps != null)
            {
                // Each flag becomes "true" only when exactly true; null and false both give
                // "false".
                _environmentVariables["BuiltInHttps:EnableBuiltInHttps"] =
                    this.BuiltInHttps.EnableBuiltInHttps == true
                        ? "true"
                        : "false";
                _environmentVariables["BuiltInHttps:EnableHttpsDefaultPort"] =
                    this.BuiltInHttps.EnableHttpsDefaultPort == true
                        ? "true"
                        : "false";
                _environmentVariables["BuiltInHttps:Certificate:Path"] = this.BuiltInHttps.Certificate?.Path;

                // The raw certificate password is passed to DecryptionUtils.Decode. When the
                // result is null or empty, the raw value is written instead.
                var rawCertPassword = this.BuiltInHttps.Certificate?.Password;
                //For v5.2.0 we have supported encode service support.When upgrade to v5.2.0 from v5.1.7 or even lower version,we
                //need skip decode operation
                var decryptedPassword = GrapeCity.Enterprise.Monitor.Common.Utils.DecryptionUtils.Decode(rawCertPassword);

                _environmentVariables["BuiltInHttps:Certificate:Password"] = string.IsNullOrEmpty(decryptedPassword)
                    ? rawCertPassword
                    : decryptedPassword;
            }

            // A null flag is written as "false".
            _environmentVariables["EnableMultipleServers"] =
                this.EnableMultipleServers is null ? false.ToString().ToLower() : this.EnableMultipleServers.Value.ToString().ToLower();

            // Each cache kind is written only when its sub-object exists. Enabled is lowercased,
            // while Size and Expiration use their default ToString form.
            if (this.Cache != null)
            {
                if (this.Cache.DocumentRecordCache != null)
                {
                    _environmentVariables["Cache:DocumentRecordCache:Enabled"] =
                        this.Cache.DocumentRecordCache.Enabled.ToString().ToLower();
                    _environmentVariables["Cache:DocumentRecordCache:Size"] =
                        this.Cache.DocumentRecordCache.Size.ToString();
                    _environmentVariables["Cache:DocumentRecordCache:Expiration"] =
                        this.Cache.DocumentRecordCache.Expiration.ToString();
                }

                if (this.Cache.AttachmentCache != null)
                {
                    _environmentVariables["Cache:AttachmentCache:Enabled"] =
                        this.Cache.AttachmentCache.Enabled.ToString().ToLower();
                    _environmentVariables["Cache:AttachmentCache:Size"] =
                        this.Cache.AttachmentCache.Size.ToString();
                    _environmentVariables["Cache:AttachmentCache:Expiration"] =
                        this.Cache.AttachmentCache.Expiration.ToString();
                }

                if (this.Cache.DashboardQueryCache != null)
                {
                    _environmentVariables["Cache:DashboardQueryCache:Enabled"] =
                        this.Cache.DashboardQueryCache.Enabled.ToString().ToLower();
                    _environmentVariables["Cache:DashboardQueryCache:Size"] =
                        this.Cache.DashboardQueryCache.Size.ToString();
                    _environmentVariables["Cache:DashboardQueryCache:Expiration"] =
                        this.Cache.DashboardQueryCache.Expiration.ToString();
                }

                if (this.Cache.DistributedDatabaseCache != null)
                {
                    // The key name differs from the property it reads
                    // (ExpiredItemsDeletionInterval); the key text is kept as written.
                    _environmentVariables["Cache:DistributedDatabaseCache:ExpiredItemsDeletionInternal"] = this.Cache.DistributedDatabaseCache.ExpiredItemsDeletionInterval.ToString();
                    _environmentVariables["Cache:DistributedDatabaseCache:DefaultSlidingExpiration"] = this.Cache.DistributedDatabaseCache.DefaultSlidingExpiration.ToString();
                    _environmentVariables["Cache:DistributedDatabaseCache:EnableAutoSliding"] = this.Cache.DistributedDatabaseCache.EnableAutoSliding.ToString().ToLower();
                }

                if (this.Cache.DistributedMemoryCache != null)
                {
                    _environmentVariables["Cache:DistributedMemoryCache:ConfigString"] = this.Cache.DistributedMemoryCache.ConfigString;
                    _environmentVariables["Cache:DistributedMemoryCache:InstanceName"] = this.Cache.DistributedMemoryCache.InstanceName;
                }
            }

            // Each scheduler value comes from the global settings unless the global value is
            // missing or equals one specific value, in which case this server's own value is used.
            // Example: a global port of 51991 uses SchedulerConfig.ServerPort, while a global port
            // of 6000 gives "6000".
            if (this.SchedulerConfig != null)
            {
                // A global mode that is empty or exactly "OutProcess" (case-sensitive) defers to
                // this server's mode.
                string mode = string.IsNullOrEmpty(globalSettings.SchedulerConfig?.Mode) || globalSettings.SchedulerConfig.Mode.Equals("OutProcess") ?
                    this.SchedulerConfig.Mode : globalSettings.SchedulerConfig.Mode;
                _environmentVariables["ScheduleConfig:Mode"] = mode;
                string hostname = string.IsNullOrEmpty(globalSettings.SchedulerConfig?.HostName) || globalSettings.SchedulerConfig.HostName.Equals("localhost") ? this.SchedulerConfig.ServerHost : globalSettings.SchedulerConfig.HostName;
                // Reads ServerPort.Value, so when the global port is not used the server's
                // ServerPort must be set or this throws.
                int port = globalSettings.SchedulerConfig is null || !globalSettings.SchedulerConfig.Port.HasValue || (globalSettings.SchedulerConfig.Port.Value == 51991) ? this.SchedulerConfig.ServerPort.Value : globalSettings.SchedulerConfig.Port.Value;
                // The comparison with "InProcess" ignores case. In-process mode writes HostName
                // and Port. Any other mode writes LocalHost and LocalPort for this side plus
                // ServerHost and ServerPort for the remote side.
                if (String.Equals(mode, "InProcess", StringComparison.OrdinalIgnoreCase))
                {
                    _environmentVariables["ScheduleConfig:HostName"] = hostname;
                    _environmentVariables["ScheduleConfig:Port"] = port.ToString();
                }
                else
                {
                    _environmentVariables["ScheduleConfig:LocalHost"] = string.IsNullOrWhiteSpace(this.SchedulerConfig.LocalHost) ? "localhost" : this.SchedulerConfig.LocalHost;
                    // LocalHost falls back to "localhost" when blank. LocalPort is "51990" when
                    // unset or already 51990, and its own value otherwise.
                    _environmentVariables["ScheduleConfig:LocalPort"] = !this.SchedulerConfig.LocalPort.HasValue || this.SchedulerConfig.LocalPort.Value == 51990 ? 51990.ToString() : this.SchedulerConfig.LocalPort.Value.ToString();
                    _environmentVariables["ScheduleConfig:ServerHost"] = hostname;
                    _environmentVariables["ScheduleConfig:ServerPort"] = port.ToString();
                }
                // The log level is derived from the service's default LogLevel through
                // Utils.ConvertToAkkaLogLevel.
                _environmentVariables["ScheduleConfig:LogLevel"] = Utils.ConvertToAkkaLogLevel(this.LogLevel?.Default);
                // These three follow the same rule, deferring to the server's values when the
                // global value is missing or equals 3, 10 or 12 respectively. The server's values
                // are read with .Value, so they must be set.
                _environmentVariables["ScheduleConfig:HeartbeatInterval"] = globalSettings.SchedulerConfig is null || (!globalSettings.SchedulerConfig.HeartbeatInterval.HasValue || globalSettings.SchedulerConfig.HeartbeatInterval.Value == 3) ? this.SchedulerConfig.HeartbeatInterval.Value.ToString() : globalSettings.SchedulerConfig.HeartbeatInterval.Value.ToString();
                _environmentVariables["ScheduleConfig:AcceptableHeartbeatPause"] = globalSettings.SchedulerConfig is null || (!globalSettings.SchedulerConfig.AcceptableHeartbeatPause.HasValue || globalSettings.SchedulerConfig.AcceptableHeartbeatPause.Value == 10) ? this.SchedulerConfig.AcceptableHeartbeatPause.Value.ToString() : globalSettings.SchedulerConfig.AcceptableHeartbeatPause.Value.ToString();
                _environmentVariables["ScheduleConfig:Threshold"] = globalSettings.SchedulerConfig is null || (!globalSettings.SchedulerConfig.Threshold.HasValue || globalSettings.SchedulerConfig.Threshold.Value == 12) ? this.SchedulerConfig.Threshold.Value.ToString() : globalSettings.SchedulerConfig.Threshold.Value.ToString();
            }

            // Port is read with .Value, so it must be set whenever this section exists.
            if (this.AnalysisDBClientConfig != null)
            {
                _environmentVariables["MonetDbCluster:Client:MonetDbClientConfig:LogLevel"] = Utils.ConvertToAkkaLogLevel(this.LogLevel?.Default);
                _environmentVariables["MonetDbCluster:Client:MonetDbClientConfig:HostName"] = this.AnalysisDBClientConfig.HostName;
                _environmentVariables["MonetDbCluster:Client:MonetDbClientConfig:Port"] = this.AnalysisDBClientConfig.Port.Value.ToString();
                // Global seed nodes take precedence only when AnalysisDBSeedNodesNeedSerialize
                // reports them as set. Either list is written as indexed keys starting at 0.
                var seedNodes = globalSettings.AnalysisDBSeedNodesNeedSerialize() ? globalSettings.AnalysisDBSeedNodes : this.AnalysisDBClientConfig.SeedNodes;
                for (var i = 0; i < seedNodes.Count; i++)
                {
                    _environmentVariables[$"MonetDbCluster:Client:MonetDbClientConfig:SeedNodes:{i}"] = seedNodes[i];
                }
                _environmentVariables["MonetDbCluster:Client:MonetDbClientConfig:HeartbeatInterval"] = this.AnalysisDBClientConfig.HeartbeatInterval.ToString();
                _environmentVariables["MonetDbCluster:Client:MonetDbClientConfig:AcceptableHeartbeatPause"] = this.AnalysisDBClientConfig.AcceptableHeartbeatPause.ToString();
                _environmentVariables["MonetDbCluster:Client:MonetDbClientConfig:Threshold"] = this.AnalysisDBClientConfig.Threshold.ToString();
            }

            // A null flag is written as "false".
            _environmentVariables["EnableCreateSemanticModel"] =
                this.EnableCreateSemanticModel is null ? false.ToString().ToLower() : this.EnableCreateSemanticModel.Value.ToString().ToLower();
            // Always written, even when null, so the key is present whether or not a loopback
            // address was set.
            _environmentVariables["LoopbackUrl"] = this.LoopbackUrl;
            if (this.RemoteDeployment != null)
            {
                // A missing timeout is written as "300".
                _environmentVariables["RemoteDeployment:InstallModuleTimeout"] = this.RemoteDeployment.InstallModuleTimeout.HasValue ? this.RemoteDeployment.InstallModuleTimeout.Value.ToString() : 300.ToString();
            }
        }
    }
}
