/*
 * Describes the V60 Server service node of the system configuration and moves it through three
 * stages: MigrateFromPrevious builds it from a V51 server node, NeedSerialize and Simplize compare
 * every member with its default to decide what to write back, and MakeEnvironments flattens the
 * effective settings into the inherited _environmentVariables dictionary under colon-separated
 * keys. Scalar members are compared with the constants declared at the top of the class. Child
 * nodes are asked for their own NeedSerialize and Simplize results with the same root. Simplize
 * leaves this instance unchanged and returns a fresh Server whose default-valued members are null,
 * so only differences carry values. MakeEnvironments casts root to SystemConfig and reads the
 * cluster host and global settings from it as fallbacks.
 */
using GrapeCity.Enterprise.Monitor.Common.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;

namespace ConfigMigration.Configuration.V60
{
    /// <summary>
    /// Service node for the main server. Each property initializer supplies the value a freshly
    /// constructed instance starts with, and most DefaultValue attributes repeat that same default.
    /// </summary>
    public class Server : Service
    {
        #region ATTRIBUTE AND METHODS FOR SERIALIZATION
        /// <summary>
        /// 默认名称
        /// </summary>
        public const string DefaultName = "Server";

        /// <summary>
        /// 默认地址
        /// </summary>
        public const string DefaultUrl = "http://*:51980";

        /// <summary>
        ///  默认工作目录
        /// </summary>
        public const string DefaultWorkingDirectory = "Server";

        /// <summary>
        ///  默认执行程序集
        /// </summary>
        public const string DefaultAssembly = "Belrovan.Server.dll";

        /// <summary>
        /// 默认门户地址
        /// </summary>
        private const string DefaultPortalUri = "http://localhost:51980";

        /// <summary>
        /// 默认关闭多Server模式
        /// </summary>
        private const bool DefaultEnableMultipleServers = false;

        /// <summary>
        /// 默认回环地址
        /// </summary>
        private const string DefaultLoopbackUrl = null;

        /// <summary>
        /// 默认API的Token Name
        /// </summary>
        private const string DefaultIntegrationTokenName = "token";

        /// <summary>
        /// 默认的token验证失败策略
        /// </summary>
        private const bool DefaultEnableTokenFailsPolicy = true;

        /// <summary>
        /// 默认的https强制重定向
        /// </summary>
        private const bool DefaultRequireHttps = false;

        /// <summary>
        /// 默认显示sys_config.json
        /// </summary>
        private const bool DefaultShowSysConfig = true;

        /// <summary>
        /// 默认不隐藏欢迎页
        /// </summary>
        private const bool DefaultHideWelcomeScreen = false;

        /// <summary>
        /// Scheduler port for this server. It seeds the SchedulerConfigBase built during migration,
        /// and NeedSerialize compares SchedulerConfig.LocalPort against it. MakeEnvironments also
        /// uses it as the LocalPort fallback when the scheduler is not in-process.
        /// </summary>
        public const int DefaultServerSchedulerPort = 51990;

        /// <summary>
        /// Same port number that appears in DefaultUrl, DefaultPortalUri and DefaultUrlPort.
        /// </summary>
        public const int DefaultPort = 51980;

        /// <summary>
        /// A fresh Server starts with this edition, and both NeedSerialize and Simplize compare
        /// ProductEdition against it.
        /// </summary>
        internal const string DefaultProductEdition = "ZH";

        /// <summary>
        /// 版本管理器地址
        /// </summary>
        private const string DefaultVersionsManagerURL = "https://releases.example";

        /// <summary>
        /// 可视化市场地址
        /// </summary>
        private const string DefaultVisualMarketURL = "https://marketplace.example/ProductList?productType=cyravex&moduleType=cyravex-plugin&sortBy=new";

        /// <summary>
        /// 默认不启用创建语义模型
        /// </summary>
        private const bool DefaultEnableCreateSemanticModel = false;

        /// <summary>
        /// 默认启用自定义语言包
        /// </summary>
        public const bool DefaultEnableCustomLanguagePackage = true;

        /// <summary>
        /// 默认开启swagger
        /// </summary>
        internal const bool DefaultEnableSwagger = true;

        /// <summary>
        /// 默认端口
        /// </summary>
        private static string DefaultUrlPort = "51980";

        /// <summary>
        /// 名称
        /// </summary>
        [DefaultValue(DefaultName)]
        public override string Name { get; set; } = DefaultName;

        /// <summary>
        /// 地址
        /// </summary>
        [DefaultValue("")]
        public override string Urls { get; set; } = DefaultUrl;

        /// <summary>
        /// 工作目录
        /// </summary>
        [DefaultValue(DefaultWorkingDirectory)]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;

        /// <summary>
        /// 执行程序集
        /// </summary>
        [DefaultValue(DefaultAssembly)]
        public override string Assembly { get; set; } = DefaultAssembly;

        /// <summary>
        /// 和其他插件依赖关系
        /// 例如AccountPlugin
        /// </summary>
        public override List<string> DependsOn { get; set; } =
            new List<string>(DefaultDependsOn);

        /// <summary>
        /// 默认的插件集合
        /// </summary>
        public static List<string> DefaultPlugins = new List<string>()
        {
            "Plugins/Dashboard/Belrovan.Dashboards.Plugin.dll",
            "Plugins/Reporting/Belrovan.Reporting.Plugin.dll",
            "Plugins/Dataset/Belrovan.Dataset.Plugin.dll",
            "Plugins/Account/Belrovan.Account.Plugin.dll",
            "Plugins/AnalysisModel/Belrovan.AnalysisModel.Plugin.dll",
            "Plugins/DataMonitoring/Belrovan.DataMonitoring.Plugin.dll"
        };

        /// <summary>
        /// Shared static list. The DependsOn initializer copies it, so editing one instance's
        /// DependsOn leaves this list and other instances untouched. Both DependsOnNeedSerialize
        /// and NeedSerialize compare against it.
        /// </summary>
        public static List<string> DefaultDependsOn = new List<string>()
        {
            "AnalysisDBPrimaryNode",
            "AnalysisDBService"
        };

        /// <summary>
        /// 显式配置插件的路径
        /// </summary>
        public List<string> Plugins { get; set; } =
            new List<string>(DefaultPlugins);

        /// <summary>
        /// 留存设置
        /// </summary>
        public DataExtraction DataExtraction { get; set; } = new DataExtraction();

        /// <summary>
        /// 记录 设置
        /// </summary>
        public ServerStorage Storage { get; set; } = new ServerStorage();

        /// <summary>
        /// 上传设置
        /// </summary>
        public ServerUpload Upload { get; set; } = new ServerUpload();

        /// <summary>
        /// 身份认证
        /// </summary>
        public IdentityServerNode IdentityServer { get; set; } = new IdentityServerNode();

        /// <summary>
        /// 产品版本
        /// </summary>
        [DefaultValue(DefaultProductEdition)]
        public string ProductEdition { get; set; } = DefaultProductEdition;

        /// <summary>
        /// 开启swagger
        /// </summary>
        [DefaultValue(DefaultEnableSwagger)]

        public bool? EnableSwagger { get; set; } = DefaultEnableSwagger;

        /// <summary>
        /// 区域化
        /// </summary>
        public ServerCulture Culture { get; set; } = new ServerCulture();

        /// <summary>
        /// 门户地址
        /// </summary>
        [DefaultValue(DefaultPortalUri)]
        public string PortalUri { get; set; } = DefaultPortalUri;

        /// <summary>
        ///  OAuth认证和单点登录的配置
        /// </summary>
        public ExternalAuthentication Authentication { get; set; }

        /// <summary>
        ///  设置Cookie选项
        /// </summary>
        public CookieOptions Cookie { get; set; } = new CookieOptions();

        /// <summary>
        /// May be null: Simplize, NeedSerialize and MakeEnvironments all reach it through null
        /// checks before use.
        /// </summary>
        public Reports Reports { get; set; } = new Reports();

        /// <summary>
        /// 版本管理器地址
        /// </summary>
        [DefaultValue(DefaultVersionsManagerURL)]
        public string VersionsManagerURL { get; set; } = DefaultVersionsManagerURL;

        /// <summary>
        /// 可视化市场地址
        /// </summary>
        [DefaultValue(DefaultVisualMarketURL)]
        public string VisualMarketURL { get; set; } = DefaultVisualMarketURL;

        /// <summary>
        /// Theme Designer相关配置项
        /// </summary>
        public ThemeDesigner ThemeDesigner { get; set; } = new ThemeDesigner();

        /// <summary>
        /// MakeEnvironments emits the Cluster:* keys from this node only when its PrimaryNode is
        /// set; otherwise no cluster keys are written for this server.
        /// </summary>
        public ServerCluster ServerCluster { get; set; } = new ServerCluster();

        /// <summary>
        /// Migration always replaces this with a new instance instead of migrating a V51 value.
        /// MakeEnvironments emits DashboardNodeWorkerUrl only when its URI is non-blank.
        /// </summary>
        public DashboardNodeServiceProxy DashboardNodeServiceProxy { get; set; } = new DashboardNodeServiceProxy();

        /// <summary>
        /// MakeEnvironments reads this node and its Auth without null checks, so both must stay
        /// non-null. A blank URI or blank credentials fall back to the cluster host and to the
        /// values of a new DataSourceProxy.
        /// </summary>
        public DataSourceProxy DataSourceProxy { get; set; } = new DataSourceProxy();

        /// <summary>
        /// Handled like DataSourceProxy in MakeEnvironments, but its keys go under MemoryDBService
        /// and the URI fallback uses port 51987.
        /// </summary>
        public MemoryDBProxy MemoryDBProxy { get; set; } = new MemoryDBProxy();

        /// <summary>
        /// 浏览器的回调
        /// </summary>
        public WebPage Webpage { get; set; } = new WebPage();

        /// <summary>
        /// 强制跳转https
        /// </summary>
        [DefaultValue(DefaultRequireHttps)]
        public bool? RequireHttps { get; set; } = DefaultRequireHttps;

        /// <summary>
        /// Only an explicit false differs from the default. NeedSerialize and Simplize both treat
        /// null like the default true.
        /// </summary>
        [DefaultValue(DefaultShowSysConfig)]
        public bool? ShowSysConfig { get; set; } = DefaultShowSysConfig;

        /// <summary>
        /// Only an explicit true counts as non-default, so Simplize drops both null and false.
        /// </summary>
        [DefaultValue(DefaultHideWelcomeScreen)]
        public bool? HideWelcomeScreen { get; set; } = DefaultHideWelcomeScreen;

        /// <summary>
        /// When present, MakeEnvironments joins its origin list and exposed-header list with
        /// semicolons.
        /// </summary>
        public Cors Cors { get; set; } = new Cors();

        /// <summary>
        /// Migration starts this from null, so nothing from the V51 node is carried into it. In
        /// MakeEnvironments it writes its own entries into the shared dictionary.
        /// </summary>
        public HttpHeaders ExtraHttpHeaders { get; set; } = new HttpHeaders();

        public ApplicationInsights ApplicationInsights { get; set; } = new ApplicationInsights();

        /// <summary>
        /// Its certificate password may be stored either in decodable or in raw form, because
        /// MakeEnvironments exports the raw value whenever decoding yields nothing.
        /// </summary>
        public BuiltInHttps BuiltInHttps { get; set; } = new BuiltInHttps();

        /// <summary>
        /// Null and false both count as the default. MakeEnvironments exports null as "false".
        /// </summary>
        [DefaultValue(DefaultEnableMultipleServers)]
        public bool? EnableMultipleServers { get; set; } = DefaultEnableMultipleServers;

        /// <summary>
        /// Each cache section inside is optional and is exported only when present.
        /// </summary>
        public CacheOptions Cache { get; set; } = new CacheOptions();

        /// <summary>
        /// Has no initializer, so a new Server has no scheduler node and every use here goes
        /// through null-conditional access. Migration always fills it with a SchedulerConfigBase
        /// seeded with DefaultServerSchedulerPort.
        /// </summary>
        public SchedulerConfigBase SchedulerConfig { get; set; }

        /// <summary>
        /// When this node is non-null, MakeEnvironments reads Port through .Value and iterates its
        /// seed nodes. Port must therefore hold a value.
        /// </summary>
        public ServerMonetDbClusterClientConfig AnalysisDBClientConfig { get; set; } = new ServerMonetDbClusterClientConfig();

        /// <summary>
        /// 是否在系统表中创建语义模型
        /// </summary>
        [DefaultValue(DefaultEnableCreateSemanticModel)]
        public bool? EnableCreateSemanticModel { get; set; } = DefaultEnableCreateSemanticModel;

        /// <summary>
        /// Defaults to null. string.Equals treats two nulls as equal, so an unset LoopbackUrl is
        /// left out by Simplize and does not trigger NeedSerialize.
        /// </summary>
        [DefaultValue(DefaultLoopbackUrl)]
        public string LoopbackUrl { get; set; }

        /// <summary>
        /// 此Token用于WebApi请求时携带用户身份校验
        /// </summary>
        [DefaultValue(DefaultIntegrationTokenName)]
        public string IntegrationTokenName { get; set; } = DefaultIntegrationTokenName;

        /// <summary>
        /// 软删除设置
        /// </summary>
        public SoftDelete SoftDelete { get; set; } = new SoftDelete();

        /// <summary>
        /// token验证失败策略
        /// </summary>
        [DefaultValue(DefaultEnableTokenFailsPolicy)]
        public bool? EnableTokenFailsPolicy { get; set; } = DefaultEnableTokenFailsPolicy;

        /// <summary>
        /// When this node leaves InstallModuleTimeout unset, MakeEnvironments exports 300 for it.
        /// </summary>
        public RemoteDeploymentOptions RemoteDeployment { get; set; } = new RemoteDeploymentOptions();

        /// <summary>
        /// 改变UrlPort的默认值
        /// </summary>
        public override string UrlPort { get; set; } = DefaultUrlPort;

        /// <summary>
        /// 是否启用自定义语言包
        /// </summary>
        [DefaultValue(DefaultEnableCustomLanguagePackage)]
        public bool? EnableCustomLanguagePackage { get; set; } = DefaultEnableCustomLanguagePackage;

        /// <summary>
        /// 依赖简化
        /// 当配置项和预设项相同，则序列化时不进行序列化该项
        /// </summary>
        /// <returns></returns>
        protected override bool DependsOnNeedSerialize()
        {
            // A null DependsOn counts as nothing to write, so Simplize stores null for it.
            if (this.DependsOn != null)
            {
                // With equal counts the order is ignored. The two defaults listed in reverse order
                // return false, because each item is found in DefaultDependsOn.
                if (this.DependsOn.Count == DefaultDependsOn.Count)
                {
                    return DependsOn.Any(d => !DefaultDependsOn.Contains(d));
                }
                else
                {
                    // Any different count means the list was customised and must be written. That
                    // includes an empty list, where 0 is compared with 2.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 插件节点是否需要序列化
        /// </summary>
        /// <returns></returns>
        private bool PluginsNeedSerialize()
        {
            // Returns true when Plugins is null, when its count differs from DefaultPlugins, or
            // when any default path has no exact, case-sensitive match. The same six paths in
            // another order return false. Six paths with one default swapped for a custom plugin
            // return true.
            return Plugins == null
                || DefaultPlugins.Count != Plugins.Count
                || DefaultPlugins.Any(dp => !Plugins.Any(p => p.Equals(dp)));
        }

        /// <summary>
        /// Builds a new Server in which each scalar member is null when it equals its default. Each
        /// child node is either a simplified copy, when it reports differences, or null. The
        /// receiver itself is never modified.
        /// </summary>
        public override IConfigNode Simplize(IConfigNode root)
        {
            // A fresh instance is used so the nulls assigned below never touch the live
            // configuration.
            var server = new Server();
            // FillObject runs first, so every assignment below replaces whatever it left on the
            // same property of server.
            FillObject(root, server);

            //重载Name
            

            server.Name = String.Equals(Name, DefaultName) ? null : Name;


                        
            server.WorkingDirectory = String.Equals(
                WorkingDirectory,
                DefaultWorkingDirectory
            ) ? null : WorkingDirectory;

            server.Assembly = string.Equals(
                Assembly,
                DefaultAssembly
            ) ? null : Assembly;

            //PortalUri为默认值时不进行序列化
            server.PortalUri = string.Equals(
                    PortalUri,
                    DefaultPortalUri
                ) ? null : PortalUri;

            // Matched ignoring case, so an edition written as "zh" is also dropped here as the
            // default.
            server.ProductEdition = string.Equals(
                ProductEdition,
                DefaultProductEdition,
                StringComparison.OrdinalIgnoreCase
            ) ? null : ProductEdition;

            // Only true equals the default, so true becomes null. False is kept, and null stays
            // null.
            server.EnableSwagger = EnableSwagger == DefaultEnableSwagger ? null : EnableSwagger;

            // ToList copies the list, so the simplified node does not share it with this instance.
            server.DependsOn = DependsOnNeedSerialize() ? DependsOn.ToList() : null;

            // When Plugins is null the check returns true but the null-conditional yields null.
            // Otherwise null or empty entries are removed, so ["a", ""] is written as ["a"].
            server.Plugins = !PluginsNeedSerialize() ? null : Plugins?.Where(p => !string.IsNullOrEmpty(p)).ToList();

            // Each child is first asked whether it differs from its defaults and only then
            // simplified. The cast restores the concrete type from the IConfigNode that Simplize
            // returns. These first children are used without null checks.
            server.DataExtraction = DataExtraction.NeedSerialize(root)
                ? (DataExtraction)DataExtraction.Simplize(root) : null;

            server.Storage = Storage.NeedSerialize(root)
                ? (ServerStorage)Storage.Simplize(root) : null;

            server.Upload = Upload.NeedSerialize(root)
                ? (ServerUpload)Upload.Simplize(root) : null;

            server.Culture = Culture.NeedSerialize(root)
               ? (ServerCulture)Culture.Simplize(root) : null;

            server.IdentityServer = IdentityServer.NeedSerialize(root)
               ? (IdentityServerNode)IdentityServer.Simplize(this) : null;

            server.Cookie = Cookie.NeedSerialize(root)
               ? (CookieOptions)Cookie.Simplize(root) : null;

            // From here on, children are tested with ?. and == true, so a null child or a null
            // NeedSerialize result both produce null.
            server.Authentication = Authentication?.NeedSerialize(root) == true
              ? (ExternalAuthentication)Authentication.Simplize(root) : null;

            server.Reports = Reports?.NeedSerialize(root) == true
              ? (Reports)Reports.Simplize(root) : null;

            server.VersionsManagerURL = string.Equals(
                      VersionsManagerURL,
                      DefaultVersionsManagerURL
                  ) ? null : VersionsManagerURL;

            server.VisualMarketURL = string.Equals(
                      VisualMarketURL,
                      DefaultVisualMarketURL
                  ) ? null : VisualMarketURL;

            server.ThemeDesigner = ThemeDesigner?.NeedSerialize(root) == true
              ? (ThemeDesigner)ThemeDesigner.Simplize(root) : null;

            server.ServerCluster = ServerCluster?.NeedSerialize(root) == true
              ? (ServerCluster)ServerCluster.Simplize(root) : null;

            server.DataSourceProxy = DataSourceProxy?.NeedSerialize(root) == true
              ? (DataSourceProxy)DataSourceProxy.Simplize(root) : null;

            server.DashboardNodeServiceProxy = DashboardNodeServiceProxy?.NeedSerialize(root) == true
              ? (DashboardNodeServiceProxy)DashboardNodeServiceProxy.Simplize(root) : null;

            server.MemoryDBProxy = MemoryDBProxy?.NeedSerialize(root) == true
              ? (MemoryDBProxy)MemoryDBProxy.Simplize(root) : null;

            server.Webpage = Webpage?.NeedSerialize(root) == true
              ? (WebPage)Webpage.Simplize(root) : null;

            // Only true is kept. False and null both become null, matching the default false.
            server.EnableMultipleServers = EnableMultipleServers != true ? null : EnableMultipleServers;

            server.Cache = Cache?.NeedSerialize(root) == true
              ? (CacheOptions)Cache.Simplize(root) : null;

            server.SchedulerConfig = SchedulerConfig?.NeedSerialize(root) == true
              ? (SchedulerConfigBase)SchedulerConfig.Simplize(root) : null;

            server.AnalysisDBClientConfig = AnalysisDBClientConfig?.NeedSerialize(root) == true
              ? (ServerMonetDbClusterClientConfig)AnalysisDBClientConfig.Simplize(root) : null;

            // False becomes null, true is kept, and null stays null, because null == false is
            // false.
            server.EnableCreateSemanticModel = EnableCreateSemanticModel == DefaultEnableCreateSemanticModel ? null : EnableCreateSemanticModel;

            server.LoopbackUrl = string.Equals(
               LoopbackUrl,
               DefaultLoopbackUrl
            ) ? null : LoopbackUrl;

            server.IntegrationTokenName = string.Equals(
               IntegrationTokenName,
               DefaultIntegrationTokenName
            ) ? null : IntegrationTokenName;

            server.SoftDelete = SoftDelete?.NeedSerialize(root) == true
             ? (SoftDelete)SoftDelete.Simplize(root) : null;

            server.RemoteDeployment = RemoteDeployment?.NeedSerialize(root) == true
             ? (RemoteDeploymentOptions)RemoteDeployment.Simplize(root) : null;

            server.RequireHttps = RequireHttps != true ? null : RequireHttps;

            // Inverted rule: ShowSysConfig defaults to true, so only an explicit false is written.
            server.ShowSysConfig = ShowSysConfig != false ? null : ShowSysConfig;

            server.HideWelcomeScreen = HideWelcomeScreen != true ? null : HideWelcomeScreen;

            server.Cors = Cors?.NeedSerialize(root) == true
              ? (Cors)Cors.Simplize(root) : null;

            server.ExtraHttpHeaders = ExtraHttpHeaders?.NeedSerialize(root) == true
              ? (HttpHeaders)ExtraHttpHeaders.Simplize(root) : null;

            server.ApplicationInsights = ApplicationInsights?.NeedSerialize(root) == true
              ? (ApplicationInsights)ApplicationInsights.Simplize(root) : null;

            server.BuiltInHttps = BuiltInHttps?.NeedSerialize(root) == true
              ? (BuiltInHttps)BuiltInHttps.Simplize(root) : null;

            // Same inverted rule for EnableTokenFailsPolicy, and on the next line for
            // EnableCustomLanguagePackage. Both default to true.
            server.EnableTokenFailsPolicy = EnableTokenFailsPolicy != false ? null : EnableTokenFailsPolicy;

            server.EnableCustomLanguagePackage = EnableCustomLanguagePackage != false ? null : EnableCustomLanguagePackage;

            // The comparison is called on the constant, so a null UrlPort does not throw and stays
            // null.
            server.UrlPort = DefaultUrlPort.Equals(UrlPort) ? null : UrlPort;

            return server;
        }

        /// <summary>
        /// Builds the V60 plugin list from the defaults followed by the V51 list. It keeps only
        /// paths with an existing file under "../", and removes duplicates ignoring case.
        /// </summary>
        private List<string> MigratePlugins(List<string> plugins)
        {
            // Defaults come first, so when a V51 entry differs from a default only in case,
            // Distinct keeps the default's spelling.
            IEnumerable<string> mp = DefaultPlugins;
            if (plugins != null)
            {
                mp = mp.Concat(plugins);
            }

            // File.Exists resolves the relative path against the process's current directory. A
            // default whose file is absent is dropped as well, and the result is empty when no
            // file is found.
            return mp.Where(p => File.Exists(Path.Combine("../", p)))
                     .Distinct(StringComparer.OrdinalIgnoreCase)
                     .ToList();
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Only a V51.Server is accepted. For any other node type the method returns null and
            // leaves this instance untouched.
            if (prevNode is Configuration.V51.Server prev)
            {
                // Base members migrate first, so the assignments below take precedence for any
                // member both set.
                base.MigrateFromPrevious(prev, root);
                Name = prev.Name;
                Urls = prev.Urls;
                WorkingDirectory = prev.WorkingDirectory;
                Assembly = prev.Assembly;
                // ?.ToList copies the V51 list, or keeps null when there was none. A null
                // DependsOn is later treated as nothing to serialize.
                DependsOn = prev.DependsOn?.ToList();
                EnableSwagger = prev.EnableSwagger;
                Plugins = MigratePlugins(prev.Plugins);
                // Each child is migrated into a brand-new instance of its V60 type, so whatever
                // this instance's existing children held is discarded.
                DataExtraction = (DataExtraction)new DataExtraction().MigrateFromPrevious(prev.DataExtraction, root);
                Storage = (ServerStorage)new ServerStorage().MigrateFromPrevious(prev.Storage, root);
                Upload = (ServerUpload)new ServerUpload().MigrateFromPrevious(prev.Upload, root);
                Culture = (ServerCulture)new ServerCulture().MigrateFromPrevious(prev.Culture, root);
                IdentityServer = (IdentityServerNode)new IdentityServerNode().MigrateFromPrevious(prev.IdentityServer, root);
                Cookie = (CookieOptions)new CookieOptions().MigrateFromPrevious(prev.Cookie, root);
                Authentication = (ExternalAuthentication)new ExternalAuthentication().MigrateFromPrevious(prev.Authentication, root);
                Reports = (Reports)new Reports().MigrateFromPrevious(prev.Reports, root);
                VersionsManagerURL = prev.VersionsManagerURL;
                ThemeDesigner = (ThemeDesigner)new ThemeDesigner().MigrateFromPrevious(prev.ThemeDesigner, root);
                DataSourceProxy = (DataSourceProxy)new DataSourceProxy().MigrateFromPrevious(prev.DataSourceProxy, root);
                MemoryDBProxy = (MemoryDBProxy)new MemoryDBProxy().MigrateFromPrevious(prev.MemoryDBProxy, root);
                Webpage = (WebPage)new WebPage().MigrateFromPrevious(prev.Webpage, root);
                EnableMultipleServers = prev.EnableMultipleServers;
                Cache = (CacheOptions)new CacheOptions().MigrateFromPrevious(prev.Cache, root);
                // The scheduler node is constructed with DefaultServerSchedulerPort (51990) before
                // the V51 scheduler values are migrated into it.
                SchedulerConfig = (SchedulerConfigBase)new SchedulerConfigBase(DefaultServerSchedulerPort).MigrateFromPrevious(prev.SchedulerConfig, root);
                AnalysisDBClientConfig = (ServerMonetDbClusterClientConfig)new ServerMonetDbClusterClientConfig().MigrateFromPrevious(prev.AnalysisDBClientConfig, root);
                ServerCluster = (ServerCluster)new ServerCluster().MigrateFromPrevious(prev.ServerCluster, root);
                EnableCreateSemanticModel = prev.EnableCreateSemanticModel;
                LoopbackUrl = prev.LoopbackUrl;
                // Set to false regardless of the V51 node. NeedSerialize therefore reports a
                // difference, and Simplize keeps the explicit false.
                EnableTokenFailsPolicy = false;
                RemoteDeployment = (RemoteDeploymentOptions)new RemoteDeploymentOptions().MigrateFromPrevious(prev.RemoteDeployment, root);
                PortalUri = prev.PortalUri;
                HealthCheckUrl = prev.HealthCheckUrl;
                RequireHttps = prev.RequireHttps;
                ShowSysConfig = prev.ShowSysConfig;
                HideWelcomeScreen = prev.HideWelcomeScreen;
                Cors = (Cors)new Cors().MigrateFromPrevious(prev.Cors, root);
                // Migrated from null rather than from any V51 value.
                ExtraHttpHeaders = (HttpHeaders)new HttpHeaders().MigrateFromPrevious(null, root);
                ApplicationInsights = (ApplicationInsights)new ApplicationInsights().MigrateFromPrevious(prev.ApplicationInsights, root);
                BuiltInHttps = (BuiltInHttps)new BuiltInHttps().MigrateFromPrevious(prev.BuiltInHttps, root);
                // Fixed values rather than copied ones: custom language packages are switched on
                // and the token name is reset to "token".
                EnableCustomLanguagePackage = true;
                IntegrationTokenName = DefaultIntegrationTokenName;
                // A plain new instance with no V51 data behind it.
                DashboardNodeServiceProxy = new DashboardNodeServiceProxy();
                // ProductEdition, VisualMarketURL and SoftDelete are not assigned above, so they
                // keep what this instance already held.
                return this;
            }
            return null;
        }

        public override bool NeedSerialize(IConfigNode root)
        {
            // Evaluated left to right and stops at the first difference. Nullable flags follow
            // each default: EnableSwagger counts null as different, while RequireHttps,
            // HideWelcomeScreen and similar flags only count an explicit non-default value.
            // DataExtraction through Cookie are called without null checks, so they must be
            // non-null. A scheduler LocalPort other than 51990 also forces serialization.
            return base.NeedSerialize(root)
                || !String.Equals(Name, DefaultName)
                || !string.Equals(Urls, DefaultUrl)
                || !string.Equals(WorkingDirectory, DefaultWorkingDirectory)
                || !string.Equals(Assembly, DefaultAssembly)
                || !string.Equals(PortalUri, DefaultPortalUri)
                || !string.Equals(ProductEdition, DefaultProductEdition)
                || EnableSwagger != DefaultEnableSwagger
                || DependsOnNeedSerialize()
                || PluginsNeedSerialize()
                || DataExtraction.NeedSerialize(root)
                || Storage.NeedSerialize(root)
                || Upload.NeedSerialize(root)
                || Culture.NeedSerialize(root)
                || IdentityServer.NeedSerialize(root)
                || Cookie.NeedSerialize(root)
                || Authentication?.NeedSerialize(root) == true
                || Reports?.NeedSerialize(root) == true
                || !string.Equals(VersionsManagerURL, DefaultVersionsManagerURL)
                || !string.Equals(VisualMarketURL, DefaultVisualMarketURL)
                || ThemeDesigner?.NeedSerialize(root) == true
                || ServerCluster?.NeedSerialize(root) == true
                || DataSourceProxy?.NeedSerialize(root) == true
                || DashboardNodeServiceProxy?.NeedSerialize(root) == true
                || MemoryDBProxy?.NeedSerialize(root) == true
                || Webpage?.NeedSerialize(root) == true
                || RequireHttps == true
                || ShowSysConfig == false
                || HideWelcomeScreen == true
                || Cors?.NeedSerialize(root) == true
                || ExtraHttpHeaders?.NeedSerialize(root) == true
                || ApplicationInsights?.NeedSerialize(root) == true
                || BuiltInHttps?.NeedSerialize(root) == true
                || EnableMultipleServers == true
                || Cache?.NeedSerialize(root) == true
                || SchedulerConfig?.NeedSerialize(root) == true
                || (SchedulerConfig != null && SchedulerConfig.LocalPort != Server.DefaultServerSchedulerPort)
                || AnalysisDBClientConfig?.NeedSerialize(root) == true
                || EnableCreateSemanticModel == true
                || !string.Equals(LoopbackUrl, DefaultLoopbackUrl)
                || !string.Equals(IntegrationTokenName, DefaultIntegrationTokenName)
                || SoftDelete?.NeedSerialize(root) == true
                || EnableTokenFailsPolicy == false
                || RemoteDeployment?.NeedSerialize(root) == true
                || EnableCustomLanguagePackage == false;
        }

        #endregion
        /// <summary>
        /// 创建环境变量
        /// </summary>
        /// <param name="root"></param>
        protected override void MakeEnvironments(IConfigNode root)
        {
            // Base entries are written first, so any key assigned below with the same name
            // replaces the base value.
            base.MakeEnvironments(root);

            // 取独立部署的地址;
            string clusterHost = ((SystemConfig)root).Cluster.Host;

            // Storage and DataExtraction are read without null checks. Their connection strings go
            // through EncryptionContext.Decode, so the exported value is the decoded result rather
            // than the stored text.
            _environmentVariables["Storage:StorageType"] = Storage.StorageType;
            _environmentVariables["Storage:ConnectionString"] = EncryptionContext.Decode(Storage.ConnectionString);
            _environmentVariables["DataExtraction:StorageType"] = DataExtraction.StorageType;
            _environmentVariables["DataExtraction:ConnectionString"] = EncryptionContext.Decode(DataExtraction.ConnectionString);
            _environmentVariables["Portal:PortalUri"] = PortalUri;
            _environmentVariables["Upload:TempDirectoryPath"] = Upload.TempDirectory;
            // Lowercased because bool.ToString yields "True" or "False". An unset EnableSwagger
            // exports null.
            _environmentVariables["EnableSwagger"] = EnableSwagger?.ToString().ToLower();
            _environmentVariables["ProductEdition"] = ProductEdition;
            _environmentVariables["Server:DefaultCulture"] = Culture.Culture;
            _environmentVariables["Server:SupportedCultures"] = Culture.SupportedCultures;
            _environmentVariables["IdentityServer:Provider"] = IdentityServer?.Provider;
            _environmentVariables["IdentityServer:StorageType"] = IdentityServer?.StorageType;
            _environmentVariables["IdentityServer:ConnectionString"] = EncryptionContext.Decode(IdentityServer?.ConnectionString);
            // IdentityServer is dereferenced directly here, so it must be non-null. Both flags are
            // lowercased the same way as EnableSwagger.
            _environmentVariables["IdentityServer:HideCyravexIcon"] = IdentityServer.HideCyravexIcon.ToString().ToLower();
            _environmentVariables["IdentityServer:HideTrialKeyButton"] = IdentityServer.HideTrialKeyButton.ToString().ToLower();
            _environmentVariables["VersionsManagerURL"] = VersionsManagerURL;
            // HtmlDecode turns entities such as &amp; back into literal characters, so a URL
            // stored HTML-encoded is exported in plain form.
            _environmentVariables["VisualMarketURL"] = WebUtility.HtmlDecode(VisualMarketURL);
            // Writes one indexed key per plugin, with ".." prepended to each path. The first
            // default becomes Plugins:Paths:0 pointing at
            // ../Plugins/Dashboard/Belrovan.Dashboards.Plugin.dll, using the platform separator
            // after "..". Plugins must be non-null here.
            for (int i = 0; i < Plugins.Count; i++)
                _environmentVariables[$"Plugins:Paths:{i}"] = Path.Combine("..", Plugins[i]);

            _environmentVariables["Cookie:SameSite"] = Cookie.SameSite;
            // Exports "true" only for an explicit true; a null Secure exports "false".
            _environmentVariables["Cookie:Secure"] = Cookie.Secure == true ? "true" : "false";
            // Written as "false" first and overwritten when sharing is on, so the key is always
            // present. The cookie name, domain and protection key are exported only for shared
            // cookies.
            _environmentVariables["Cookie:ShareCookie"] = "false";
            if (Cookie.ShareCookie == true)
            {
                _environmentVariables["Cookie:ShareCookie"] = "true";
                _environmentVariables["Cookie:CookieName"] = Cookie.CookieName;
                // A blank domain, or "localhost" in any case such as "LocalHost", exports null.
                // Any other domain passes through unchanged.
                _environmentVariables["Cookie:CookieDomain"] = string.IsNullOrEmpty(Cookie.CookieDomain) || string.Equals(Cookie.CookieDomain, "localhost", StringComparison.OrdinalIgnoreCase) ? null : Cookie.CookieDomain;
                _environmentVariables["Cookie:DataProtectionKey"] = Cookie.DataProtectionKey;
            }

            // Authentication has no initializer, so it is null unless set or migrated. In that
            // case nothing under Authentication:* is exported.
            if (Authentication != null)
            {
                // An empty OAuth dictionary is skipped just like a null one.
                if (Authentication.OAuth != null && Authentication.OAuth.Any())
                {
                    // Each provider's dictionary key becomes a segment of its config keys. A
                    // provider stored under "X" yields keys such as
                    // Authentication:OAuth:X:ClientId.
                    foreach (KeyValuePair<string, OAuthConfig> d in Authentication.OAuth)
                    {
                        _environmentVariables[$"Authentication:OAuth:{d.Key}:DisplayName"] = d.Value.DisplayName;
                        _environmentVariables[$"Authentication:OAuth:{d.Key}:ClientId"] = d.Value.ClientId;
                        _environmentVariables[$"Authentication:OAuth:{d.Key}:ClientSecret"] = d.Value.ClientSecret;
                        _environmentVariables[$"Authentication:OAuth:{d.Key}:AuthorizationEndpoint"] = d.Value.AuthorizationEndpoint;
                        _environmentVariables[$"Authentication:OAuth:{d.Key}:TokenEndpoint"] = d.Value.TokenEndpoint;
                        _environmentVariables[$"Authentication:OAuth:{d.Key}:UserInformationEndpoint"] = d.Value.UserInformationEndpoint;
                        _environmentVariables[$"Authentication:OAuth:{d.Key}:CallbackPath"] = d.Value.CallbackPath;
                        // The timeout is passed through ToString unchanged, while SaveTokens is
                        // lowercased like the other booleans.
                        _environmentVariables[$"Authentication:OAuth:{d.Key}:RemoteAuthenticationTimeout"] = d.Value.RemoteAuthenticationTimeout.ToString();
                        _environmentVariables[$"Authentication:OAuth:{d.Key}:SaveTokens"] = d.Value.SaveTokens.ToString().ToLower();

                        // Scopes are indexed from 0 and read without a null check, so every OAuth
                        // provider needs a non-null Scopes list. ClaimMappings, in contrast, is
                        // optional.
                        for (int l = 0; l < d.Value.Scopes.Count; l++)
                            _environmentVariables[$"Authentication:OAuth:{d.Key}:Scopes:{l}"] = d.Value.Scopes[l];

                        if (d.Value.ClaimMappings != null)
                        {
                            _environmentVariables[$"Authentication:OAuth:{d.Key}:ClaimMappings:Id"] = d.Value.ClaimMappings.Id;
                            _environmentVariables[$"Authentication:OAuth:{d.Key}:ClaimMappings:Name"] = d.Value.ClaimMappings.Name;
                            _environmentVariables[$"Authentication:OAuth:{d.Key}:ClaimMappings:Email"] = d.Value.ClaimMappings.Email;
                            _environmentVariables[$"Authentication:OAuth:{d.Key}:ClaimMappings:Surname"] = d.Value.ClaimMappings.Surname;
                            _environmentVariables[$"Authentication:OAuth:{d.Key}:ClaimMappings:GivenName"] = d.Value.ClaimMappings.GivenName;
                            _environmentVariables[$"Authentication:OAuth:{d.Key}:ClaimMappings:MobilePhone"] = d.Value.ClaimMappings.MobilePhone;
                            _environmentVariables[$"Authentication:OAuth:{d.Key}:ClaimMappings:Avatar"] = d.Value.ClaimMappings.Avatar;
                        }
                    }
                }

                // SSO settings are exported only when an SSO node exists. Every scalar key below
                // is written even when its value is null.
                if (Authentication.SSO != null)
                {
                    _environmentVariables["Authentication:SSO:AuthenticationProtocol"] = Authentication.SSO.AuthenticationProtocol;
                    _environmentVariables["Authentication:SSO:Scheme"] = Authentication.SSO.Scheme;
                    // Booleans are lowercased, while CasProtocolVersion is passed through ToString
                    // unchanged.
                    _environmentVariables["Authentication:SSO:Disabled"] = Authentication.SSO.Disabled.ToString().ToLower();
                    _environmentVariables["Authentication:SSO:EnableSLO"] = Authentication.SSO.EnableSLO.ToString().ToLower();
                    _environmentVariables["Authentication:SSO:AllowIncognizantUser"] = Authentication.SSO.AllowIncognizantUser.ToString().ToLower();
                    _environmentVariables["Authentication:SSO:CasServerUrlBase"] = Authentication.SSO.CasServerUrlBase;
                    _environmentVariables["Authentication:SSO:CasServerLogoutUrl"] = Authentication.SSO.CasServerLogoutUrl;
                    _environmentVariables["Authentication:SSO:CasProtocolVersion"] = Authentication.SSO.CasProtocolVersion.ToString();
                    _environmentVariables["Authentication:SSO:Authority"] = Authentication.SSO.Authority;
                    _environmentVariables["Authentication:SSO:MetadataAddress"] = Authentication.SSO.MetadataAddress;
                    _environmentVariables["Authentication:SSO:ClientId"] = Authentication.SSO.ClientId;
                    _environmentVariables["Authentication:SSO:ClientSecret"] = Authentication.SSO.ClientSecret;

                    // Unlike the OAuth scopes above, SSO scopes are optional.
                    if (Authentication.SSO.Scopes != null)
                    {
                        for (int i = 0; i < Authentication.SSO.Scopes.Count; i++)
                        {
                            _environmentVariables[$"Authentication:SSO:Scopes:{i}"] = Authentication.SSO.Scopes[i];
                        }
                    }

                    _environmentVariables["Authentication:SSO:CallbackPath"] = Authentication.SSO.CallbackPath;
                    _environmentVariables["Authentication:SSO:ResponseType"] = Authentication.SSO.ResponseType;
                    _environmentVariables["Authentication:SSO:ResponseMode"] = Authentication.SSO.ResponseMode;
                    _environmentVariables["Authentication:SSO:RequireHttpsMetadata"] = Authentication.SSO.RequireHttpsMetadata.ToString().ToLower();
                    _environmentVariables["Authentication:SSO:GetClaimsFromUserInfoEndpoint"] = Authentication.SSO.GetClaimsFromUserInfoEndpoint.ToString().ToLower();
                    _environmentVariables["Authentication:SSO:SaveTokens"] = Authentication.SSO.SaveTokens.ToString().ToLower();
                    _environmentVariables["Authentication:SSO:UsePkce"] = Authentication.SSO.UsePkce.ToString().ToLower();
                    _environmentVariables["Authentication:SSO:AuthorizationEndpoint"] = Authentication.SSO.AuthorizationEndpoint;
                    _environmentVariables["Authentication:SSO:TokenEndpoint"] = Authentication.SSO.TokenEndpoint;
                    _environmentVariables["Authentication:SSO:UserInformationEndpoint"] = Authentication.SSO.UserInformationEndpoint;

                    if (Authentication.SSO.ClaimMappings != null)
                    {
                        // Each dictionary entry becomes its own key. A mapping from Email to mail
                        // exports Authentication:SSO:ClaimMappings:Email with the value mail.
                        foreach (KeyValuePair<string, string> claimMappings in Authentication.SSO.ClaimMappings)
                        {
                            _environmentVariables["Authentication:SSO:ClaimMappings:" + claimMappings.Key] = claimMappings.Value;
                        }
                    }
                }
            }

            if (Reports != null)
            {
                // Parsing ignores case and accepts a member name or a numeric string. The enum's
                // integer value is exported wrapped in literal double-quote characters, so a
                // member with value 1 exports the three characters "1".
                if (Reports.ParametersPanelPosition is string parametersPanelPosition &&
                    Enum.TryParse<ReportParametersPanelPositions>(parametersPanelPosition, true, out var newParametersPanelPosition))
                {
                    _environmentVariables[$"Reports:Reporting:ParametersPanelPosition"] = $"\"{(int)newParametersPanelPosition}\"";
                }
                else
                {
                    // Anything that is not a parsable string, including null or an unknown name,
                    // exports the integer of ReportParametersPanelPositions.Default in the same
                    // quoted form.
                    _environmentVariables[$"Reports:Reporting:ParametersPanelPosition"] = $"\"{(int)ReportParametersPanelPositions.Default}\"";
                }

                var sessionManager = Reports.SessionManager;
                // Missing session-manager values fall back to "rendering-temp", 24 and 72. With no
                // SessionManager at all, all three fallbacks apply.
                _environmentVariables["SessionManager:Path"] = sessionManager?.Path ?? "rendering-temp";
                _environmentVariables["SessionManager:CleanupInterval"] = sessionManager?.CleanupInterval?.ToString() ?? 24.ToString();
                _environmentVariables["SessionManager:TemporaryExpirationPeriod"] = sessionManager?.ExpirationPeriod?.ToString() ?? 72.ToString();
            }

            if (ThemeDesigner != null)
            {
                // Theme designer keys are written only when set. An absent value leaves no key at
                // all rather than a null entry.
                if (!string.IsNullOrWhiteSpace(ThemeDesigner.Url))
                {
                    _environmentVariables["ThemeDesigner:Url"] = ThemeDesigner.Url;
                }

                if (ThemeDesigner.Timeout != null)
                {
                    _environmentVariables["ThemeDesigner:Timeout"] = ThemeDesigner.Timeout.Value.ToString();
                }
            }
            // 将global Settings也作为参数考虑进去
            var globalSettings = ((SystemConfig)root).GlobalSettings;

            //ServerCluster
            if (ServerCluster != null && ServerCluster.PrimaryNode != null)
            {
                // All cluster keys are taken from ServerCluster.
                _environmentVariables["Cluster:PrimaryNode:Host"] = ServerCluster.PrimaryNode.Host;
                _environmentVariables["Cluster:PrimaryNode:Port"] = ServerCluster.PrimaryNode.Port;
                _environmentVariables["Cluster:Host"] = ServerCluster.Host;
                _environmentVariables["Cluster:Port"] = ServerCluster.Port;
                _environmentVariables["Cluster:Secret"] = ServerCluster.Secret;
                // AkkaHeartbeatConfig receives the cluster's own heartbeat setting, null for the
                // middle level, and the global setting.
                _environmentVariables["Cluster:HeartbeatInterval"] = AkkaHeartbeatConfig.GetHeartbeatInterval(ServerCluster.AkkaHeartbeat, null, globalSettings.AkkaHeartbeat).ToString();
                _environmentVariables["Cluster:AcceptableHeartbeatPause"] = AkkaHeartbeatConfig.GetHeartbeatAcceptablePause(ServerCluster.AkkaHeartbeat, null, globalSettings.AkkaHeartbeat).ToString();
                _environmentVariables["Cluster:Threshold"] = AkkaHeartbeatConfig.GetHeartbeatThreshold(ServerCluster.AkkaHeartbeat, null, globalSettings.AkkaHeartbeat).ToString();
            }

            //Data source proxy
            DataSourceProxy appsettingsProxy = new DataSourceProxy();//appsettings.pos.json中的默认值

            if (!string.IsNullOrWhiteSpace(DataSourceProxy.URI))
                _environmentVariables["DataSourceProxy:URI"] = DataSourceProxy.URI;
            else
                _environmentVariables["DataSourceProxy:URI"] = "http://" + clusterHost + ":51988";

            // UserName falls back when null or empty. Password, on the next check, also falls back
            // when it is whitespace only. Both fallbacks come from a freshly constructed
            // DataSourceProxy.
            if (!string.IsNullOrEmpty(DataSourceProxy.Auth.UserName))
                _environmentVariables["DataSourceProxy:Auth:UserName"] = DataSourceProxy.Auth.UserName;
            else
                _environmentVariables["DataSourceProxy:Auth:UserName"] = appsettingsProxy.Auth.UserName;

            if (!string.IsNullOrWhiteSpace(DataSourceProxy.Auth.Password))
                _environmentVariables["DataSourceProxy:Auth:Password"] = DataSourceProxy.Auth.Password;
            else
                _environmentVariables["DataSourceProxy:Auth:Password"] = appsettingsProxy.Auth.Password;

            //DashboardNodeService Proxy
            if (!string.IsNullOrWhiteSpace(DashboardNodeServiceProxy?.URI))
            {
                // There is no fallback: without a URI, this method leaves DashboardNodeWorkerUrl
                // unset.
                _environmentVariables["DashboardNodeWorkerUrl"] = DashboardNodeServiceProxy.URI;
            }
            //Scheduler appsettings.pos.json MemoryDBProxy
            MemoryDBProxy appsettingsMemoryDBProxy = new MemoryDBProxy();//appsettings.pos.json中的默认值

            //MemoryDB Proxy
            if (!string.IsNullOrWhiteSpace(MemoryDBProxy.URI))
                _environmentVariables["MemoryDBService:Urls"] = MemoryDBProxy.URI;
            else
                _environmentVariables["MemoryDBService:Urls"] = "http://" + clusterHost + ":51987";


            // Auth is dereferenced in the test itself, so MemoryDBProxy and its Auth must both be
            // non-null here.
            if (!string.IsNullOrEmpty(MemoryDBProxy.Auth.UserName))
                _environmentVariables["MemoryDBService:Auth:UserName"] = MemoryDBProxy.Auth?.UserName;
            else
                _environmentVariables["MemoryDBService:Auth:UserName"] = appsettingsMemoryDBProxy.Auth?.UserName;

            // The password falls back to the default when it is whitespace only, not just when it
            // is empty.
            if (!string.IsNullOrWhiteSpace(MemoryDBProxy.Auth.Password))
                _environmentVariables["MemoryDBService:Auth:Password"] = MemoryDBProxy.Auth?.Password;
            else
                _environmentVariables["MemoryDBService:Auth:Password"] = appsettingsMemoryDBProxy.Auth?.Password;



            //PathBase
            if (!string.IsNullOrWhiteSpace(globalSettings.PathBase))
            {
                // PathBase comes only from the global settings and is emitted only when non-blank.
                _environmentVariables["PathBase"] = globalSettings.PathBase;
            }
            //Webpage
            if (Webpage?.AllowRelativeUrl != null)
            {
                // Exported only when AllowRelativeUrl is explicitly set.
                _environmentVariables["Webpage:AllowRelativeUrl"] = Webpage.AllowRelativeUrl.Value.ToString().ToLower();
            }

            // RequireHttps exports "true" only for an explicit true.
            _environmentVariables["RequireHttps"] = RequireHttps == true ? "true" : "false";
            // Uses bool.ToString without lowercasing, so these two export "True" or "False", or
            // null when unset.
            _environmentVariables["ShowSysConfig"] = ShowSysConfig?.ToString();
            _environmentVariables["HideWelcomeScreen"] = HideWelcomeScreen?.ToString();

            if (Cors != null)
            {
                // Lists are joined with semicolons, so origins a and b give "a;b". A null or empty
                // list exports null.
                _environmentVariables["CORS:AllowOrigins"] = Cors.AllowedOrigins != null && Cors.AllowedOrigins.Any() ? string.Join(";", Cors.AllowedOrigins) : null;
                _environmentVariables["CORS:ExposedHeaders"] = Cors.ExposedHeaders != null && Cors.ExposedHeaders.Any() ? string.Join(";", Cors.ExposedHeaders) : null;
            }

            if (ExtraHttpHeaders != null)
            {
                // The shared dictionary is passed in so the header node adds its own keys to it.
                ExtraHttpHeaders.MakeEnvironments(_environmentVariables);
            }

            if (ApplicationInsights != null)
            {
                // An unset flag exports "false", and a missing key exports an empty string rather
                // than null.
                _environmentVariables["ApplicationInsights:UseApplicationInsights"] = (ApplicationInsights.UseApplicationInsights ?? false).ToString().ToLower();
                _environmentVariables["ApplicationInsights:InstrumentationKey"] = ApplicationInsights.InstrumentationKey ?? string.Empty;
            }

            if (BuiltInHttps != null)
            {
                // Both flags export "true" only for an explicit true.
                _environmentVariables["BuiltInHttps:EnableBuiltInHttps"] = BuiltInHttps.EnableBuiltInHttps == true ? "true" : "false";
                _environmentVariables["BuiltInHttps:EnableHttpsDefaultPort"] = BuiltInHttps.EnableHttpsDefaultPort == true ? "true" : "false";
                _environmentVariables["BuiltInHttps:Certificate:Path"] = BuiltInHttps.Certificate?.Path;
                var decodedPassword = BuiltInHttps.Certificate?.Password;
                // DecryptionUtils.Decode is applied to the stored password. When it yields null or
                // empty text, the stored value is exported unchanged.
                var decrypt = DecryptionUtils.Decode(decodedPassword);
                _environmentVariables["BuiltInHttps:Certificate:Password"] = string.IsNullOrEmpty(decrypt) ? decodedPassword : decrypt;
            }

            // Null exports "false", matching the default.
            _environmentVariables["EnableMultipleServers"] = (EnableMultipleServers ?? false).ToString().ToLower();

            if (SoftDelete != null)
            {
                // The enable flag exports "true" only for an explicit true. An unset RetentionTime
                // exports null.
                _environmentVariables["SoftDelete:EnableSoftDelete"] = SoftDelete.EnableSoftDelete == true ? "true" : "false";
                _environmentVariables["SoftDelete:RetentionTime"] = SoftDelete.RetentionTime?.ToString();
            }

            if (Cache != null)
            {
                if (Cache.DocumentRecordCache != null)
                {
                    // Each cache section is exported only when present. Its Enabled flag is
                    // lowercased, and Size and Expiration are passed through ToString.
                    _environmentVariables["Cache:DocumentRecordCache:Enabled"] = Cache.DocumentRecordCache.Enabled.ToString().ToLower();
                    _environmentVariables["Cache:DocumentRecordCache:Size"] = Cache.DocumentRecordCache.Size.ToString();
                    _environmentVariables["Cache:DocumentRecordCache:Expiration"] = Cache.DocumentRecordCache.Expiration.ToString();
                }

                if (Cache.AttachmentCache != null)
                {
                    _environmentVariables["Cache:AttachmentCache:Enabled"] = Cache.AttachmentCache.Enabled.ToString().ToLower();
                    _environmentVariables["Cache:AttachmentCache:Size"] = Cache.AttachmentCache.Size.ToString();
                    _environmentVariables["Cache:AttachmentCache:Expiration"] = Cache.AttachmentCache.Expiration.ToString();
                }

                if (Cache.DashboardQueryCache != null)
                {
                    _environmentVariables["Cache:DashboardQueryCache:Enabled"] = Cache.DashboardQueryCache.Enabled.ToString().ToLower();
                    _environmentVariables["Cache:DashboardQueryCache:Size"] = Cache.DashboardQueryCache.Size.ToString();
                    _environmentVariables["Cache:DashboardQueryCache:Expiration"] = Cache.DashboardQueryCache.Expiration.ToString();
                }

                if (Cache.DistributedDatabaseCache != null)
                {
                    _environmentVariables["Cache:DistributedDatabaseCache:ExpiredItemsDeletionInternal"] = Cache.DistributedDatabaseCache.ExpiredItemsDeletionInterval.ToString();
                    _environmentVariables["Cache:DistributedDatabaseCache:DefaultSlidingExpiration"] = Cache.DistributedDatabaseCache.DefaultSlidingExpiration.ToString();
                    _environmentVariables["Cache:DistributedDatabaseCache:EnableAutoSliding"] = Cache.DistributedDatabaseCache.EnableAutoSliding.ToString().ToLower();
                }

                if (Cache.DistributedMemoryCache != null)
                {
                    // Follows the certificate password's decode rule: an empty decode result
                    // exports the stored ConfigString.
                    var decodedConnection = DecryptionUtils.Decode(Cache.DistributedMemoryCache.ConfigString);
                    _environmentVariables["Cache:DistributedMemoryCache:ConfigString"] = string.IsNullOrEmpty(decodedConnection) ? Cache.DistributedMemoryCache.ConfigString : decodedConnection;
                    _environmentVariables["Cache:DistributedMemoryCache:InstanceName"] = Cache.DistributedMemoryCache.InstanceName;
                }
            }

            // SchedulerConfigBase resolves mode, host and port from this server's SchedulerConfig,
            // which may be null, and from the global scheduler settings. The host helpers also
            // receive clusterHost.
            var schedulerMode = SchedulerConfigBase.GetMode(SchedulerConfig, globalSettings.SchedulerConfig);
            _environmentVariables["ScheduleConfig:Mode"] = schedulerMode;
            var serverHost = SchedulerConfigBase.GetServerHost(SchedulerConfig, globalSettings.SchedulerConfig, clusterHost);
            var serverPort = SchedulerConfigBase.GetServerPort(SchedulerConfig, globalSettings.SchedulerConfig);
            // In-process mode, matched ignoring case, needs only HostName and Port.
            if (string.Equals(schedulerMode, "InProcess", StringComparison.OrdinalIgnoreCase))
            {
                _environmentVariables["ScheduleConfig:HostName"] = serverHost;
                _environmentVariables["ScheduleConfig:Port"] = serverPort.ToString();
            }
            else
            {
                // Other modes export a local endpoint plus the server endpoint, and LocalPort
                // falls back to 51990.
                _environmentVariables["ScheduleConfig:LocalHost"] = SchedulerConfigBase.GetLocalHost(SchedulerConfig, globalSettings.SchedulerConfig, clusterHost);
                _environmentVariables["ScheduleConfig:LocalPort"] = SchedulerConfigBase.GetLocalPort(SchedulerConfig, Server.DefaultServerSchedulerPort).ToString();
                _environmentVariables["ScheduleConfig:ServerHost"] = serverHost;
                _environmentVariables["ScheduleConfig:ServerPort"] = serverPort.ToString();
            }
            // This service's LogLevel.Default is used when set, otherwise the global default.
            // Either value is converted by Utils.ConvertToAkkaLogLevel.
            _environmentVariables["ScheduleConfig:LogLevel"] = Utils.ConvertToAkkaLogLevel(LogLevel?.Default ?? globalSettings.LogLevel.Default);
            // Heartbeat values pass three levels to AkkaHeartbeatConfig: this scheduler node, the
            // global scheduler node, and the global heartbeat settings.
            _environmentVariables["ScheduleConfig:HeartbeatInterval"] = AkkaHeartbeatConfig.GetHeartbeatInterval(SchedulerConfig?.AkkaHeartbeat, globalSettings.SchedulerConfig?.AkkaHeartbeat, globalSettings.AkkaHeartbeat).ToString();
            _environmentVariables["ScheduleConfig:AcceptableHeartbeatPause"] = AkkaHeartbeatConfig.GetHeartbeatAcceptablePause(SchedulerConfig?.AkkaHeartbeat, globalSettings.SchedulerConfig?.AkkaHeartbeat, globalSettings.AkkaHeartbeat).ToString();
            _environmentVariables["ScheduleConfig:Threshold"] = AkkaHeartbeatConfig.GetHeartbeatThreshold(SchedulerConfig?.AkkaHeartbeat, globalSettings.SchedulerConfig?.AkkaHeartbeat, globalSettings.AkkaHeartbeat).ToString();

            if (AnalysisDBClientConfig != null)
            {
                _environmentVariables["MonetDbCluster:Client:MonetDbClientConfig:LogLevel"] = Utils.ConvertToAkkaLogLevel(LogLevel?.Default ?? globalSettings.LogLevel.Default);
                // HostName falls back to clusterHost when unset.
                _environmentVariables[$"MonetDbCluster:Client:MonetDbClientConfig:HostName"] = AnalysisDBClientConfig?.HostName ?? clusterHost;

                // Port is read through .Value, so it must hold a value whenever this node exists.
                _environmentVariables[$"MonetDbCluster:Client:MonetDbClientConfig:Port"] = AnalysisDBClientConfig.Port.Value.ToString();
                // Seed nodes come from this node, or else from the global settings. The resulting
                // list is indexed from 0 and must be non-null.
                var seedNodes = AnalysisDBClientConfig.SeedNodes ?? globalSettings.AnalysisDBSeedNodes;
                for (int i = 0; i < seedNodes.Count; i++)
                    _environmentVariables[$"MonetDbCluster:Client:MonetDbClientConfig:SeedNodes:{i}"] = seedNodes[i];
                // Unlike the scheduler keys, the middle heartbeat level is null here: only this
                // node's setting and the global one are passed.
                _environmentVariables["MonetDbCluster:Client:MonetDbClientConfig:HeartbeatInterval"] = AkkaHeartbeatConfig.GetHeartbeatInterval(AnalysisDBClientConfig.AkkaHeartbeat, null, globalSettings.AkkaHeartbeat).ToString();
                _environmentVariables["MonetDbCluster:Client:MonetDbClientConfig:AcceptableHeartbeatPause"] = AkkaHeartbeatConfig.GetHeartbeatAcceptablePause(AnalysisDBClientConfig.AkkaHeartbeat, null, globalSettings.AkkaHeartbeat).ToString();
                _environmentVariables["MonetDbCluster:Client:MonetDbClientConfig:Threshold"] = AkkaHeartbeatConfig.GetHeartbeatThreshold(AnalysisDBClientConfig.AkkaHeartbeat, null, globalSettings.AkkaHeartbeat).ToString();
            }

            // Null exports "false" here and "true" for EnableTokenFailsPolicy below, matching each
            // default.
            _environmentVariables["EnableCreateSemanticModel"] = (EnableCreateSemanticModel ?? false).ToString().ToLower();
            // LoopbackUrl and IntegrationTokenName are exported as stored, so a null LoopbackUrl
            // exports null.
            _environmentVariables["LoopbackUrl"] = LoopbackUrl;
            _environmentVariables["IntegrationTokenName"] = IntegrationTokenName;
            _environmentVariables["EnableTokenFailsPolicy"] = (EnableTokenFailsPolicy ?? true).ToString().ToLower();

            if (RemoteDeployment != null)
            {
                // An unset install timeout exports "300".
                _environmentVariables["RemoteDeployment:InstallModuleTimeout"] = RemoteDeployment.InstallModuleTimeout != null ? RemoteDeployment.InstallModuleTimeout.Value.ToString() : 300.ToString();
            }
        }

    }
}
