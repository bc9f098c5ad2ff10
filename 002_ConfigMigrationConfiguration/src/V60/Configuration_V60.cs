using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V60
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
            if (prevNode is V51.DataStorage prev)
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
            if (prevNode is V51.CookieOptions prev)
            {
                SameSite = prev.SameSite;
                ShareCookie = prev.ShareCookie;
                CookieName = prev.CookieName;
                CookieDomain = prev.CookieDomain;
                DataProtectionKey = prev.DataProtectionKey;
                Secure = prev.Secure;
                return this;
            }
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
            if (prevNode is V51.Cors prev)
            {
                AllowedOrigins = prev.AllowedOrigins?.ToList();
                ExposedHeaders = prev.ExposedHeaders?.ToList();
                return this;
            }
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
            if (prevNode is V51.ThemeDesigner prev)
            {
                Url = prev.Url;
                Timeout = prev.Timeout;
                return this;
            }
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
            if (prevNode is V51.WebPage prev)
            {
                AllowRelativeUrl = prev.AllowRelativeUrl;
                return this;
            }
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
    /// Address of the server a worker talks to; a worker without its own takes the global one.
    /// </summary>
    public class WorkerBackend : IConfigNode
    {
        public const string DefaultServerUrl = "http://localhost:51980";
        [DefaultValue(DefaultServerUrl)]
        public string ServerUrl { get; set; } = DefaultServerUrl;

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V51.WorkerBackend prev)
            {
                ServerUrl = prev.ServerUrl;
                return this;
            }
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return (ServerUrl != null && !Equals(ServerUrl, DefaultServerUrl));
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new WorkerBackend
            {
                ServerUrl = Equals(ServerUrl, DefaultServerUrl) ? null : ServerUrl,
            };
        }
    }

    /// <summary>
    /// Cache kept in the database.
    /// </summary>
    public class DistributedDatabaseCacheOptions : IConfigNode
    {
        public const int DefaultExpiredItemsDeletionInterval = 30;
        [DefaultValue(DefaultExpiredItemsDeletionInterval)]
        public int? ExpiredItemsDeletionInterval { get; set; } = DefaultExpiredItemsDeletionInterval;

        public const int DefaultDefaultSlidingExpiration = 20;
        [DefaultValue(DefaultDefaultSlidingExpiration)]
        public int? DefaultSlidingExpiration { get; set; } = DefaultDefaultSlidingExpiration;

        public const bool DefaultEnableAutoSliding = true;
        [DefaultValue(DefaultEnableAutoSliding)]
        public bool? EnableAutoSliding { get; set; } = DefaultEnableAutoSliding;

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V51.DistributedDatabaseCacheOptions prev)
            {
                ExpiredItemsDeletionInterval = prev.ExpiredItemsDeletionInterval;
                DefaultSlidingExpiration = prev.DefaultSlidingExpiration;
                EnableAutoSliding = prev.EnableAutoSliding;
                return this;
            }
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return (ExpiredItemsDeletionInterval != null && !Equals(ExpiredItemsDeletionInterval, DefaultExpiredItemsDeletionInterval))
                   || (DefaultSlidingExpiration != null && !Equals(DefaultSlidingExpiration, DefaultDefaultSlidingExpiration))
                   || (EnableAutoSliding != null && !Equals(EnableAutoSliding, DefaultEnableAutoSliding));
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new DistributedDatabaseCacheOptions
            {
                ExpiredItemsDeletionInterval = Equals(ExpiredItemsDeletionInterval, DefaultExpiredItemsDeletionInterval) ? null : ExpiredItemsDeletionInterval,
                DefaultSlidingExpiration = Equals(DefaultSlidingExpiration, DefaultDefaultSlidingExpiration) ? null : DefaultSlidingExpiration,
                EnableAutoSliding = Equals(EnableAutoSliding, DefaultEnableAutoSliding) ? null : EnableAutoSliding,
            };
        }
    }

    /// <summary>
    /// Cache kept in a shared memory store.
    /// </summary>
    public class DistributedMemoryCacheOptions : IConfigNode
    {
        public string ConfigString { get; set; }

        public string InstanceName { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V51.DistributedMemoryCacheOptions prev)
            {
                ConfigString = prev.ConfigString;
                InstanceName = prev.InstanceName;
                return this;
            }
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return !string.IsNullOrEmpty(ConfigString)
                   || !string.IsNullOrEmpty(InstanceName);
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new DistributedMemoryCacheOptions
            {
                ConfigString = string.IsNullOrEmpty(ConfigString) ? null : ConfigString,
                InstanceName = string.IsNullOrEmpty(InstanceName) ? null : InstanceName,
            };
        }
    }

    /// <summary>
    /// Default and offered cultures.
    /// </summary>
    public class ServerCulture : IConfigNode
    {
        public string Culture { get; set; }

        public string SupportedCultures { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V50.ServerCulture prev)
            {
                Culture = prev.Culture;
                SupportedCultures = prev.SupportedCultures;
                return this;
            }
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return !string.IsNullOrEmpty(Culture)
                   || !string.IsNullOrEmpty(SupportedCultures);
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new ServerCulture
            {
                Culture = string.IsNullOrEmpty(Culture) ? null : Culture,
                SupportedCultures = string.IsNullOrEmpty(SupportedCultures) ? null : SupportedCultures,
            };
        }
    }

    /// <summary>
    /// Folder uploads are kept in until they are stored.
    /// </summary>
    public class ServerUpload : IConfigNode
    {
        public string TempDirectory { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V50.ServerUpload prev)
            {
                TempDirectory = prev.TempDirectory;
                return this;
            }
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return !string.IsNullOrEmpty(TempDirectory);
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new ServerUpload
            {
                TempDirectory = string.IsNullOrEmpty(TempDirectory) ? null : TempDirectory,
            };
        }
    }

    /// <summary>
    /// Whether deleted documents are kept for a while, and for how many days (new in 6.0).
    /// </summary>
    public class SoftDelete : IConfigNode
    {
        public const bool DefaultEnableSoftDelete = false;
        [DefaultValue(DefaultEnableSoftDelete)]
        public bool? EnableSoftDelete { get; set; } = DefaultEnableSoftDelete;

        public const int DefaultRetentionTime = 30;
        [DefaultValue(DefaultRetentionTime)]
        public int? RetentionTime { get; set; } = DefaultRetentionTime;

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Nothing comes before this node; it starts from its defaults.
            return this;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return (EnableSoftDelete != null && !Equals(EnableSoftDelete, DefaultEnableSoftDelete))
                   || (RetentionTime != null && !Equals(RetentionTime, DefaultRetentionTime));
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new SoftDelete
            {
                EnableSoftDelete = Equals(EnableSoftDelete, DefaultEnableSoftDelete) ? null : EnableSoftDelete,
                RetentionTime = Equals(RetentionTime, DefaultRetentionTime) ? null : RetentionTime,
            };
        }
    }

    /// <summary>
    /// Where report rendering sessions are kept and how long (new in 6.0).
    /// </summary>
    public class SessionManager : IConfigNode
    {
        public const string DefaultPath = "rendering-temp";
        [DefaultValue(DefaultPath)]
        public string Path { get; set; } = DefaultPath;

        public const int DefaultCleanupInterval = 24;
        [DefaultValue(DefaultCleanupInterval)]
        public int? CleanupInterval { get; set; } = DefaultCleanupInterval;

        public const int DefaultExpirationPeriod = 72;
        [DefaultValue(DefaultExpirationPeriod)]
        public int? ExpirationPeriod { get; set; } = DefaultExpirationPeriod;

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Nothing comes before this node; it starts from its defaults.
            return this;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return (Path != null && !Equals(Path, DefaultPath))
                   || (CleanupInterval != null && !Equals(CleanupInterval, DefaultCleanupInterval))
                   || (ExpirationPeriod != null && !Equals(ExpirationPeriod, DefaultExpirationPeriod));
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new SessionManager
            {
                Path = Equals(Path, DefaultPath) ? null : Path,
                CleanupInterval = Equals(CleanupInterval, DefaultCleanupInterval) ? null : CleanupInterval,
                ExpirationPeriod = Equals(ExpirationPeriod, DefaultExpirationPeriod) ? null : ExpirationPeriod,
            };
        }
    }

    /// <summary>
    /// Assemblies and namespaces report functions may use, per language (new in 6.0).
    /// </summary>
    public class UserFunctionsReferences : IConfigNode
    {
        public UserFunctionsLanguageReferences CSharp { get; set; } = new UserFunctionsLanguageReferences();

        public UserFunctionsLanguageReferences VisualBasic { get; set; } = new UserFunctionsLanguageReferences();

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Nothing comes before this node; it starts from its defaults.
            return this;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return (CSharp != null && CSharp.NeedSerialize(root))
                   || (VisualBasic != null && VisualBasic.NeedSerialize(root));
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new UserFunctionsReferences
            {
                CSharp = CSharp != null && CSharp.NeedSerialize(root) ? (UserFunctionsLanguageReferences)CSharp.Simplize(root) : null,
                VisualBasic = VisualBasic != null && VisualBasic.NeedSerialize(root) ? (UserFunctionsLanguageReferences)VisualBasic.Simplize(root) : null,
            };
        }
    }

    /// <summary>
    /// Assemblies and namespaces for one language.
    /// </summary>
    public class UserFunctionsLanguageReferences : IConfigNode
    {
        public List<string> Assemblies { get; set; }

        public List<string> Namespaces { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Nothing comes before this node; it starts from its defaults.
            return this;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return (Assemblies != null && Assemblies.Count > 0)
                   || (Namespaces != null && Namespaces.Count > 0);
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new UserFunctionsLanguageReferences
            {
                Assemblies = Assemblies != null && Assemblies.Count > 0 ? Assemblies.ToList() : null,
                Namespaces = Namespaces != null && Namespaces.Count > 0 ? Namespaces.ToList() : null,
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
    /// The whole settings file of release 6.0: global settings, this node's cluster place, the
    /// services it runs and the actions run around them.
    /// </summary>
    public class SystemConfig : IConfigNode
    {
        // The installer (113) finds GlobalSettings and Services as the root's second and third
        // elements, so the members keep this order.
        public Cluster Cluster { get; set; } = new Cluster();

        public GlobalSettings GlobalSettings { get; set; } = new GlobalSettings();

        public Services Services { get; set; } = new Services();

        public Metrics Metrics { get; set; } = new Metrics();

        /// <summary>
        /// Programs run at the given stages of starting and stopping the services.
        /// </summary>
        public List<CustomAction> CustomActions { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V51.SystemConfig prev)
            {
                GlobalSettings = (GlobalSettings)new GlobalSettings().MigrateFromPrevious(prev.GlobalSettings, root);
                Cluster = prev.Cluster == null ? new Cluster() : (Cluster)new Cluster().MigrateFromPrevious(prev.Cluster, root);
                Services = (Services)new Services().MigrateFromPrevious(prev.Services ?? new V51.Services(), root);
                Metrics = prev.Metrics == null ? new Metrics() : (Metrics)new Metrics().MigrateFromPrevious(prev.Metrics, root);
                // Custom actions are new in 6.0.
                CustomActions = null;
                return this;
            }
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
                CustomActions = CustomActions == null || CustomActions.Count == 0 ? null : CustomActions.Select(a => (CustomAction)a.Simplize(root)).ToList(),
            };
        }
    }

    /// <summary>
    /// The services of this node, one member per kind; a member that is null is not installed here.
    /// </summary>
    public class Services : IConfigNode
    {
        public Server Server { get; set; }

        public ReportingWorker ReportingWorker { get; set; }

        public CotWorker CotWorker { get; set; }

        public DashboardWorker DashboardWorker { get; set; }

        public DataSourceService DataSourceService { get; set; }

        public MemoryDBService MemoryDBService { get; set; }

        public SchedulerService SchedulerService { get; set; }

        public MonetDBClusterBootstrap AnalysisDBPrimaryNode { get; set; }

        public MonetDBClusterServer AnalysisDBService { get; set; }

        public DashboardNodeService DashboardNodeService { get; set; }

        /// <summary>
        /// The installed services, in member order.
        /// </summary>
        public List<Service> GetServiceList()
        {
            return new List<Service> { Server, ReportingWorker, CotWorker, DashboardWorker, DataSourceService, MemoryDBService, SchedulerService, AnalysisDBPrimaryNode, AnalysisDBService, DashboardNodeService }.Where(s => s != null).ToList();
        }

        /// <summary>
        /// The installed service of the given name, or null.
        /// </summary>
        public Service this[string name] => GetServiceList().FirstOrDefault(s => string.Equals(s.Name, name));

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V51.Services prev)
            {
                Server = prev.Server == null ? null : (Server)new Server().MigrateFromPrevious(prev.Server, root);
                ReportingWorker = prev.ReportingWorker == null ? null : (ReportingWorker)new ReportingWorker().MigrateFromPrevious(prev.ReportingWorker, root);
                CotWorker = prev.CotWorker == null ? null : (CotWorker)new CotWorker().MigrateFromPrevious(prev.CotWorker, root);
                DashboardWorker = prev.DashboardWorker == null ? null : (DashboardWorker)new DashboardWorker().MigrateFromPrevious(prev.DashboardWorker, root);
                DataSourceService = prev.DataSourceService == null ? null : (DataSourceService)new DataSourceService().MigrateFromPrevious(prev.DataSourceService, root);
                MemoryDBService = prev.MemoryDBService == null ? null : (MemoryDBService)new MemoryDBService().MigrateFromPrevious(prev.MemoryDBService, root);
                SchedulerService = prev.SchedulerService == null ? null : (SchedulerService)new SchedulerService().MigrateFromPrevious(prev.SchedulerService, root);
                AnalysisDBPrimaryNode = prev.AnalysisDBPrimaryNode == null ? null : (MonetDBClusterBootstrap)new MonetDBClusterBootstrap().MigrateFromPrevious(prev.AnalysisDBPrimaryNode, root);
                AnalysisDBService = prev.AnalysisDBService == null ? null : (MonetDBClusterServer)new MonetDBClusterServer().MigrateFromPrevious(prev.AnalysisDBService, root);
                // The dashboard node service is new in 6.0 and runs beside the server.
                DashboardNodeService = prev.Server == null ? null : (DashboardNodeService)new DashboardNodeService().MigrateFromPrevious(null, root);
                return this;
            }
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
                ReportingWorker = (ReportingWorker)ReportingWorker?.Simplize(root),
                CotWorker = (CotWorker)CotWorker?.Simplize(root),
                DashboardWorker = (DashboardWorker)DashboardWorker?.Simplize(root),
                DataSourceService = (DataSourceService)DataSourceService?.Simplize(root),
                MemoryDBService = (MemoryDBService)MemoryDBService?.Simplize(root),
                SchedulerService = (SchedulerService)SchedulerService?.Simplize(root),
                AnalysisDBPrimaryNode = (MonetDBClusterBootstrap)AnalysisDBPrimaryNode?.Simplize(root),
                AnalysisDBService = (MonetDBClusterServer)AnalysisDBService?.Simplize(root),
                DashboardNodeService = (DashboardNodeService)DashboardNodeService?.Simplize(root),
            };
        }
    }

    /// <summary>
    /// This node's place in the monitor's cluster: its address, role, secret, failure-detector
    /// settings and, for a secondary, the primary it joins.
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

        public AkkaHeartbeatConfig AkkaHeartbeat { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V51.Cluster prev)
            {
                Host = prev.Host;
                Port = prev.Port;
                Secret = prev.Secret;
                Role = prev.Role;
                PrimaryNode = prev.PrimaryNode == null ? null : (PrimaryNode)new PrimaryNode().MigrateFromPrevious(prev.PrimaryNode, root);
                var heartbeat = new AkkaHeartbeatConfig(prev.HeartbeatInterval, prev.AcceptableHeartbeatPause, prev.Threshold);
                AkkaHeartbeat = heartbeat.NeedSerialize(root) ? heartbeat : null;
                return this;
            }
            return null;
        }

        public bool NeedSerialize(IConfigNode root) => true;

        /// <summary>
        /// Role, host and port are always written; a primary has no primary node to point at.
        /// </summary>
        public IConfigNode Simplize(IConfigNode root)
        {
            var role = string.IsNullOrEmpty(Role) ? DefaultRole : Role;
            return new Cluster
            {
                Host = string.IsNullOrEmpty(Host) ? DefaultHost : Host,
                Port = string.IsNullOrEmpty(Port) ? DefaultPort : Port,
                Secret = string.IsNullOrEmpty(Secret) ? null : Secret,
                Role = role,
                PrimaryNode = DefaultRole.Equals(role, StringComparison.OrdinalIgnoreCase) || PrimaryNode == null ? null : (PrimaryNode)PrimaryNode.Simplize(root),
                AkkaHeartbeat = AkkaHeartbeat != null && AkkaHeartbeat.NeedSerialize(root) ? (AkkaHeartbeatConfig)AkkaHeartbeat.Simplize(root) : null
            };
        }
    }

    /// <summary>
    /// The server's own cluster membership: its address, secret, failure-detector settings and the
    /// primary node it joins.
    /// </summary>
    public class ServerCluster : IConfigNode
    {
        public const string DefaultHost = "127.0.0.1";
        public const string DefaultPort = "51985";

        public string Host { get; set; } = DefaultHost;

        public string Port { get; set; } = DefaultPort;

        public string Secret { get; set; }

        public PrimaryNode PrimaryNode { get; set; } = new PrimaryNode();

        public AkkaHeartbeatConfig AkkaHeartbeat { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V51.ServerCluster prev)
            {
                Host = prev.Host;
                Port = prev.Port;
                Secret = prev.Secret;
                PrimaryNode = (PrimaryNode)new PrimaryNode().MigrateFromPrevious(prev.PrimaryNode, root);
                var heartbeat = new AkkaHeartbeatConfig(prev.HeartbeatInterval, prev.AcceptableHeartbeatPause, prev.Threshold);
                AkkaHeartbeat = heartbeat.NeedSerialize(root) ? heartbeat : null;
                return this;
            }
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
                PrimaryNode = PrimaryNode == null ? null : (PrimaryNode)PrimaryNode.Simplize(root),
                AkkaHeartbeat = AkkaHeartbeat != null && AkkaHeartbeat.NeedSerialize(root) ? (AkkaHeartbeatConfig)AkkaHeartbeat.Simplize(root) : null
            };
        }
    }

    /// <summary>
    /// The server's client settings for the analysis database cluster.
    /// </summary>
    public class ServerMonetDbClusterClientConfig : MonetDbClusterClientConfigBase
    {
        public const int PORT = 51989;
        protected override int DefaultPort => PORT;

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            return prevNode is V51.ServerMonetDbClusterClientConfig ? base.MigrateFromPrevious(prevNode, root) : null;
        }

        public override IConfigNode Simplize(IConfigNode root)
        {
            var settings = (MonetDbClusterClientConfigBase)base.Simplize(root);
            return new ServerMonetDbClusterClientConfig
            {
                HostName = settings.HostName,
                Port = settings.Port,
                SeedNodes = settings.SeedNodes,
                AkkaHeartbeat = settings.AkkaHeartbeat
            };
        }
    }

    /// <summary>
    /// Worker that runs data extraction jobs.
    /// </summary>
    public class CotWorker : Service
    {
        public const string DefaultName = "Cot Worker";
        public const string DefaultPort = "51983";
        public const string DefaultWorkingDirectory = "CotWorker";
        public const string DefaultAssembly = "Belrovan.CotWorker.dll";
        internal const string DefaultDisplayName = "cot-worker";
        private const int DefaultWriteFileBufferSize = 8388608;

        [DefaultValue(DefaultName)] public override string Name { get; set; } = DefaultName;
        public override string Urls { get; set; }
        public override string UrlPort { get; set; } = DefaultPort;
        [DefaultValue(DefaultWorkingDirectory)] public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;
        [DefaultValue(DefaultAssembly)] public override string Assembly { get; set; } = DefaultAssembly;
        [DefaultValue(DefaultDisplayName)] public string DisplayName { get; set; } = DefaultDisplayName;
        public override List<string> DependsOn { get; set; } = new List<string> { "Server" };

        public WorkerBackend WorkerBackend { get; set; }

        [DefaultValue(DefaultWriteFileBufferSize)] public int? WriteFileBufferSize { get; set; } = DefaultWriteFileBufferSize;

        public DataSourceProxy DataSourceProxy { get; set; } = new DataSourceProxy();

        public CotWorkerMonetDbClusterClientConfig AnalysisDBClientConfig { get; set; } = new CotWorkerMonetDbClusterClientConfig();

        public CotWorkerSchedulerConfig SchedulerConfig { get; set; }

        protected override bool DependsOnNeedSerialize()
        {
            return DependsOn == null || DependsOn.Count != 1 || !string.Equals(DependsOn[0], "Server", StringComparison.OrdinalIgnoreCase);
        }

        public override IConfigNode Simplize(IConfigNode root)
        {
            var cotWorker = new CotWorker();
            FillObject(root, cotWorker);
            cotWorker.Name = string.Equals(Name, DefaultName) ? null : Name;
            cotWorker.Urls = string.IsNullOrEmpty(Urls) ? null : Urls;
            cotWorker.UrlPort = string.Equals(UrlPort, DefaultPort) ? null : UrlPort;
            cotWorker.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : WorkingDirectory;
            cotWorker.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;
            cotWorker.DisplayName = string.Equals(DisplayName, DefaultDisplayName) ? null : DisplayName;
            cotWorker.WorkerBackend = WorkerBackend != null && WorkerBackend.NeedSerialize(root) ? (WorkerBackend)WorkerBackend.Simplize(root) : null;
            cotWorker.WriteFileBufferSize = WriteFileBufferSize == DefaultWriteFileBufferSize ? null : WriteFileBufferSize;
            cotWorker.DataSourceProxy = DataSourceProxy != null && DataSourceProxy.NeedSerialize(root) ? (DataSourceProxy)DataSourceProxy.Simplize(root) : null;
            cotWorker.AnalysisDBClientConfig = AnalysisDBClientConfig != null && AnalysisDBClientConfig.NeedSerialize(root) ? (CotWorkerMonetDbClusterClientConfig)AnalysisDBClientConfig.Simplize(root) : null;
            cotWorker.SchedulerConfig = SchedulerConfig != null && SchedulerConfig.NeedSerialize(root) ? (CotWorkerSchedulerConfig)SchedulerConfig.Simplize(root) : null;
            return cotWorker;
        }

        public override bool NeedSerialize(IConfigNode root)
        {
            return base.NeedSerialize(root) ||
                   !string.Equals(Name, DefaultName) ||
                   !string.IsNullOrEmpty(Urls) ||
                   !string.Equals(UrlPort, DefaultPort) ||
                   !string.Equals(WorkingDirectory, DefaultWorkingDirectory) ||
                   !string.Equals(Assembly, DefaultAssembly) ||
                   !string.Equals(DisplayName, DefaultDisplayName) ||
                   Disabled != false ||
                   DependsOnNeedSerialize() ||
                   (WorkerBackend != null && WorkerBackend.NeedSerialize(root)) ||
                   WriteFileBufferSize != DefaultWriteFileBufferSize ||
                   (DataSourceProxy != null && DataSourceProxy.NeedSerialize(root)) ||
                   (AnalysisDBClientConfig != null && AnalysisDBClientConfig.NeedSerialize(root)) ||
                   (SchedulerConfig != null && SchedulerConfig.NeedSerialize(root));
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V51.CotWorker prev)
            {
                base.MigrateFromPrevious(prev, root);
                Name = prev.Name;
                Urls = prev.Urls;
                WorkingDirectory = prev.WorkingDirectory;
                Assembly = prev.Assembly;
                DisplayName = prev.DisplayName;
                DependsOn = prev.DependsOn?.ToList();
                WorkerBackend = (WorkerBackend)new WorkerBackend().MigrateFromPrevious(prev.WorkerBackend, root);
                WriteFileBufferSize = prev.WriteFileBufferSize;
                DataSourceProxy = (DataSourceProxy)new DataSourceProxy().MigrateFromPrevious(prev.DataSourceProxy, root);
                AnalysisDBClientConfig = (CotWorkerMonetDbClusterClientConfig)new CotWorkerMonetDbClusterClientConfig().MigrateFromPrevious(prev.AnalysisDBClientConfig, root);
                SchedulerConfig = (CotWorkerSchedulerConfig)new CotWorkerSchedulerConfig().MigrateFromPrevious(prev.SchedulerConfig, root);
                return this;
            }
            return null;
        }

        protected override void MakeEnvironments(IConfigNode root)
        {
            base.MakeEnvironments(root);
            var systemConfig = (SystemConfig)root;
            var globalSettings = systemConfig.GlobalSettings;
            var clusterHost = systemConfig.Cluster.Host;
            _environmentVariables["Backend:ServerUrl"] = WorkerBackend?.ServerUrl ?? globalSettings.WorkerBackendConfig?.ServerUrl;
            _environmentVariables["Server:DisplayName"] = DisplayName;
            _environmentVariables["WriteFileBufferSize"] = WriteFileBufferSize.ToString();
            var dataSourceProxy = new DataSourceProxy();
            _environmentVariables["DataSourceProxy:URI"] = !string.IsNullOrWhiteSpace(DataSourceProxy?.URI) ? DataSourceProxy.URI : "http://" + clusterHost + ":51988";
            _environmentVariables["DataSourceProxy:Auth:UserName"] = !string.IsNullOrEmpty(DataSourceProxy?.Auth?.UserName) ? DataSourceProxy.Auth.UserName : dataSourceProxy.Auth.UserName;
            _environmentVariables["DataSourceProxy:Auth:Password"] = !string.IsNullOrWhiteSpace(DataSourceProxy?.Auth?.Password) ? DataSourceProxy.Auth.Password : dataSourceProxy.Auth.Password;
            _environmentVariables["WorkerConfig:LogLevel"] = Utils.ConvertToAkkaLogLevel(LogLevel?.Default ?? globalSettings.LogLevel.Default);
            _environmentVariables["WorkerConfig:ServerHost"] = SchedulerConfigBase.GetServerHost(SchedulerConfig, globalSettings.SchedulerConfig, clusterHost);
            _environmentVariables["WorkerConfig:ServerPort"] = SchedulerConfigBase.GetServerPort(SchedulerConfig, globalSettings.SchedulerConfig).ToString();
            _environmentVariables["WorkerConfig:LocalHost"] = SchedulerConfigBase.GetLocalHost(SchedulerConfig, globalSettings.SchedulerConfig, clusterHost);
            _environmentVariables["WorkerConfig:LocalPort"] = SchedulerConfigBase.GetLocalPort(SchedulerConfig, CotWorkerSchedulerConfig.PORT).ToString();
            if (AnalysisDBClientConfig != null)
            {
                _environmentVariables["MonetDbCluster:Client:MonetDbClientConfig:HostName"] = AnalysisDBClientConfig.HostName ?? clusterHost;
                _environmentVariables["MonetDbCluster:Client:MonetDbClientConfig:Port"] = AnalysisDBClientConfig.Port?.ToString();
                var seedNodes = AnalysisDBClientConfig.SeedNodes ?? globalSettings.AnalysisDBSeedNodes;
                for (int i = 0; i < seedNodes.Count; i++)
                    _environmentVariables[$"MonetDbCluster:Client:MonetDbClientConfig:SeedNodes:{i}"] = seedNodes[i];
            }
        }
    }

    /// <summary>
    /// Scheduler settings of the cot worker: local port 51993 and the identity "cot".
    /// </summary>
    public class CotWorkerSchedulerConfig : WorkerSchedulerConfig
    {
        public const int PORT = 51993;
        protected override int DefaultLocalPort => PORT;

        public const string COT = "cot";
        protected override List<string> DefaultIdentities => new List<string>() { COT };

        public CotWorkerSchedulerConfig()
        {
        }

        public CotWorkerSchedulerConfig(SchedulerConfigBase config)
        {
            this.Mode = config.Mode;
            this.ServerHost = config.ServerHost;
            this.ServerPort = config.ServerPort;
            this.LocalHost = config.LocalHost;
            this.LocalPort = config.LocalPort;
            this.AkkaHeartbeat = config.AkkaHeartbeat;
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V51.CotWorkerSchedulerConfig prev)
            {
                return new CotWorkerSchedulerConfig((WorkerSchedulerConfig)base.MigrateFromPrevious(prevNode, root))
                {
                    LocalPort = prev.LocalPort,
                    Identities = prev.Identities
                };
            }
            return this;
        }

        public override IConfigNode Simplize(IConfigNode root)
        {
            return new CotWorkerSchedulerConfig((WorkerSchedulerConfig)base.Simplize(root))
            {
                Identities = IdentitiesNeedSerialize() ? this.Identities : null
            };
        }
    }
}
