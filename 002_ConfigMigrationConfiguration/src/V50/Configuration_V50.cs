using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V50
{
    /// <summary>
    /// A database the service keeps its data in: its kind and connection string. Each user names its
    /// own default database.
    /// </summary>
    public abstract class DataStorage : IConfigNode
    {
        public const string DefaultStorageType = "Postgres";

        protected abstract string DefaultDatabase { get; }

        protected string DefaultConnectionString => $"Host=localhost;Port=5444;UserName=cyravex-enterprise;Password=<database-password>;Database={DefaultDatabase};";

        [DefaultValue(DefaultStorageType)]
        public string StorageType { get; set; } = DefaultStorageType;

        public string ConnectionString { get; set; }

        public virtual IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is DataStorage prev)
            {
                StorageType = prev.StorageType ?? DefaultStorageType;
                ConnectionString = prev.ConnectionString ?? DefaultConnectionString;
                return this;
            }
            return null;
        }

        public virtual bool NeedSerialize(IConfigNode root)
        {
            return true;
        }

        public virtual IConfigNode Simplize(IConfigNode root)
        {
            var node = (DataStorage)MemberwiseClone();
            node.StorageType = string.IsNullOrEmpty(StorageType) ? DefaultStorageType : StorageType;
            node.ConnectionString = string.IsNullOrEmpty(ConnectionString) ? DefaultConnectionString : ConnectionString;
            return node;
        }
    }

    /// <summary>
    /// Settings every service has and the global section gives defaults for.
    /// </summary>
    public class BasicServiceSettings : IConfigNode
    {
        public const string DefaultIdentityServerUrl = "http://localhost:51980";
        public const int DefaultTryRestartCount = -1;
        public const string DefaultCommand = "dotnet";
        public const bool DefaultRedirectOutputService = false;
        public const bool DefaultEnableHealthCheck = true;

        [DefaultValue(null)]
        public string IdentityServerUrl { get; set; } = DefaultIdentityServerUrl;

        public LogLevel LogLevel { get; set; } = new LogLevel();

        [DefaultValue(DefaultCommand)]
        public string Command { get; set; } = DefaultCommand;

        [DefaultValue(DefaultTryRestartCount)]
        public int? TryRestartCount { get; set; } = DefaultTryRestartCount;

        [DefaultValue(DefaultEnableHealthCheck)]
        public bool? EnableHealthCheck { get; set; } = DefaultEnableHealthCheck;

        [DefaultValue(DefaultRedirectOutputService)]
        public bool? RedirectOutputOfService { get; set; } = DefaultRedirectOutputService;

        public virtual IConfigNode FillObject(IConfigNode root, IConfigNode currentNode)
        {
            var settings = (BasicServiceSettings)currentNode;
            settings.IdentityServerUrl = IdentityServerUrl;
            settings.TryRestartCount = TryRestartCount == DefaultTryRestartCount ? null : TryRestartCount;
            settings.Command = string.Equals(Command, DefaultCommand) ? null : Command;
            settings.LogLevel = (LogLevel != null && LogLevel.NeedSerialize(root)) ? LogLevel.Simplize(root) as LogLevel : null;
            settings.EnableHealthCheck = EnableHealthCheck == DefaultEnableHealthCheck ? null : EnableHealthCheck;
            settings.RedirectOutputOfService = RedirectOutputOfService == DefaultRedirectOutputService ? null : RedirectOutputOfService;
            return currentNode;
        }

        public virtual IConfigNode Simplize(IConfigNode root)
        {
            return FillObject(root, new BasicServiceSettings());
        }

        public virtual bool NeedSerialize(IConfigNode root) => true;

        public virtual IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // 5.0 is the oldest release read, so there is nothing to take over.
            return prevNode == null ? null : this;
        }
    }

    /// <summary>
    /// Database of the analysis service; its connection string is handed to the server only when set.
    /// </summary>
    public class AnalysisService : IConfigNode
    {
        public string StorageType { get; set; }

        public string ConnectionString { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Nothing comes before this node; it starts from its defaults.
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return !string.IsNullOrEmpty(StorageType)
                   || !string.IsNullOrEmpty(ConnectionString);
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new AnalysisService
            {
                StorageType = string.IsNullOrEmpty(StorageType) ? null : StorageType,
                ConnectionString = string.IsNullOrEmpty(ConnectionString) ? null : ConnectionString,
            };
        }
    }

    /// <summary>
    /// Telemetry switch and key.
    /// </summary>
    public class ApplicationInsights : IConfigNode
    {
        public const bool DefaultUseApplicationInsights = false;
        [DefaultValue(DefaultUseApplicationInsights)]
        public bool? UseApplicationInsights { get; set; } = DefaultUseApplicationInsights;

        public string InstrumentationKey { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Nothing comes before this node; it starts from its defaults.
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return (UseApplicationInsights != null && !Equals(UseApplicationInsights, DefaultUseApplicationInsights))
                   || !string.IsNullOrEmpty(InstrumentationKey);
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new ApplicationInsights
            {
                UseApplicationInsights = Equals(UseApplicationInsights, DefaultUseApplicationInsights) ? null : UseApplicationInsights,
                InstrumentationKey = string.IsNullOrEmpty(InstrumentationKey) ? null : InstrumentationKey,
            };
        }
    }

    /// <summary>
    /// Address of the server the portal forwards to.
    /// </summary>
    public class Backend : IConfigNode
    {
        public string Host { get; set; }

        public int? Port { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Nothing comes before this node; it starts from its defaults.
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return !string.IsNullOrEmpty(Host)
                   || Port != null;
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new Backend
            {
                Host = string.IsNullOrEmpty(Host) ? null : Host,
                Port = Port,
            };
        }
    }

    /// <summary>
    /// HTTPS served by the program itself, with its certificate.
    /// </summary>
    public class BuiltInHttps : IConfigNode
    {
        public const bool DefaultEnableBuiltInHttps = false;
        [DefaultValue(DefaultEnableBuiltInHttps)]
        public bool? EnableBuiltInHttps { get; set; } = DefaultEnableBuiltInHttps;

        public const bool DefaultEnableHttpsDefaultPort = false;
        [DefaultValue(DefaultEnableHttpsDefaultPort)]
        public bool? EnableHttpsDefaultPort { get; set; } = DefaultEnableHttpsDefaultPort;

        public Certificate Certificate { get; set; } = new Certificate();

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Nothing comes before this node; it starts from its defaults.
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return (EnableBuiltInHttps != null && !Equals(EnableBuiltInHttps, DefaultEnableBuiltInHttps))
                   || (EnableHttpsDefaultPort != null && !Equals(EnableHttpsDefaultPort, DefaultEnableHttpsDefaultPort))
                   || (Certificate != null && Certificate.NeedSerialize(root));
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new BuiltInHttps
            {
                EnableBuiltInHttps = Equals(EnableBuiltInHttps, DefaultEnableBuiltInHttps) ? null : EnableBuiltInHttps,
                EnableHttpsDefaultPort = Equals(EnableHttpsDefaultPort, DefaultEnableHttpsDefaultPort) ? null : EnableHttpsDefaultPort,
                Certificate = Certificate != null && Certificate.NeedSerialize(root) ? (Certificate)Certificate.Simplize(root) : null,
            };
        }
    }

    /// <summary>
    /// Certificate file and its password.
    /// </summary>
    public class Certificate : IConfigNode
    {
        public string Path { get; set; }

        public string Password { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Nothing comes before this node; it starts from its defaults.
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return !string.IsNullOrEmpty(Path)
                   || !string.IsNullOrEmpty(Password);
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new Certificate
            {
                Path = string.IsNullOrEmpty(Path) ? null : Path,
                Password = string.IsNullOrEmpty(Password) ? null : Password,
            };
        }
    }

    /// <summary>
    /// Authentication cookie settings.
    /// </summary>
    public class CookieOptions : IConfigNode
    {
        public const string DefaultSameSite = "Lax";
        [DefaultValue(DefaultSameSite)]
        public string SameSite { get; set; } = DefaultSameSite;

        public const bool DefaultShareCookie = true;
        [DefaultValue(DefaultShareCookie)]
        public bool? ShareCookie { get; set; } = DefaultShareCookie;

        public const string DefaultCookieName = "cyravex.sc";
        [DefaultValue(DefaultCookieName)]
        public string CookieName { get; set; } = DefaultCookieName;

        public string CookieDomain { get; set; }

        public const string DefaultDataProtectionKey = "<data-protection-key>";
        [DefaultValue(DefaultDataProtectionKey)]
        public string DataProtectionKey { get; set; } = DefaultDataProtectionKey;

        public const bool DefaultSecure = false;
        [DefaultValue(DefaultSecure)]
        public bool? Secure { get; set; } = DefaultSecure;

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Nothing comes before this node; it starts from its defaults.
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return (SameSite != null && !Equals(SameSite, DefaultSameSite))
                   || (ShareCookie != null && !Equals(ShareCookie, DefaultShareCookie))
                   || (CookieName != null && !Equals(CookieName, DefaultCookieName))
                   || !string.IsNullOrEmpty(CookieDomain)
                   || (DataProtectionKey != null && !Equals(DataProtectionKey, DefaultDataProtectionKey))
                   || (Secure != null && !Equals(Secure, DefaultSecure));
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new CookieOptions
            {
                SameSite = Equals(SameSite, DefaultSameSite) ? null : SameSite,
                ShareCookie = Equals(ShareCookie, DefaultShareCookie) ? null : ShareCookie,
                CookieName = Equals(CookieName, DefaultCookieName) ? null : CookieName,
                CookieDomain = string.IsNullOrEmpty(CookieDomain) ? null : CookieDomain,
                DataProtectionKey = Equals(DataProtectionKey, DefaultDataProtectionKey) ? null : DataProtectionKey,
                Secure = Equals(Secure, DefaultSecure) ? null : Secure,
            };
        }
    }

    /// <summary>
    /// Origins and headers allowed across sites.
    /// </summary>
    public class Cors : IConfigNode
    {
        public List<string> AllowedOrigins { get; set; }

        public List<string> ExposedHeaders { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Nothing comes before this node; it starts from its defaults.
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return (AllowedOrigins != null && AllowedOrigins.Count > 0)
                   || (ExposedHeaders != null && ExposedHeaders.Count > 0);
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new Cors
            {
                AllowedOrigins = AllowedOrigins != null && AllowedOrigins.Count > 0 ? AllowedOrigins.ToList() : null,
                ExposedHeaders = ExposedHeaders != null && ExposedHeaders.Count > 0 ? ExposedHeaders.ToList() : null,
            };
        }
    }

    /// <summary>
    /// Address of the theme designer and its timeout.
    /// </summary>
    public class ThemeDesigner : IConfigNode
    {
        public string Url { get; set; }

        public int? Timeout { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Nothing comes before this node; it starts from its defaults.
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return !string.IsNullOrEmpty(Url)
                   || Timeout != null;
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new ThemeDesigner
            {
                Url = string.IsNullOrEmpty(Url) ? null : Url,
                Timeout = Timeout,
            };
        }
    }

    /// <summary>
    /// Web page widget settings.
    /// </summary>
    public class WebPage : IConfigNode
    {
        public bool? AllowRelativeUrl { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Nothing comes before this node; it starts from its defaults.
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return AllowRelativeUrl != null;
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new WebPage
            {
                AllowRelativeUrl = AllowRelativeUrl,
            };
        }
    }

    /// <summary>
    /// Address of the server a worker talks to.
    /// </summary>
    public class WorkerBackend : IConfigNode
    {
        public string ServerUrl { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Nothing comes before this node; it starts from its defaults.
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return !string.IsNullOrEmpty(ServerUrl);
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new WorkerBackend
            {
                ServerUrl = string.IsNullOrEmpty(ServerUrl) ? null : ServerUrl,
            };
        }
    }

    /// <summary>
    /// Database the extracted data is cached in.
    /// </summary>
    public class DataExtraction : DataStorage
    {
        protected override string DefaultDatabase => "wyndatacache";
    }

    /// <summary>
    /// Database the server keeps its documents in.
    /// </summary>
    public class ServerStorage : DataStorage
    {
        protected override string DefaultDatabase => "wynserverdata";
    }

    /// <summary>
    /// The whole settings file of release 5.0: global settings, this node's cluster place, the
    /// services it runs.
    /// </summary>
    public class SystemConfig : IConfigNode
    {
        public GlobalSettings GlobalSettings { get; set; } = new GlobalSettings();

        public Cluster Cluster { get; set; } = new Cluster();

        public Services Services { get; set; } = new Services();

        public Metrics Metrics { get; set; } = new Metrics();

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // The oldest release read: nothing comes before it.
            return null;
        }

        public bool NeedSerialize(IConfigNode root) => true;

        public IConfigNode Simplize(IConfigNode root)
        {
            return new SystemConfig
            {
                GlobalSettings = GlobalSettings == null ? null : (GlobalSettings)GlobalSettings.Simplize(root),
                Cluster = Cluster == null ? null : (Cluster)Cluster.Simplize(root),
                Services = Services == null ? null : (Services)Services.Simplize(root),
                Metrics = Metrics != null && Metrics.NeedSerialize(root) ? (Metrics)Metrics.Simplize(root) : null,
            };
        }
    }

    /// <summary>
    /// The services of this node, one member per kind; a member that is null is not installed here.
    /// </summary>
    public class Services : IConfigNode
    {
        public Server Server { get; set; }

        public Portal Portal { get; set; }

        public ReportingWorker Worker { get; set; }

        public CotWorker CotWorker { get; set; }

        public DashboardWorker DashboardWorker { get; set; }

        public DataSourceService DataSourceService { get; set; }


        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // The oldest release read: nothing comes before it.
            return null;
        }

        public bool NeedSerialize(IConfigNode root) => true;

        /// <summary>
        /// Every installed service is written, even with only default values, since being present
        /// is what marks it installed.
        /// </summary>
        public IConfigNode Simplize(IConfigNode root)
        {
            return new Services
            {
                Server = (Server)Server?.Simplize(root),
                Portal = (Portal)Portal?.Simplize(root),
                Worker = (ReportingWorker)Worker?.Simplize(root),
                CotWorker = (CotWorker)CotWorker?.Simplize(root),
                DashboardWorker = (DashboardWorker)DashboardWorker?.Simplize(root),
                DataSourceService = (DataSourceService)DataSourceService?.Simplize(root),
            };
        }
    }

    /// <summary>
    /// This node's place in the monitor's cluster: its address, role, secret and, for a secondary,
    /// the primary it joins.
    /// </summary>
    public class Cluster : IConfigNode
    {
        public const string DefaultHost = "127.0.0.1";
        public const string DefaultPort = "51986";
        public const string DefaultRole = "primary";

        public string Host { get; set; } = DefaultHost;

        public string Port { get; set; } = DefaultPort;

        public string Secret { get; set; }

        public string Role { get; set; } = DefaultRole;

        public PrimaryNode PrimaryNode { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // The oldest release read: nothing comes before it.
            return null;
        }

        public bool NeedSerialize(IConfigNode root) => true;

        public IConfigNode Simplize(IConfigNode root)
        {
            return new Cluster
            {
                Host = string.IsNullOrEmpty(Host) ? DefaultHost : Host,
                Port = string.IsNullOrEmpty(Port) ? DefaultPort : Port,
                Secret = string.IsNullOrEmpty(Secret) ? null : Secret,
                Role = string.IsNullOrEmpty(Role) ? DefaultRole : Role,
                PrimaryNode = PrimaryNode == null ? null : (PrimaryNode)PrimaryNode.Simplize(root)
            };
        }
    }

    /// <summary>
    /// The server's own cluster membership: its address, secret and the primary node it joins.
    /// </summary>
    public class ServerCluster : IConfigNode
    {
        public const string DefaultHost = "127.0.0.1";
        public const string DefaultPort = "51985";

        public string Host { get; set; } = DefaultHost;

        public string Port { get; set; } = DefaultPort;

        public string Secret { get; set; }

        public PrimaryNode PrimaryNode { get; set; } = new PrimaryNode();

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // The oldest release read: nothing comes before it.
            return null;
        }

        public bool NeedSerialize(IConfigNode root) => true;

        public IConfigNode Simplize(IConfigNode root)
        {
            return new ServerCluster
            {
                Host = string.IsNullOrEmpty(Host) ? DefaultHost : Host,
                Port = string.IsNullOrEmpty(Port) ? DefaultPort : Port,
                Secret = string.IsNullOrEmpty(Secret) ? null : Secret,
                PrimaryNode = PrimaryNode == null ? null : (PrimaryNode)PrimaryNode.Simplize(root)
            };
        }
    }

    /// <summary>
    /// Worker that runs data extraction jobs.
    /// </summary>
    public class CotWorker : Service
    {
        public const string DefaultName = "Cot Worker";
        internal const string DefaultUrls = "http://localhost:51983";
        public const string DefaultWorkingDirectory = "CotWorker";
        public const string DefaultAssembly = "Belrovan.CotWorker.dll";
        internal const string DefaultDisplayName = "cot-worker";

        [DefaultValue(DefaultName)] public override string Name { get; set; } = DefaultName;
        [DefaultValue("")] public override string Urls { get; set; } = DefaultUrls;
        [DefaultValue(DefaultWorkingDirectory)] public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;
        [DefaultValue(DefaultAssembly)] public override string Assembly { get; set; } = DefaultAssembly;
        [DefaultValue(DefaultDisplayName)] public string DisplayName { get; set; } = DefaultDisplayName;
        public override List<string> DependsOn { get; set; } = new List<string> { "Server" };

        public WorkerBackend WorkerBackend { get; set; } = new WorkerBackend();

        public DataSourceProxy DataSourceProxy { get; set; } = new DataSourceProxy();

        protected override bool DependsOnNeedSerialize()
        {
            return DependsOn == null || DependsOn.Count != 1 || !string.Equals(DependsOn[0], "Server", StringComparison.OrdinalIgnoreCase);
        }

        public override IConfigNode Simplize(IConfigNode root)
        {
            var cotWorker = new CotWorker();
            FillObject(root, cotWorker);
            cotWorker.Name = string.Equals(Name, DefaultName) ? null : Name;
            cotWorker.Urls = Urls;
            cotWorker.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : WorkingDirectory;
            cotWorker.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;
            cotWorker.DisplayName = string.Equals(DisplayName, DefaultDisplayName) ? null : DisplayName;
            cotWorker.WorkerBackend = WorkerBackend != null && WorkerBackend.NeedSerialize(root) ? (WorkerBackend)WorkerBackend.Simplize(root) : null;
            cotWorker.DataSourceProxy = DataSourceProxy != null && DataSourceProxy.NeedSerialize(root) ? (DataSourceProxy)DataSourceProxy.Simplize(root) : null;
            return cotWorker;
        }

        public override bool NeedSerialize(IConfigNode root)
        {
            return base.NeedSerialize(root) ||
                   !string.Equals(Name, DefaultName) ||
                   !string.IsNullOrEmpty(Urls) ||
                   !string.Equals(WorkingDirectory, DefaultWorkingDirectory) ||
                   !string.Equals(Assembly, DefaultAssembly) ||
                   !string.Equals(DisplayName, DefaultDisplayName) ||
                   Disabled != false ||
                   DependsOnNeedSerialize() ||
                   (WorkerBackend != null && WorkerBackend.NeedSerialize(root)) ||
                   (DataSourceProxy != null && DataSourceProxy.NeedSerialize(root));
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // The oldest release read: nothing comes before it.
            return null;
        }

        protected override void MakeEnvironments(IConfigNode root)
        {
            base.MakeEnvironments(root);
            var serverPort = 51980.ToString();
            if (((SystemConfig)root).Services.Server is Server server)
            {
                var urlParts = server.Urls.Split(',')[0].Split(':');
                if (urlParts.Length > 2)
                    serverPort = urlParts[2];
            }
            _environmentVariables["Backend:ServerUrl"] = string.IsNullOrEmpty(WorkerBackend?.ServerUrl) ? "http://localhost:" + serverPort : WorkerBackend.ServerUrl;
            _environmentVariables["Server:DisplayName"] = DisplayName;
            if (!string.IsNullOrWhiteSpace(DataSourceProxy?.URI)) _environmentVariables["DataSourceProxy:URI"] = DataSourceProxy.URI;
        }
    }
}
