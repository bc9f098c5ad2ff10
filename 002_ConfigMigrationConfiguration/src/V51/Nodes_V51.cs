using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V51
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
            if (prevNode is V50.DataStorage prev)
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
            if (prevNode is V50.BasicServiceSettings prev)
            {
                IdentityServerUrl = prev.IdentityServerUrl;
                TryRestartCount = prev.TryRestartCount;
                Command = prev.Command;
                LogLevel = new LogLevel().MigrateFromPrevious(prev, root) as LogLevel;
                EnableHealthCheck = prev.EnableHealthCheck;
                RedirectOutputOfService = prev.RedirectOutputOfService;
                return this;
            }
            return null;
        }
    }

    /// <summary>
    /// Address, secret and failure-detector settings of a node in the monitor's cluster.
    /// </summary>
    public abstract class BaseCluster : IConfigNode
    {
        public const string DefaultHost = "127.0.0.1";
        public const string DefaultPort = "51986";

        public string Host { get; set; } = DefaultHost;

        public virtual string Port { get; set; } = DefaultPort;

        public string Secret { get; set; }

        public int? HeartbeatInterval { get; set; } = 3;

        public int? AcceptableHeartbeatPause { get; set; } = 10;

        public float? Threshold { get; set; } = 12f;

        public abstract IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root);

        public virtual bool NeedSerialize(IConfigNode root) => true;

        public abstract IConfigNode Simplize(IConfigNode root);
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
            if (prevNode is V50.AnalysisService prev)
            {
                StorageType = prev.StorageType;
                ConnectionString = prev.ConnectionString;
                return this;
            }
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
            if (prevNode is V50.ApplicationInsights prev)
            {
                UseApplicationInsights = prev.UseApplicationInsights;
                InstrumentationKey = prev.InstrumentationKey;
                return this;
            }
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
            if (prevNode is V50.BuiltInHttps prev)
            {
                EnableBuiltInHttps = prev.EnableBuiltInHttps;
                EnableHttpsDefaultPort = prev.EnableHttpsDefaultPort;
                Certificate = (Certificate)new Certificate().MigrateFromPrevious(prev.Certificate, root);
                return this;
            }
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
            if (prevNode is V50.Certificate prev)
            {
                Path = prev.Path;
                Password = prev.Password;
                return this;
            }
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
    /// Address of the theme designer and its timeout.
    /// </summary>
    public class ThemeDesigner : IConfigNode
    {
        public string Url { get; set; }

        public int? Timeout { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V50.ThemeDesigner prev)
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
            if (prevNode is V50.WebPage prev)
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
    /// Caches of the server (new in 5.1).
    /// </summary>
    public class CacheOptions : IConfigNode
    {
        public BasicCacheOptions DocumentRecordCache { get; set; } = new BasicCacheOptions();

        public BasicCacheOptions AttachmentCache { get; set; } = new BasicCacheOptions();

        public BasicCacheOptions DashboardQueryCache { get; set; } = new BasicCacheOptions();

        public DistributedDatabaseCacheOptions DistributedDatabaseCache { get; set; } = new DistributedDatabaseCacheOptions();

        public DistributedMemoryCacheOptions DistributedMemoryCache { get; set; } = new DistributedMemoryCacheOptions();

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Nothing comes before this node; it starts from its defaults.
            return this;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return (DocumentRecordCache != null && DocumentRecordCache.NeedSerialize(root))
                   || (AttachmentCache != null && AttachmentCache.NeedSerialize(root))
                   || (DashboardQueryCache != null && DashboardQueryCache.NeedSerialize(root))
                   || (DistributedDatabaseCache != null && DistributedDatabaseCache.NeedSerialize(root))
                   || (DistributedMemoryCache != null && DistributedMemoryCache.NeedSerialize(root));
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new CacheOptions
            {
                DocumentRecordCache = DocumentRecordCache != null && DocumentRecordCache.NeedSerialize(root) ? (BasicCacheOptions)DocumentRecordCache.Simplize(root) : null,
                AttachmentCache = AttachmentCache != null && AttachmentCache.NeedSerialize(root) ? (BasicCacheOptions)AttachmentCache.Simplize(root) : null,
                DashboardQueryCache = DashboardQueryCache != null && DashboardQueryCache.NeedSerialize(root) ? (BasicCacheOptions)DashboardQueryCache.Simplize(root) : null,
                DistributedDatabaseCache = DistributedDatabaseCache != null && DistributedDatabaseCache.NeedSerialize(root) ? (DistributedDatabaseCacheOptions)DistributedDatabaseCache.Simplize(root) : null,
                DistributedMemoryCache = DistributedMemoryCache != null && DistributedMemoryCache.NeedSerialize(root) ? (DistributedMemoryCacheOptions)DistributedMemoryCache.Simplize(root) : null,
            };
        }
    }

    /// <summary>
    /// One in-memory cache: on or off, its size and how long entries live.
    /// </summary>
    public class BasicCacheOptions : IConfigNode
    {
        public const bool DefaultEnabled = true;
        [DefaultValue(DefaultEnabled)]
        public bool? Enabled { get; set; } = DefaultEnabled;

        public const int DefaultSize = 100;
        [DefaultValue(DefaultSize)]
        public int? Size { get; set; } = DefaultSize;

        public const int DefaultExpiration = 1440;
        [DefaultValue(DefaultExpiration)]
        public int? Expiration { get; set; } = DefaultExpiration;

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Nothing comes before this node; it starts from its defaults.
            return this;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return (Enabled != null && !Equals(Enabled, DefaultEnabled))
                   || (Size != null && !Equals(Size, DefaultSize))
                   || (Expiration != null && !Equals(Expiration, DefaultExpiration));
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new BasicCacheOptions
            {
                Enabled = Equals(Enabled, DefaultEnabled) ? null : Enabled,
                Size = Equals(Size, DefaultSize) ? null : Size,
                Expiration = Equals(Expiration, DefaultExpiration) ? null : Expiration,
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
            // Nothing comes before this node; it starts from its defaults.
            return this;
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
            // Nothing comes before this node; it starts from its defaults.
            return this;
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
    /// The whole settings file of release 5.1: global settings, this node's cluster place, the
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
            if (prevNode is V50.SystemConfig prev)
            {
                // GlobalSettings reads the whole 5.0 file.
                GlobalSettings = (GlobalSettings)new GlobalSettings().MigrateFromPrevious(prev, root);
                Cluster = prev.Cluster == null ? new Cluster() : (Cluster)new Cluster().MigrateFromPrevious(prev.Cluster, root);
                Services = (Services)new Services().MigrateFromPrevious(prev.Services ?? new V50.Services(), root);
                Metrics = prev.Metrics == null ? new Metrics() : (Metrics)new Metrics().MigrateFromPrevious(prev.Metrics, root);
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


        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V50.Services prev)
            {
                // The 5.1 services read what they need from the whole 5.0 list (the workers take
                // their backend from the portal, which 5.1 no longer has).
                Server = (Server)new Server().MigrateFromPrevious(prev, root);
                ReportingWorker = (ReportingWorker)new ReportingWorker().MigrateFromPrevious(prev, root);
                CotWorker = (CotWorker)new CotWorker().MigrateFromPrevious(prev, root);
                DashboardWorker = (DashboardWorker)new DashboardWorker().MigrateFromPrevious(prev, root);
                DataSourceService = prev.DataSourceService == null ? null : (DataSourceService)new DataSourceService().MigrateFromPrevious(prev.DataSourceService, root);
                MemoryDBService = (MemoryDBService)new MemoryDBService().MigrateFromPrevious(prev, root);
                // Scheduler and analysis database are new in 5.1 and run beside the server.
                if (prev.Server != null)
                {
                    SchedulerService = (SchedulerService)new SchedulerService().MigrateFromPrevious(null, root);
                    AnalysisDBPrimaryNode = (MonetDBClusterBootstrap)new MonetDBClusterBootstrap().MigrateFromPrevious(null, root);
                    AnalysisDBService = (MonetDBClusterServer)new MonetDBClusterServer().MigrateFromPrevious(null, root);
                }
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
            };
        }
    }

    /// <summary>
    /// Address of the server a worker talks to. From 5.0 it is taken from the portal's backend
    /// when there was a portal, else from the worker's own setting.
    /// </summary>
    public class WorkerBackend : IConfigNode
    {
        public string ServerUrl { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            switch (prevNode)
            {
                case V50.Portal portal:
                    if (!string.IsNullOrEmpty(portal.Backend?.Host) && portal.Backend.Port.HasValue)
                    {
                        ServerUrl = $"http://{portal.Backend.Host}:{portal.Backend.Port.Value}";
                    }
                    return this;
                case V50.WorkerBackend backend:
                    ServerUrl = backend.ServerUrl;
                    return this;
                default:
                    return this;
            }
        }

        public bool NeedSerialize(IConfigNode root) => !string.IsNullOrEmpty(ServerUrl);

        public IConfigNode Simplize(IConfigNode root)
        {
            return new WorkerBackend { ServerUrl = string.IsNullOrEmpty(ServerUrl) ? null : ServerUrl };
        }
    }

    /// <summary>
    /// The server's client settings for the analysis database cluster.
    /// </summary>
    public class ServerMonetDbClusterClientConfig : MonetDbClusterClientConfigBase
    {
        private const int PORT = 51989;
        protected override int DefaultPort => PORT;

        public override IConfigNode Simplize(IConfigNode root)
        {
            var node = new ServerMonetDbClusterClientConfig();
            var simple = (MonetDbClusterClientConfig)base.Simplize(root);
            node.HostName = simple.HostName;
            node.SeedNodes = simple.SeedNodes;
            node.HeartbeatInterval = simple.HeartbeatInterval;
            node.AcceptableHeartbeatPause = simple.AcceptableHeartbeatPause;
            node.Threshold = simple.Threshold;
            node.Port = Port == DefaultPort ? null : Port;
            return node;
        }
    }
}
