/*
 * Holds the portal service's V32 settings and turns them into the settings that are serialized and
 * the environment variables for the process. MigrateFromPrevious runs the base migration, then
 * copies the V31 Portal fields and migrates each nested node into a fresh instance. Simplize
 * builds a new Portal in which every value equal to its default becomes null, while NeedSerialize
 * returns false only when the base and every field are at their defaults. MakeEnvironments reads
 * the root SystemConfig for the Server URL and the global RequireHttps flag. It writes
 * colon-separated keys into the shared _environmentVariables dictionary after the base entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V32
{
    /// <summary>
    /// WebPortal settings of grid
    /// </summary>
    public class Portal : Service
    {
        private const string DefaultName = "Portal";
        private const string DefaultUrls = "http://*:51980";
        private const string DefaultWorkingDirectory = "Portal";
        private const string DefaultAssembly = "Belrovan.Portal.dll";
        private const bool DefaultUseEmbeddedIdentityService = true;
        private const string DefaultStorageProvider = "Postgres";
        /// <summary>
        /// Simplize and NeedSerialize compare this with exact, case-sensitive equality, so any
        /// change to the string counts as non-default.
        /// </summary>
        private const string DefaultConnectionString = "Host=localhost;Port=5444;UserName=cyravex-enterprise;Password=PLACEHOLDER_PASSWORD;Database=wynis;";
        private const bool DefaultShowSysConfig = true;
        private const bool DefaultEnableSwagger = false; 

        [DefaultValue(DefaultName)]
        public override string Name { get; set; } = DefaultName;
        /// <summary>
        /// The attribute declares "" while the initializer sets DefaultUrls. NeedSerialize treats
        /// only a null or empty Urls as default, so a new Portal with Urls still at DefaultUrls
        /// makes NeedSerialize return true.
        /// </summary>
        [DefaultValue("")]
        public override string Urls { get; set; } = DefaultUrls;
        [DefaultValue(DefaultWorkingDirectory)]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;
        [DefaultValue(DefaultAssembly)]
        public override string Assembly { get; set; } = DefaultAssembly;
        /// <summary>
        /// The single "Server" entry is the default that DependsOnNeedSerialize recognizes.
        /// </summary>
        public override List<string> DependsOn { get; set; } = new List<string>{ "Server" };

        /// <summary>
        /// Required RequireHttps redirection.
        /// If not specified , applications depending on this will decide by themselves
        /// </summary>
        [DefaultValue(false)]
        public bool? RequireHttps { get; set; } = false;

        [DefaultValue(DefaultUseEmbeddedIdentityService)]
        public bool? UseEmbeddedIdentityService { get; set; } = DefaultUseEmbeddedIdentityService;
        /// <summary>
        /// A single localhost entry by default. MakeEnvironments turns each entry into an allowed
        /// URI of one client setting.
        /// </summary>
        public List<string> AuthorizedWebApplicationUrls { get; set; } = new List<string>() { "http://localhost:51980" };
        public CookieOptions Cookie { get; set; } = new CookieOptions();
        public Backend Backend { get; set; } = new Backend();

        [DefaultValue(DefaultStorageProvider)]
        public string StorageProvider { get; set; } = DefaultStorageProvider;
        [DefaultValue(DefaultConnectionString)]
        public string ConnectionString { get; set; } = DefaultConnectionString;
        [DefaultValue(DefaultShowSysConfig)]
        public bool? ShowSysConfig { get; set; } = DefaultShowSysConfig;
        [DefaultValue(DefaultEnableSwagger)]
        public bool? EnableSwagger { get; set; } = DefaultEnableSwagger;

        public ExternalAuthentication Authentication { get; set; }
        public Cors Cors { get; set; } = new Cors();

        /// <summary>
        /// Reports a non-default dependency list. For example, ["server"] gives false because the
        /// match ignores case, ["Server", "Db"] gives true because the count is 2, and null gives
        /// true.
        /// </summary>
        protected override bool DependsOnNeedSerialize()
        {
            return DependsOn == null || 1 != DependsOn.Count
                || !string.Equals(DependsOn[0], "Server", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True only if at least one entry is non-empty, so a list such as ["", null] counts as
        /// default.
        /// </summary>
        private bool AuthorizedUrlsNeedSerialize()
        {
            return AuthorizedWebApplicationUrls != null && AuthorizedWebApplicationUrls.Any(u => !string.IsNullOrEmpty(u));
        }

        /// <summary>
        /// Nested Backend and Cors are dereferenced without a null check here and in NeedSerialize,
        /// so both must be set before either method is called.
        /// </summary>
        public override IConfigNode Simplize(IConfigNode root)
        {
            Portal node = new Portal();
            // FillObject runs before the Portal-specific assignments, so those assignments win on
            // any property that both set.
            FillObject(root, node);

            node.Name = string.Equals(Name, DefaultName) ? null : Name;
            node.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : WorkingDirectory;
            node.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;
            // Non-default lists are written without their empty entries, and a default list
            // becomes null.
            node.DependsOn = DependsOnNeedSerialize() ? DependsOn?.Where(d => !string.IsNullOrEmpty(d)).Select(d => d).ToList() : null;
            node.UseEmbeddedIdentityService = UseEmbeddedIdentityService == DefaultUseEmbeddedIdentityService ? null : UseEmbeddedIdentityService;
            // false becomes null, while true and null are kept as they are. This mirrors the
            // `RequireHttps == false` test in NeedSerialize.
            node.RequireHttps = RequireHttps == false ? null : RequireHttps;
            node.StorageProvider = string.Equals(StorageProvider, DefaultStorageProvider) ? null : StorageProvider;
            node.ConnectionString = string.Equals(ConnectionString, DefaultConnectionString) ? null : ConnectionString;
            node.ShowSysConfig = ShowSysConfig == DefaultShowSysConfig ? null : ShowSysConfig;
            node.EnableSwagger = EnableSwagger == DefaultEnableSwagger ? null : EnableSwagger;
            // Empty entries are removed before writing; a list of only empty entries becomes null,
            // as AuthorizedUrlsNeedSerialize reports.
            node.AuthorizedWebApplicationUrls = AuthorizedUrlsNeedSerialize() 
                ? AuthorizedWebApplicationUrls.Where(u => !string.IsNullOrEmpty(u)).Select(u => u).ToList() 
                : null;
            // Cookie and Authentication may be null and are null-checked, and each is written only
            // if its own NeedSerialize asks for it.
            node.Cookie = Cookie != null && Cookie.NeedSerialize(root)? (CookieOptions)Cookie?.Simplize(root): null;
            node.Authentication = Authentication != null && Authentication.NeedSerialize(root) ? (ExternalAuthentication)Authentication?.Simplize(root) : null;
            node.Backend = Backend.NeedSerialize(root) ? (Backend)Backend.Simplize(root) : null;
            node.Cors = Cors.NeedSerialize(root) ? (Cors)Cors.Simplize(root) : null;

            return node;
        }

        /// <summary>
        /// The previous node must be a V31 Portal. A null previous node gives null, and this
        /// instance is left unchanged.
        /// </summary>
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode != null)
            {
                // The base migration runs first, so the explicit assignments below replace
                // whatever it set on the same properties, such as Name or Urls.
                base.MigrateFromPrevious(prevNode, root);

                var prevSetting = (Configuration.V31.Portal)prevNode;

                Name = prevSetting.Name; ;
                Urls = prevSetting.Urls;
                WorkingDirectory = prevSetting.WorkingDirectory; ;
                Assembly = prevSetting.Assembly;
                // Empty dependency names are dropped during migration, so ["Server", ""] becomes
                // ["Server"].
                DependsOn = prevSetting.DependsOn?.Where(d => !string.IsNullOrEmpty(d)).ToList();
                UseEmbeddedIdentityService = prevSetting.UseEmbeddedIdentityService;
                RequireHttps = prevSetting.RequireHttps;
                StorageProvider = prevSetting.StorageProvider;
                ConnectionString = prevSetting.ConnectionString;
                ShowSysConfig = prevSetting.ShowSysConfig;
                AuthorizedWebApplicationUrls = prevSetting.AuthorizedWebApplicationUrls?.Where(u => !string.IsNullOrEmpty(u)).ToList();
                // Each nested node is migrated into a fresh instance and replaces the current one,
                // rather than updating it in place.
                Cookie = (CookieOptions)new CookieOptions().MigrateFromPrevious(prevSetting.Cookie, root);
                Authentication = (ExternalAuthentication)new ExternalAuthentication().MigrateFromPrevious(prevSetting.Authentication, root);
                Backend = (Backend)new Backend().MigrateFromPrevious(prevSetting.Backend, root);
                Cors = (Cors)new Cors().MigrateFromPrevious(prevSetting.Cors, root);

                return this;
            }

            return null;
        }

        /// <summary>
        /// Returns false only when every condition holds. One differing field or one nested node
        /// that needs writing makes it return true.
        /// </summary>
        public override bool NeedSerialize(IConfigNode root)
        {
            if (!base.NeedSerialize(root)
                && string.Equals(Name, DefaultName)
                && string.IsNullOrEmpty(Urls)
                && string.Equals(WorkingDirectory, DefaultWorkingDirectory)
                && string.Equals(Assembly, DefaultAssembly)
                && UseEmbeddedIdentityService == DefaultUseEmbeddedIdentityService
                && RequireHttps == false
                && string.Equals(StorageProvider, DefaultStorageProvider)
                && string.Equals(ConnectionString, DefaultConnectionString)
                && ShowSysConfig == DefaultShowSysConfig
                && EnableSwagger == DefaultEnableSwagger
                && !DependsOnNeedSerialize()
                && !AuthorizedUrlsNeedSerialize()
                && (Cookie == null || !Cookie.NeedSerialize(root))
                && (Authentication == null || !Authentication.NeedSerialize(root))
                && !Backend.NeedSerialize(root)
                && !Cors.NeedSerialize(root)
            )
                return false;

            return true;
        }

        /// <summary>
        /// Base entries are written first, so a key set below replaces any base entry with the same
        /// name.
        /// </summary>
        protected override void MakeEnvironments(IConfigNode root)
        {
            base.MakeEnvironments(root);

            // Colon-separated keys follow the .NET hierarchical configuration style, so this
            // becomes ConnectionStrings.DefaultProvider in the target application.
            _environmentVariables[$"ConnectionStrings:DefaultProvider"] = StorageProvider;
            _environmentVariables[$"ConnectionStrings:DefaultConnection"] = ConnectionString;

            string serverPort = ((SystemConfig)root).Services.Server.Urls.Split(',')[0].Split(':')[2];
            // Backend
            _environmentVariables["Backend:Host"] = Backend.Host;
            // When no Backend port is configured, the portal points at the Server's port.
            _environmentVariables["Backend:Port"] = string.IsNullOrEmpty(Backend.Port) ? serverPort.ToString() : Backend.Port;
            _environmentVariables["Cookie:SameSite"] = Cookie?.SameSite;
            // With Cookie null the whole expression is null, so the key is set to null rather than
            // "False".
            _environmentVariables["Cookie:ShareCookie"] = Cookie?.ShareCookie.ToString();
            // The cookie name, domain and data-protection key are exported only when sharing is
            // on.
            if (Cookie?.ShareCookie == true)
            {
                _environmentVariables["Cookie:CookieName"] = Cookie.CookieName;
                _environmentVariables["Cookie:CookieDomain"] = Cookie.CookieDomain;
                _environmentVariables["Cookie:DataProtectionKey"] = Cookie.DataProtectionKey;
            }

            // Nullable bool's ToString gives "True" or "False", or an empty string when unset.
            _environmentVariables[$"UseEmbeddedIdentityService"] = UseEmbeddedIdentityService.ToString();
            // Authentication
            if (Authentication != null && Authentication.OAuth != null && Authentication.OAuth.Any())
            {
                foreach (var oauth in Authentication.OAuth)
                {
                    // One key group per dictionary entry, and the entry's key becomes the provider
                    // segment, as in Authentication:OAuth:{key}:ClientId.
                    _environmentVariables[$"Authentication:OAuth:{oauth.Key}:DisplayName"] = oauth.Value.DisplayName;
                    _environmentVariables[$"Authentication:OAuth:{oauth.Key}:ClientId"] = oauth.Value.ClientId;
                    _environmentVariables[$"Authentication:OAuth:{oauth.Key}:ClientSecret"] = oauth.Value.ClientSecret;
                    _environmentVariables[$"Authentication:OAuth:{oauth.Key}:AuthorizationEndpoint"] = oauth.Value.AuthorizationEndpoint;
                    _environmentVariables[$"Authentication:OAuth:{oauth.Key}:TokenEndpoint"] = oauth.Value.TokenEndpoint;
                    _environmentVariables[$"Authentication:OAuth:{oauth.Key}:UserInformationEndpoint"] = oauth.Value.UserInformationEndpoint;
                    _environmentVariables[$"Authentication:OAuth:{oauth.Key}:CallbackPath"] = oauth.Value.CallbackPath;
                    _environmentVariables[$"Authentication:OAuth:{oauth.Key}:RemoteAuthenticationTimeout"] = oauth.Value.RemoteAuthenticationTimeout.ToString();
                    // Lower-cased to "true" or "false", unlike the other boolean keys in this
                    // method, which use "True" or "False".
                    _environmentVariables[$"Authentication:OAuth:{oauth.Key}:SaveTokens"] = oauth.Value.SaveTokens.ToString().ToLower();
                    // Indexed keys such as Scopes:0 and Scopes:1 make the scopes read back as an
                    // array.
                    for (int i = 0; i < oauth.Value.Scopes.Count; i++)
                    {
                        _environmentVariables[$"Authentication:OAuth:{oauth.Key}:Scopes:{i}"] = oauth.Value.Scopes[i];
                    }

                    if (oauth.Value.ClaimMappings != null)
                    {
                        _environmentVariables[$"Authentication:OAuth:{oauth.Key}:ClaimMappings:Id"] = oauth.Value.ClaimMappings.Id;
                        _environmentVariables[$"Authentication:OAuth:{oauth.Key}:ClaimMappings:Name"] = oauth.Value.ClaimMappings.Name;
                        _environmentVariables[$"Authentication:OAuth:{oauth.Key}:ClaimMappings:Email"] = oauth.Value.ClaimMappings.Email;
                        _environmentVariables[$"Authentication:OAuth:{oauth.Key}:ClaimMappings:Surname"] = oauth.Value.ClaimMappings.Surname;
                        _environmentVariables[$"Authentication:OAuth:{oauth.Key}:ClaimMappings:GivenName"] = oauth.Value.ClaimMappings.GivenName;
                        _environmentVariables[$"Authentication:OAuth:{oauth.Key}:ClaimMappings:MobilePhone"] = oauth.Value.ClaimMappings.MobilePhone;
                        _environmentVariables[$"Authentication:OAuth:{oauth.Key}:ClaimMappings:Avatar"] = oauth.Value.ClaimMappings.Avatar;  
                    }
                }
            }

            if (AuthorizedWebApplicationUrls != null && AuthorizedWebApplicationUrls.Any())
            {
                // All allowed URLs go under one client entry at index 0.
                _environmentVariables["ClientSettings:0:ClientId"] = "http-portal";
                for (int i = 0; i < AuthorizedWebApplicationUrls.Count; i++)
                {
                    _environmentVariables[$"ClientSettings:0:AllowedUris:{i}"] = AuthorizedWebApplicationUrls[i];
                }
            }

            var globalSetting = ((SystemConfig)root).GlobalSettings;
            // If either the global or the portal flag is true, the value is "true". For example,
            // global null with portal false gives "false".
            _environmentVariables["RequireHttps"] = (globalSetting.RequireHttps == true || RequireHttps == true) ? "true" : "false";
            _environmentVariables["ShowSysConfig"] = ShowSysConfig?.ToString();
            _environmentVariables["EnableSwagger"] = EnableSwagger?.ToString();
            // Cors is dereferenced directly, so it must be non-null here as well.
            _environmentVariables["CORS:AllowOrigins"] = Cors.AllowOrigins;
        }
    }
}
