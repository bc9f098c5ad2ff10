using ExtendedXmlSerializer.Configuration;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace ConfigMigration.Configuration.V50
{
    /// <summary>
    /// Settings for the main server process. Simplize returns a copy where values equal to their
    /// defaults are null, MigrateFromPrevious fills this instance from a V40.Server, and
    /// MakeEnvironments turns the values into "Section:Key" environment variables.
    /// </summary>
    public class Server : Service
    {
        internal const string DefaultName = "Server";
        [DefaultValue("Server")]
        public override string Name { get; set; } = DefaultName;

        /// <summary>
        /// The attribute default is empty while the initializer is DefaultUrl. NeedSerialize and
        /// Simplize treat only an empty Urls as unchanged, so the initial value counts as a change.
        /// </summary>
        [DefaultValue("")]
        public override string Urls { get; set; } = DefaultUrl;
        private const string DefaultUrl = "http://*:51981";

        [DefaultValue("Server")]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;
        private const string DefaultWorkingDirectory = "Server";

        [DefaultValue("Belrovan.Server.dll")]
        public override string Assembly { get; set; } = DefaultAssembly;
        private const string DefaultAssembly = "Belrovan.Server.dll";

        public override List<string> DependsOn { get; set; }

        public List<string> Plugins { get; set; } = new List<string>(DefaultPlugins);
        private static List<string> DefaultPlugins = new List<string>()
        {
            "Plugins/Dashboard/Belrovan.Dashboards.Plugin.dll",
            "Plugins/Reporting/Belrovan.Reporting.Plugin.dll",
            "Plugins/Dataset/Belrovan.Dataset.Plugin.dll",
            "Plugins/Account/Belrovan.Account.Plugin.dll",
            "Plugins/AnalysisModel/Belrovan.AnalysisModel.Plugin.dll"
        };



        public DataExtraction DataExtraction { get; set; } = new DataExtraction();
        public ServerStorage Storage { get; set; } = new ServerStorage();
        public ServerScheduling Scheduling { get; set; } = new ServerScheduling();
        public ServerUpload Upload { get; set; } = new ServerUpload();
        public IdentityServerNode IdentityServer { get; set; } = new IdentityServerNode();
        public ExternalAuthentication Authentication { get; set; }

        [DefaultValue(DefaultProductEdition)]
        public string ProductEdition { get; set; } = DefaultProductEdition;
        internal const string DefaultProductEdition = "ZH";

        [DefaultValue(DefaultEnableSwagger)]
        public bool? EnableSwagger { get; set; } = DefaultEnableSwagger;
        internal const bool DefaultEnableSwagger = true;
        
        public ServerCulture Culture { get; set; } = new ServerCulture();

        [DefaultValue(DefaultPortalUri)]
        public string PortalUri { get; set; } = DefaultPortalUri;
        private const string DefaultPortalUri = "http://localhost:51980";

        public CookieOptions Cookie { get; set; } = new CookieOptions();
        public Reports Reports { get; set; } = new Reports();
        [DefaultValue(DefaultVersionsManagerURL)]
        public string VersionsManagerURL { get; set; } = DefaultVersionsManagerURL;
        private const string DefaultVersionsManagerURL = "https://releases.example";
        public AnalysisService AnalysisService { get; set; } = new AnalysisService();
        public ThemeDesigner ThemeDesigner { get; set; } = new ThemeDesigner();
        /// <summary>
        /// This is the same number as the port in DefaultUrl. Keep the two in step when changing
        /// either.
        /// </summary>
        public const int DefaultPort = 51981;
        public ServerCluster ServerCluster { get; set; } = new ServerCluster();
        public DataSourceProxy DataSourceProxy { get; set; } = new DataSourceProxy();
        public WebPage Webpage { get; set; } = new WebPage();

        protected override bool DependsOnNeedSerialize()
        {
            return DependsOn != null && DependsOn.Any(d => !string.IsNullOrEmpty(d));
        }

        /// <summary>
        /// Plugins are written out when the list is null, differs in count from the defaults, or
        /// lacks any default entry. Order is ignored, so a reordered default list counts as
        /// unchanged. Duplicates can hide a missing default: five entries with one default repeated
        /// and another absent still differ, but matching counts with all defaults present read as
        /// default.
        /// </summary>
        private bool PluginsNeedSerialize()
        {
            return Plugins == null ||
                   DefaultPlugins.Count != Plugins.Count ||
                   DefaultPlugins.Any(dp => !Plugins.Any(p => p.Equals(dp)));
        }

        /// <summary>
        /// Builds a new instance instead of changing this one, so the live settings stay whole for
        /// MakeEnvironments. Children that NeedSerialize reports as unchanged become null.
        /// </summary>
        public override IConfigNode Simplize(IConfigNode root)
        {
            var h = new Server();
            base.FillObject(root, h);
            h.Name = string.Equals(Name, DefaultName) ? null : Name;
            h.WorkingDirectory =
                string.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : WorkingDirectory;
            h.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;
            h.PortalUri = string.Equals(PortalUri, DefaultPortalUri) ? null : PortalUri;
            // ProductEdition ignores case here but not in NeedSerialize, so "zh" is dropped on
            // simplify yet still makes NeedSerialize return true.
            h.ProductEdition =
                string.Equals(ProductEdition, DefaultProductEdition, StringComparison.OrdinalIgnoreCase)
                    ? null
                    : ProductEdition;
            // A null EnableSwagger is treated as the default true, so both null and true are
            // dropped and only an explicit false is kept. NeedSerialize compares without this
            // fallback, so a null value counts as changed there.
            h.EnableSwagger = (EnableSwagger ?? DefaultEnableSwagger) == DefaultEnableSwagger ? null : EnableSwagger;
            h.DependsOn = DependsOnNeedSerialize() ? DependsOn?.ToList() : null;
            // Empty and null entries are removed only after the decision to write the list. A list
            // of the five defaults plus one empty string is therefore written as exactly the five
            // defaults.
            h.Plugins = PluginsNeedSerialize() ? Plugins?.Where(p => !string.IsNullOrEmpty(p))?.ToList() : null;
            h.DataExtraction = DataExtraction.NeedSerialize(root) ? DataExtraction.Simplize(root) as DataExtraction : null;
            h.Storage = Storage.NeedSerialize(root) ? Storage.Simplize(root) as ServerStorage : null;
            h.Scheduling = Scheduling.NeedSerialize(root) ? Scheduling.Simplize(root) as ServerScheduling : null;
            h.Upload = Upload.NeedSerialize(root) ? Upload.Simplize(root) as ServerUpload : null;
            h.Culture = Culture.NeedSerialize(root) ? Culture.Simplize(root) as ServerCulture : null;
            // IdentityServer is simplified against this Server, not against root as every other
            // child is.
            h.IdentityServer = IdentityServer.NeedSerialize(root) ? IdentityServer.Simplize(this) as IdentityServerNode : null;
            h.Cookie = Cookie.NeedSerialize(root) ? Cookie.Simplize(root) as CookieOptions : null;
            h.Authentication = Authentication != null && Authentication.NeedSerialize(root) ? Authentication.Simplize(root) as ExternalAuthentication : null;
            h.Reports = Reports != null && Reports.NeedSerialize(root) ? Reports.Simplize(root) as Reports : null;
            h.VersionsManagerURL =
                string.Equals(VersionsManagerURL, DefaultVersionsManagerURL) ? null : VersionsManagerURL;
            h.AnalysisService = AnalysisService != null && AnalysisService.NeedSerialize(root) ? AnalysisService.Simplize(root) as AnalysisService : null;
            h.ThemeDesigner = ThemeDesigner != null && ThemeDesigner.NeedSerialize(root) ? ThemeDesigner.Simplize(root) as ThemeDesigner : null;
            h.ServerCluster = ServerCluster != null && ServerCluster.NeedSerialize(root) ? ServerCluster.Simplize(root) as ServerCluster : null;
            h.DataSourceProxy = DataSourceProxy != null && DataSourceProxy.NeedSerialize(root) ? DataSourceProxy.Simplize(root) as DataSourceProxy : null;
            h.Webpage = Webpage != null && Webpage.NeedSerialize(root) ? Webpage.Simplize(root) as WebPage : null;
            return h;
        }

        private List<string> MigratePlugins(List<string> plugins)
        {
            // Defaults come first, and Distinct keeps the first occurrence, so a default path
            // always wins over a case-variant copy from the old list. A default whose file is
            // absent is dropped too, so the result can be shorter than the defaults.
            var _plugins = plugins == null ? DefaultPlugins : DefaultPlugins.Concat(plugins);
            // Paths are checked one directory up from the current working directory, the same
            // "../" prefix that MakeEnvironments adds when it emits Plugins:Paths. The result
            // depends on where the tool is run.
            return _plugins.Where(p => File.Exists(Path.Combine(@"../", p))).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>
        /// Returns null when there is no previous node, so callers must handle a missing server
        /// section. The cast throws if prevNode is not a V40.Server.
        /// </summary>
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Release 4.0 is left out of the build, so migrating from it is compiled only with V40 defined.
#if V40
            if (prevNode != null)
            {
                base.MigrateFromPrevious(prevNode, root);
                var prev = (V40.Server)prevNode;
                Name = prev.Name;
                Urls = prev.Urls;
                WorkingDirectory = prev.WorkingDirectory;
                Assembly = prev.Assembly;
                PortalUri = prev.PortalUri;
                DependsOn = prev.DependsOn?.ToList();
                EnableSwagger = prev.EnableSwagger;
                Plugins = MigratePlugins(prev.Plugins);
                DataExtraction = new DataExtraction().MigrateFromPrevious(prev.DataExtraction, root) as DataExtraction;
                Storage = new ServerStorage().MigrateFromPrevious(prev.Storage, root) as ServerStorage;
                Scheduling = new ServerScheduling().MigrateFromPrevious(prev.Scheduling, root) as ServerScheduling;
                Upload = new ServerUpload().MigrateFromPrevious(prev.Upload, root) as ServerUpload;
                Culture = new ServerCulture().MigrateFromPrevious(prev.Culture, root) as ServerCulture;
                IdentityServer = new IdentityServerNode().MigrateFromPrevious(prev.IdentityServer, root) as IdentityServerNode;
                Cookie = new CookieOptions().MigrateFromPrevious(prev.Cookie, root) as CookieOptions;
                // Authentication is read from the whole previous server, not from one child
                // property.
                Authentication = new ExternalAuthentication().MigrateFromPrevious(prev, root) as ExternalAuthentication;
                Reports = new Reports().MigrateFromPrevious(prev.Reports, root) as Reports;
                VersionsManagerURL = prev.VersionsManagerURL;
                // AnalysisService, DataSourceProxy and Webpage have no earlier form, so they are
                // built from null. ProductEdition, ServerCluster and Culture content are not
                // copied from the previous version.
                AnalysisService = new AnalysisService().MigrateFromPrevious(null, root) as AnalysisService;
                ThemeDesigner = new ThemeDesigner().MigrateFromPrevious(prev.ThemeDesigner, root) as ThemeDesigner;
                DataSourceProxy = new DataSourceProxy().MigrateFromPrevious(null, root) as DataSourceProxy;
                Webpage = new WebPage().MigrateFromPrevious(null, root) as WebPage;
                return this;
            }
#endif

            return null;
        }

        /// <summary>
        /// Returns true if any field differs from its default or any child needs writing. The
        /// children without a null guard must be non-null, or this throws.
        /// </summary>
        public override bool NeedSerialize(IConfigNode root)
        {
            return base.NeedSerialize(root)
                || !string.Equals(Name, DefaultName)
                || !string.IsNullOrEmpty(Urls)
                || !string.Equals(WorkingDirectory, DefaultWorkingDirectory)
                || !string.Equals(Assembly, DefaultAssembly)
                || !string.Equals(PortalUri, DefaultPortalUri)
                || !string.Equals(ProductEdition, DefaultProductEdition)
                || EnableSwagger != DefaultEnableSwagger
                || DependsOnNeedSerialize()
                || PluginsNeedSerialize()
                || DataExtraction.NeedSerialize(root)
                || Storage.NeedSerialize(root)
                || Scheduling.NeedSerialize(root)
                || Upload.NeedSerialize(root)
                || Culture.NeedSerialize(root)
                || IdentityServer.NeedSerialize(root)
                || Cookie.NeedSerialize(root)
                || (Authentication != null && Authentication.NeedSerialize(root))
                || (Reports != null && Reports.NeedSerialize(root))
                || !string.Equals(VersionsManagerURL, DefaultVersionsManagerURL)
                || (AnalysisService != null && AnalysisService.NeedSerialize(root))
                || (ThemeDesigner != null && ThemeDesigner.NeedSerialize(root))
                || (ServerCluster != null && ServerCluster.NeedSerialize(root))
                || (DataSourceProxy != null && DataSourceProxy.NeedSerialize(root))
                || (Webpage != null && Webpage.NeedSerialize(root));
        }

        /// <summary>
        /// Base variables are set first, so the keys below overwrite any that share a name.
        /// Connection strings are decoded here, which puts plain values into the environment.
        /// </summary>
        protected override void MakeEnvironments(IConfigNode root)
        {
            base.MakeEnvironments(root);
            _environmentVariables["Storage:StorageType"] = Storage.StorageType;
            _environmentVariables["Storage:ConnectionString"] = EncryptionContext.Decode(Storage.ConnectionString);
            _environmentVariables["Portal:PortalUri"] = PortalUri;
            _environmentVariables["Scheduling:Engine"] = Scheduling.Engine;
            _environmentVariables["DataExtraction:StorageType"] = DataExtraction.StorageType;
            _environmentVariables["DataExtraction:ConnectionString"] = EncryptionContext.Decode(DataExtraction.ConnectionString);
            _environmentVariables["Upload:TempDirectoryPath"] = Upload.TempDirectory;
            _environmentVariables["EnableSwagger"] = EnableSwagger?.ToString().ToLower();
            _environmentVariables["ProductEdition"] = ProductEdition;
            _environmentVariables["Server:DefaultCulture"] = Culture.Culture;
            _environmentVariables["Server:SupportedCultures"] = Culture.SupportedCultures;
            _environmentVariables["IdentityServer:Provider"] = IdentityServer?.Provider;
            _environmentVariables["IdentityServer:StorageType"] = IdentityServer?.StorageType;
            _environmentVariables["IdentityServer:ConnectionString"] = EncryptionContext.Decode(IdentityServer?.ConnectionString);
            // These two use IdentityServer without "?.", so a null IdentityServer throws here even
            // though the lines above tolerate it.
            _environmentVariables["IdentityServer:HideCyravexIcon"] = IdentityServer.HideCyravexIcon.ToString().ToLower();
            _environmentVariables["IdentityServer:HideTrialKeyButton"] = IdentityServer.HideTrialKeyButton.ToString().ToLower();
            _environmentVariables["VersionsManagerURL"] = VersionsManagerURL;
            // Each entry becomes an indexed key, e.g. Plugins:Paths:0 =
            // ../Plugins/Dashboard/Belrovan.Dashboards.Plugin.dll. A null Plugins list throws.
            for (int i = 0; i < Plugins.Count; i++)
            {
                _environmentVariables[$"Plugins:Paths:{i}"] = Path.Combine("..", Plugins[i]);
            }

            _environmentVariables["Cookie:SameSite"] = Cookie.SameSite;
            // The value is set to "false" first so the key is always present. Name, domain, key
            // and Secure are set only when sharing is on.
            _environmentVariables["Cookie:ShareCookie"] = "false";
            if (Cookie.ShareCookie ?? false)
            {
                _environmentVariables["Cookie:ShareCookie"] = "true";
                _environmentVariables["Cookie:CookieName"] = Cookie.CookieName;
                // A domain of "localhost" or an empty domain is emitted as null, so no cookie
                // domain is set.
                _environmentVariables["Cookie:CookieDomain"] =
                    string.IsNullOrEmpty(Cookie.CookieDomain) || string.Equals(Cookie.CookieDomain, "localhost", StringComparison.OrdinalIgnoreCase) ? null : Cookie.CookieDomain;
                _environmentVariables["Cookie:DataProtectionKey"] = Cookie.DataProtectionKey;
                _environmentVariables["Cookie:Secure"] = (Cookie.Secure ?? false) ? "true" : "false";
            }

            if (Authentication != null && Authentication.OAuth != null && Authentication.OAuth.Any())
            {
                foreach (var oauth in Authentication.OAuth)
                {
                    _environmentVariables["Authentication:OAuth:" + oauth.Key + ":DisplayName"] = oauth.Value.DisplayName;
                    
                    _environmentVariables["Authentication:OAuth:" + oauth.Key + ":ClientId"] = oauth.Value.ClientId;

                    _environmentVariables["Authentication:OAuth:" + oauth.Key + ":ClientSecret"] = oauth.Value.ClientSecret;

                    _environmentVariables["Authentication:OAuth:" + oauth.Key + ":AuthorizationEndpoint"] = oauth.Value.AuthorizationEndpoint;

                    _environmentVariables["Authentication:OAuth:" + oauth.Key + ":TokenEndpoint"] = oauth.Value.TokenEndpoint;
                    
                    _environmentVariables["Authentication:OAuth:" + oauth.Key + ":UserInformationEndpoint"] = oauth.Value.UserInformationEndpoint;

                    _environmentVariables["Authentication:OAuth:" + oauth.Key + ":CallbackPath"] = oauth.Value.CallbackPath;

                    _environmentVariables["Authentication:OAuth:" + oauth.Key + ":RemoteAuthenticationTimeout"] = oauth.Value.RemoteAuthenticationTimeout.ToString();

                    _environmentVariables["Authentication:OAuth:" + oauth.Key + ":SaveTokens"] = oauth.Value.SaveTokens.ToString().ToLower();

                    // Scopes must be non-null for every OAuth entry, or this loop throws.
                    for (int i = 0; i < oauth.Value.Scopes.Count; i++)
                    {
                        _environmentVariables[$"Authentication:OAuth:{ oauth.Key }:Scopes:{i}"] = oauth.Value.Scopes[i];
                    }

                    if (oauth.Value.ClaimMappings != null)
                    {
                        _environmentVariables["Authentication:OAuth:" + oauth.Key + ":ClaimMappings:Id"] = oauth.Value.ClaimMappings.Id;

                        _environmentVariables["Authentication:OAuth:" + oauth.Key + ":ClaimMappings:Name"] = oauth.Value.ClaimMappings.Name;

                        _environmentVariables["Authentication:OAuth:" + oauth.Key + ":ClaimMappings:Email"] = oauth.Value.ClaimMappings.Email;

                        _environmentVariables["Authentication:OAuth:" + oauth.Key + ":ClaimMappings:Surname"] = oauth.Value.ClaimMappings.Surname;

                        _environmentVariables["Authentication:OAuth:" + oauth.Key + ":ClaimMappings:GivenName"] = oauth.Value.ClaimMappings.GivenName;

                        _environmentVariables["Authentication:OAuth:" + oauth.Key + ":ClaimMappings:MobilePhone"] = oauth.Value.ClaimMappings.MobilePhone;

                        _environmentVariables["Authentication:OAuth:" + oauth.Key + ":ClaimMappings:Avatar"] = oauth.Value.ClaimMappings.Avatar;
                    }
                    
                }
            }
            
            // The name is parsed ignoring case. A null or unknown name falls back to Auto. The
            // value is the enum's number wrapped in literal quotes, e.g. "0" with the quotes
            // included.
            if (Reports?.ParametersPanelPosition != null
                && Enum.TryParse<ReportParametersPanelPositions>(Reports.ParametersPanelPosition, true, out var reportParametersPanelPosition))
            {
                _environmentVariables["Reports:Reporting:ParametersPanelPosition"] = $"\"{(int)reportParametersPanelPosition}\"";
            }
            else
            {
                _environmentVariables["Reports:Reporting:ParametersPanelPosition"] = $"\"{(int)ReportParametersPanelPositions.Auto}\"";
            }
            if (!string.IsNullOrEmpty(AnalysisService?.ConnectionString))
            {
                _environmentVariables["AnalysisService:ConnectionString"] =
                    EncryptionContext.Decode(AnalysisService.ConnectionString);
            }
            if (ThemeDesigner != null)
            {
                if (!string.IsNullOrWhiteSpace(ThemeDesigner.Url))
                {
                    _environmentVariables["ThemeDesigner:Url"] = ThemeDesigner.Url;
                }

                if (ThemeDesigner.Timeout.HasValue)
                {
                    _environmentVariables["ThemeDesigner:Timeout"] = ThemeDesigner.Timeout.Value.ToString();
                }
            }
            if (ServerCluster != null && ServerCluster.PrimaryNode != null)
            {
                _environmentVariables["Cluster:PrimaryNode:Host"] = ServerCluster.PrimaryNode.Host;
                _environmentVariables["Cluster:PrimaryNode:Port"] = ServerCluster.PrimaryNode.Port ?? "";
                _environmentVariables["Cluster:Host"] = ServerCluster.Host;
                _environmentVariables["Cluster:Port"] = ServerCluster.Port ?? "";
                _environmentVariables["Cluster:Secret"] = ServerCluster.Secret;
            }

            // A fresh instance supplies the fallback values, so empty settings still produce a
            // URI, user name and password. DataSourceProxy and its Auth must be non-null here.
            var datasourceProxyDefault = new DataSourceProxy();
            if (!String.IsNullOrWhiteSpace(DataSourceProxy.URI))
            {
                _environmentVariables["DataSourceProxy:URI"] = DataSourceProxy.URI;
            }
            else
            {
                _environmentVariables["DataSourceProxy:URI"] = datasourceProxyDefault.URI;
            }
            // The user name is tested with IsNullOrEmpty, so whitespace is kept. The URI and
            // password are tested with IsNullOrWhiteSpace, so whitespace falls back to the
            // default.
            if (!String.IsNullOrEmpty(DataSourceProxy.Auth.UserName))
            {
                _environmentVariables["DataSourceProxy:Auth:UserName"] = DataSourceProxy.Auth.UserName;
            }
            else
            {
                _environmentVariables["DataSourceProxy:Auth:UserName"] = datasourceProxyDefault.Auth.UserName;
            }
            if (!String.IsNullOrWhiteSpace(DataSourceProxy.Auth.Password))
            {
                _environmentVariables["DataSourceProxy:Auth:Password"] = DataSourceProxy.Auth.Password;
            }
            else
            {
                _environmentVariables["DataSourceProxy:Auth:Password"] = datasourceProxyDefault.Auth.Password;
            }

            // This cast requires root to be a SystemConfig, and it throws otherwise.
            var globalSettings = ((SystemConfig)root).GlobalSettings;
            if (!String.IsNullOrWhiteSpace(globalSettings.PathBase ))
            {
                _environmentVariables["PathBase"] = globalSettings.PathBase;
            }
            if (Webpage?.AllowRelativeUrl != null)
            {
                _environmentVariables["Webpage:AllowRelativeUrl"] = Webpage.AllowRelativeUrl.Value.ToString().ToLower();
            }
        }
    }

    public class ServerScheduling : IConfigNode
    {
        [DefaultValue(DefaultScheduleEngine)]
        public string Engine { get; set; } = DefaultScheduleEngine;
        private const string DefaultScheduleEngine = "InMemory";

        public IConfigNode Simplize(IConfigNode root)
        {
            return new ServerScheduling()
            {
                Engine = string.Equals(Engine, DefaultScheduleEngine) ? null : Engine
            };
        }

        /// <summary>
        /// Like Server, this returns null when there is no previous node.
        /// </summary>
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Release 4.0 is left out of the build, so migrating from it is compiled only with V40 defined.
#if V40
            if (prevNode != null)
            {
                var prev = (V40.ServerScheduling)prevNode;
                Engine = prev.Engine;
                return this;
            }
#else
            // 5.1 keeps this node, so it migrates from a node of its own type.
            if (prevNode is ServerScheduling prev)
            {
                Engine = prev.Engine;
                return this;
            }
#endif

            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return !string.Equals(Engine, DefaultScheduleEngine);
        }
    }

    public class ServerUpload : IConfigNode
    {
        /// <summary>
        /// The default is the temp path of the machine running the tool, so the same file can
        /// simplify differently on another host.
        /// </summary>
        public string TempDirectory { get; set; } = Path.GetTempPath();

        public IConfigNode Simplize(IConfigNode root)
        {
            return new ServerUpload()
            {
                TempDirectory = string.Equals(TempDirectory, Path.GetTempPath()) ? null : TempDirectory
            };
        }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Release 4.0 is left out of the build, so migrating from it is compiled only with V40 defined.
#if V40
            if (prevNode != null)
            {
                var prev = (V40.ServerUpload)prevNode;
                TempDirectory = prev.TempDirectory;
                return this;
            }
#else
            // 5.1 keeps this node, so it migrates from a node of its own type.
            if (prevNode is ServerUpload prev)
            {
                TempDirectory = prev.TempDirectory;
                return this;
            }
#endif

            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return !string.Equals(TempDirectory, Path.GetTempPath());
        }
    }

    public class ServerCulture : IConfigNode
    {
        [DefaultValue(DefaultCulture)]
        public string Culture { get; set; } = DefaultCulture;
        private const string DefaultCulture = "zh-cn";

        [DefaultValue(DefaultSupportedCultures)]
        public string SupportedCultures { get; set; } = DefaultSupportedCultures;
        private const string DefaultSupportedCultures = "en-us, ru-ru, ja-jp, zh-cn, zh-tw, pl-pl";

        /// <summary>
        /// Old culture values are ignored. Both culture fields are always reset to the defaults,
        /// even when prevNode is null.
        /// </summary>
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            Culture = DefaultCulture;
            SupportedCultures = DefaultSupportedCultures;
            return this;
        }

        /// <summary>
        /// Culture and SupportedCultures are both compared, so a change to either makes the node be
        /// written.
        /// </summary>
        public bool NeedSerialize(IConfigNode root)
        {
            return !string.Equals(Culture, DefaultCulture, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(SupportedCultures, DefaultSupportedCultures, StringComparison.OrdinalIgnoreCase);
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new ServerCulture()
            {
                Culture = string.Equals(Culture, DefaultCulture, StringComparison.OrdinalIgnoreCase) ? null : Culture,
                SupportedCultures = string.Equals(SupportedCultures, DefaultSupportedCultures, StringComparison.OrdinalIgnoreCase) ? null : SupportedCultures
            };
        }
    }

    /// <summary>
    /// A node with a host and port, written in the order Host then Port. Simplize returns the
    /// current values, and NeedSerialize always returns true.
    /// </summary>
    public class ServerNode : IConfigNode
    {
        [DefaultValue(DefaultHost)]
        [System.Xml.Serialization.XmlElement(Order = 1)]
        public string Host { get; set; } = DefaultHost;
        private const string DefaultHost = "127.0.0.1";

        [DefaultValue(DefaultPort)]
        [System.Xml.Serialization.XmlElement(Order = 2)]
        public int Port { get; set; } = DefaultPort;
        private const int DefaultPort = 0;

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return true;
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new ServerNode()
            {
                Host = Host,
                Port = Port
            };
        }
    }
}
