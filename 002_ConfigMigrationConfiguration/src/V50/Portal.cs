using GrapeCity.Enterprise.Monitor.Common.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V50
{
    /// <summary>
    /// Settings for the web portal service: it migrates the previous portal node, trims default
    /// values on save, and builds the portal's environment variables.
    /// </summary>
    public class Portal : Service
    {
        [DefaultValue(DefaultName)]
        public override string Name { get; set; } = DefaultName;
        [DefaultValue("")]
        public override string Urls { get; set; } = DefaultUrls;
        [DefaultValue(DefaultWorkingDirectory)]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;
        [DefaultValue(DefaultAssembly)]
        public override string Assembly { get; set; } = DefaultAssembly;
        public override List<string> DependsOn { get; set; } = new List<string> { "Server" };
        [DefaultValue(DefaultRequireHttps)]
        public bool? RequireHttps { get; set; } = DefaultRequireHttps;
        public List<string> AuthorizedWebApplicationUrls { get; set; } = new List<string> { DefaultAuthorizedUrl };
        public CookieOptions Cookie { get; set; } = new CookieOptions();
        public ExternalAuthentication Authentication { get; set; }
        public Backend Backend { get; set; } = new Backend();
        public IdentityServerNode IdentityServer { get; set; } = new IdentityServerNode();
        [DefaultValue(DefaultShowSysConfig)]
        public bool? ShowSysConfig { get; set; } = DefaultShowSysConfig;
        [DefaultValue(DefaultEnableSwagger)]
        public bool? EnableSwagger { get; set; } = DefaultEnableSwagger;
        public Cors Cors { get; set; } = new Cors();
        public ApplicationInsights ApplicationInsights { get; set; } = new ApplicationInsights();
        public BuiltInHttps BuiltInHttps { get; set; } = new BuiltInHttps();
        [DefaultValue(DefaultHideWelcomeScreen)]
        public bool? HideWelcomeScreen { get; set; } = DefaultHideWelcomeScreen;

        internal const string DefaultName = "Portal";
        private const string DefaultUrls = "http://*:51980";
        private const string DefaultAuthorizedUrl = "http://localhost:51980";
        private const string DefaultWorkingDirectory = "Portal";
        private const string DefaultAssembly = "Belrovan.Portal.dll";
        private const bool DefaultRequireHttps = false;
        private const bool DefaultShowSysConfig = true;
        private const bool DefaultHideWelcomeScreen = false;
        private const bool DefaultEnableSwagger = true;

        /// <summary>
        /// The default dependency list is exactly one entry, "Server", compared ignoring case;
        /// null, empty or any other list is written.
        /// </summary>
        protected override bool DependsOnNeedSerialize()
        {
            return DependsOn == null || DependsOn.Count != 1 || !string.Equals(DependsOn[0], "Server", StringComparison.OrdinalIgnoreCase);
        }

        private bool AuthorizedUrlsNeedSerialize()
        {
            return AuthorizedWebApplicationUrls != null && AuthorizedWebApplicationUrls.Any(u => !string.IsNullOrEmpty(u) && u.ToLower() != DefaultAuthorizedUrl);
        }

        public override IConfigNode Simplize(IConfigNode root)
        {
            var node = new Portal();
            // FillObject comes first; the lines below then override the fields this class treats
            // as defaults.
            FillObject(root, node);
            node.Name = string.Equals(Name, DefaultName) ? null : Name;
            node.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : WorkingDirectory;
            node.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;
            node.DependsOn = !DependsOnNeedSerialize() ? default : DependsOn?.ToList();
            // Null and false both collapse to null, so an explicit false is not written.
            node.RequireHttps = !RequireHttps.HasValue || RequireHttps == DefaultRequireHttps ? default : RequireHttps;
            node.IdentityServer = IdentityServer != null && IdentityServer.NeedSerialize(root) ? (IdentityServerNode)IdentityServer.Simplize(this) : default;
            node.ShowSysConfig = !ShowSysConfig.HasValue || ShowSysConfig == DefaultShowSysConfig ? default : ShowSysConfig;
            node.EnableSwagger = !EnableSwagger.HasValue || EnableSwagger == DefaultEnableSwagger ? default : EnableSwagger;
            node.AuthorizedWebApplicationUrls = AuthorizedUrlsNeedSerialize() ? AuthorizedWebApplicationUrls
                .Where(u => !string.IsNullOrEmpty(u)).Select(u => u).ToList() : default;
            node.Cookie = Cookie == null || !Cookie.NeedSerialize(root) ? default : (CookieOptions) Cookie?.Simplize(root);
            node.Authentication = Authentication == null || !Authentication.NeedSerialize(root) ? default : (ExternalAuthentication)Authentication?.Simplize(root);
            node.Backend = Backend.NeedSerialize(root) ? (Backend)Backend.Simplize(root) : default;
            node.Cors = Cors.NeedSerialize(root) ? (Cors)Cors.Simplize(root) : default;
            node.ApplicationInsights = ApplicationInsights.NeedSerialize(root) ? (ApplicationInsights)ApplicationInsights.Simplize(root) : default;
            node.BuiltInHttps = BuiltInHttps.NeedSerialize(root) ? (BuiltInHttps)BuiltInHttps.Simplize(root) : default;
            node.HideWelcomeScreen = !HideWelcomeScreen.HasValue || HideWelcomeScreen == DefaultHideWelcomeScreen ? default : HideWelcomeScreen;
            return node;
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Release 4.0 is left out of the build, so migrating from it is compiled only with V40 defined.
#if V40
            if (prevNode != null)
            {
                // Base migration runs first; the assignments below then overwrite the
                // portal-specific fields with the previous values.
                base.MigrateFromPrevious(prevNode, root);
                var prev = (ConfigMigration.Configuration.V40.Portal)prevNode;
                Name = prev.Name;
                Urls = prev.Urls;
                WorkingDirectory = prev.WorkingDirectory;
                Assembly = prev.Assembly;
                DependsOn = prev.DependsOn?.ToList();
                RequireHttps = prev.RequireHttps;
                IdentityServer = (IdentityServerNode)new IdentityServerNode().MigrateFromPrevious(prev.IdentityServer, root);
                ShowSysConfig = prev.ShowSysConfig;
                // Empty URL entries are dropped here. If the previous list was null this stays
                // null, not the default list.
                AuthorizedWebApplicationUrls = prev.AuthorizedWebApplicationUrls?.Where(u => !string.IsNullOrEmpty(u)).ToList();
                Cookie = (CookieOptions)new CookieOptions().MigrateFromPrevious(prev.Cookie, root);
                Authentication = (ExternalAuthentication) new ExternalAuthentication().MigrateFromPrevious(prev.Authentication, root);
                Backend = (Backend)new Backend().MigrateFromPrevious(prev.Backend, root);
                Cors = (Cors)new Cors().MigrateFromPrevious(prev.Cors, root);
                ApplicationInsights = (ApplicationInsights) new ApplicationInsights().MigrateFromPrevious(prev.ApplicationInsights, root);
                return this;
            }
#endif

            return null;
        }

        public override bool NeedSerialize(IConfigNode root)
        {
            return base.NeedSerialize(root) || !string.Equals(Name, DefaultName) || !string.IsNullOrEmpty(Urls) ||
                   !string.Equals(WorkingDirectory, DefaultWorkingDirectory) ||
                   !string.Equals(Assembly, DefaultAssembly) || DependsOnNeedSerialize() ||
                   RequireHttps != DefaultRequireHttps || AuthorizedUrlsNeedSerialize() ||
                   IdentityServer.NeedSerialize(root) || Cookie.NeedSerialize(root) ||
                   (Authentication?.NeedSerialize(root) ?? false) ||
                   Backend.NeedSerialize(root) ||
                   Cors.NeedSerialize(root) ||
                   BuiltInHttps.NeedSerialize(root) ||
                   ApplicationInsights.NeedSerialize(root);
        }

        protected override void MakeEnvironments(IConfigNode root)
        {
            base.MakeEnvironments(root);
            // Keys use ":" separators so they map onto nested configuration sections, e.g.
            // "IdentityServer:Provider" becomes the Provider key under IdentityServer.
            _environmentVariables["IdentityServer:Provider"] = IdentityServer?.Provider;
            _environmentVariables["IdentityServer:StorageType"] = IdentityServer?.StorageType;
            _environmentVariables["IdentityServer:ConnectionString"] = EncryptionContext.Decode(IdentityServer?.ConnectionString);
            // HideCyravexIcon and HideTrialKeyButton must have values here; a null IdentityServer or
            // null flag throws.
            _environmentVariables["IdentityServer:HideCyravexIcon"] = IdentityServer.HideCyravexIcon.Value.ToString().ToLower();
            _environmentVariables["IdentityServer:HideTrialKeyButton"] = IdentityServer.HideTrialKeyButton.Value.ToString().ToLower();
            var backendPort = 51981.ToString();
            var server = ((SystemConfig) root).Services.Server;
            if (server != null)
            {
                var urlParts = server.Urls.Split(',')[0].Split(':');
                if (urlParts.Length > 2)
                    backendPort = urlParts[2];
            }
            _environmentVariables["Backend:Host"] = Backend.Host;
            _environmentVariables["Backend:Port"] = Backend.Port.HasValue ? Backend.Port.Value.ToString() : backendPort;
            _environmentVariables["Cookie:SameSite"] = Cookie.SameSite;
            // Written as "false" first and replaced only when sharing is switched on, so the other
            // cookie keys exist only in that case.
            _environmentVariables["Cookie:ShareCookie"] = "false";
            if (Cookie.ShareCookie.HasValue && Cookie.ShareCookie.Value)
            {
                _environmentVariables["Cookie:ShareCookie"] = "true";
                _environmentVariables["Cookie:CookieName"] = Cookie.CookieName;
                // An empty domain or "localhost" becomes null, so no domain value is passed.
                _environmentVariables["Cookie:CookieDomain"] = string.IsNullOrEmpty(Cookie.CookieDomain) || string.Equals(Cookie.CookieDomain, "localhost", StringComparison.OrdinalIgnoreCase) ? null : Cookie.CookieDomain;
                _environmentVariables["Cookie:DataProtectionKey"] = Cookie.DataProtectionKey;
                _environmentVariables["Cookie:Secure"] = Cookie.Secure.HasValue && Cookie.Secure.Value ? "true" : "false";
            }
            if (Authentication != null && Authentication.OAuth != null && Authentication.OAuth.Any())
            {
                foreach (var config in Authentication.OAuth)
                {
                    _environmentVariables[$"Authentication:OAuth:{config.Key}:DisplayName"] = config.Value.DisplayName;
                    _environmentVariables[$"Authentication:OAuth:{config.Key}:ClientId"] = config.Value.ClientId;
                    _environmentVariables[$"Authentication:OAuth:{config.Key}:ClientSecret"] = config.Value.ClientSecret;
                    _environmentVariables[$"Authentication:OAuth:{config.Key}:AuthorizationEndpoint"] = config.Value.AuthorizationEndpoint;
                    _environmentVariables[$"Authentication:OAuth:{config.Key}:TokenEndpoint"] = config.Value.TokenEndpoint;
                    _environmentVariables[$"Authentication:OAuth:{config.Key}:UserInformationEndpoint"] = config.Value.UserInformationEndpoint;
                    _environmentVariables[$"Authentication:OAuth:{config.Key}:CallbackPath"] = config.Value.CallbackPath;
                    _environmentVariables[$"Authentication:OAuth:{config.Key}:RemoteAuthenticationTimeout"] = config.Value.RemoteAuthenticationTimeout.ToString();
                    _environmentVariables[$"Authentication:OAuth:{config.Key}:SaveTokens"] = config.Value.SaveTokens.ToString().ToLower();
                    // Scopes are written as indexed keys (Scopes:0, Scopes:1, ...) so they read
                    // back as an array; a null Scopes list throws.
                    for (var i = 0; i < config.Value.Scopes.Count; i++)
                    {
                        _environmentVariables[$"Authentication:OAuth:{config.Key}:Scopes:{i}"] = config.Value.Scopes[i];
                    }

                    if (config.Value.ClaimMappings != null)
                    {
                        _environmentVariables[$"Authentication:OAuth:{config.Key}:ClaimMappings:Id"] = config.Value.ClaimMappings.Id;
                        _environmentVariables[$"Authentication:OAuth:{config.Key}:ClaimMappings:Name"] = config.Value.ClaimMappings.Name;
                        _environmentVariables[$"Authentication:OAuth:{config.Key}:ClaimMappings:Email"] = config.Value.ClaimMappings.Email;
                        _environmentVariables[$"Authentication:OAuth:{config.Key}:ClaimMappings:Surname"] = config.Value.ClaimMappings.Surname;
                        _environmentVariables[$"Authentication:OAuth:{config.Key}:ClaimMappings:GivenName"] = config.Value.ClaimMappings.GivenName;
                        _environmentVariables[$"Authentication:OAuth:{config.Key}:ClaimMappings:MobilePhone"] = config.Value.ClaimMappings.MobilePhone;
                        _environmentVariables[$"Authentication:OAuth:{config.Key}:ClaimMappings:Avatar"] = config.Value.ClaimMappings.Avatar;
                    }
                }
            }

            if (AuthorizedWebApplicationUrls != null && AuthorizedWebApplicationUrls.Any())
            {
                // The authorized URLs become the allowed URIs of a single client at index 0 with
                // the id "http-portal".
                _environmentVariables["ClientSettings:0:ClientId"] = "http-portal";
                for (var i = 0; i < AuthorizedWebApplicationUrls.Count; i++)
                    _environmentVariables[$"ClientSettings:0:AllowedUris:{i}"] = AuthorizedWebApplicationUrls[i];
            }

            _environmentVariables["RequireHttps"] = RequireHttps.HasValue && RequireHttps.Value ? "true" : "false";
            _environmentVariables["ShowSysConfig"] = ShowSysConfig?.ToString();
            _environmentVariables["EnableSwagger"] = EnableSwagger?.ToString();
            _environmentVariables["HideWelcomeScreen"] = HideWelcomeScreen?.ToString();

            if (Cors != null)
            {
                _environmentVariables["CORS:AllowOrigins"] = Cors.AllowedOrigins != null && Cors.AllowedOrigins.Any()
                    ? string.Join(";", Cors.AllowedOrigins)
                    : null;
                _environmentVariables["CORS:ExposedHeaders"] = Cors.ExposedHeaders != null && Cors.ExposedHeaders.Any()
                    ? string.Join (";", Cors.ExposedHeaders)
                    : null;
            }

            if (ApplicationInsights != null)
            {
                _environmentVariables["ApplicationInsights:UseApplicationInsights"] = (ApplicationInsights.UseApplicationInsights ?? false).ToString().ToLower();
                _environmentVariables["ApplicationInsights:InstrumentationKey"] = ApplicationInsights.InstrumentationKey;
            }

            var global = ((SystemConfig) root).GlobalSettings;
            if (!string.IsNullOrWhiteSpace(global.PathBase))
                _environmentVariables["PathBase"] = global.PathBase;
            
            if (BuiltInHttps != null)
            {
                _environmentVariables["BuiltInHttps:EnableBuiltInHttps"] = BuiltInHttps.EnableBuiltInHttps.HasValue &&
                                                                            BuiltInHttps.EnableBuiltInHttps.Value
                    ? "true"
                    : "false";
                _environmentVariables["BuiltInHttps:EnableHttpsDefaultPort"] = BuiltInHttps.EnableHttpsDefaultPort.HasValue &&
                                                                            BuiltInHttps.EnableHttpsDefaultPort.Value
                    ? "true"
                    : "false";
                _environmentVariables["BuiltInHttps:Certificate:Path"] = BuiltInHttps.Certificate?.Path;
                var pwd = BuiltInHttps.Certificate?.Password;
                // If decoding yields nothing, the stored password is passed through unchanged.
                var decoded = DecryptionUtils.Decode(pwd);
                _environmentVariables["BuiltInHttps:Certificate:Password"] = string.IsNullOrEmpty(decoded) ? pwd : decoded;
            }

            if (!string.IsNullOrWhiteSpace(HealthCheckUrl))
                _environmentVariables["HealthCheckUrl"] = HealthCheckUrl;
        }
    }
}
