/*
 * Models the portal service's version 31 settings. It can fill itself from a V30 portal node
 * (MigrateFromPrevious), produce a copy whose default-valued fields are nulled (Simplize), and
 * report whether anything differs from the defaults (NeedSerialize). MakeEnvironments flattens the
 * values into colon-separated keys in the inherited `_environmentVariables` map. Simplize and
 * NeedSerialize compare against the same Default constants. MakeEnvironments and the child calls
 * take the root node, which MakeEnvironments casts to SystemConfig to read the server's URL and
 * the global HTTPS flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V31
{
    public class Portal : Service
    {
        /// <summary>
        /// These constants are both the property initializers and the baseline that Simplize and
        /// NeedSerialize compare against, so changing one shifts what counts as non-default in both
        /// methods.
        /// </summary>
        private const string DefaultName = "Portal";
        private const string DefaultUrls = "http://*:51980";
        private const string DefaultWorkingDirectory = "Portal";
        private const string DefaultAssembly = "Belrovan.Portal.dll";
        private const bool DefaultUseEmbeddedIdentityService = true;
        private const string DefaultStorageProvider = "Postgres";
        private const string DefaultConnectionString = "Host=localhost;Port=5444;UserName=cyravex-enterprise;Password=<password>;Database=wynis;";
        private const bool DefaultShowSysConfig = true;
        private const bool DefaultEnableSwagger = false;

        [DefaultValue(DefaultName)]
        public override string Name { get; set; } = DefaultName;

        [DefaultValue("")]
        public override string Urls { get; set; } = DefaultUrls;

        [DefaultValue(DefaultWorkingDirectory)]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;

        [DefaultValue(DefaultAssembly)]
        public override string Assembly { get; set; } = DefaultAssembly;

        /// <summary>
        /// A list holding exactly one "Server" entry is the default shape that
        /// DependsOnNeedSerialize treats as not worth writing.
        /// </summary>
        public override List<string> DependsOn { get; set; } = new List<string> { "Server" };

        [DefaultValue(false)]
        public bool? RequireHttps { get; set; } = false;

        [DefaultValue(DefaultUseEmbeddedIdentityService)]
        public bool? UseEmbeddedIdentityService { get; set; } = DefaultUseEmbeddedIdentityService;

        public List<string> AuthorizedWebApplicationUrls { get; set; } = new List<string> { "http://localhost:51980" };

        public CookieOptions Cookie { get; set; } = new CookieOptions();

        /// <summary>
        /// Authentication has no initializer and starts null, so each use of it checks for null
        /// first.
        /// </summary>
        public ExternalAuthentication Authentication { get; set; }

        /// <summary>
        /// Backend and Cors are dereferenced without null checks in Simplize, NeedSerialize and
        /// MakeEnvironments, so both must stay non-null.
        /// </summary>
        public Backend Backend { get; set; } = new Backend();

        [DefaultValue(DefaultStorageProvider)]
        public string StorageProvider { get; set; } = DefaultStorageProvider;

        [DefaultValue(DefaultConnectionString)]
        public string ConnectionString { get; set; } = DefaultConnectionString;

        [DefaultValue(DefaultShowSysConfig)]
        public bool? ShowSysConfig { get; set; } = DefaultShowSysConfig;

        [DefaultValue(DefaultEnableSwagger)]
        public bool? EnableSwagger { get; set; } = DefaultEnableSwagger;

        public Cors Cors { get; set; } = new Cors();

        /// <summary>
        /// Returns false only for a single entry equal to "Server" ignoring case. For example,
        /// ["server"] gives false, while null, [] or ["Server", "Db"] give true.
        /// </summary>
        protected override bool DependsOnNeedSerialize()
        {
            return DependsOn == null || DependsOn.Count != 1 || !string.Equals(DependsOn[0], "Server", StringComparison.OrdinalIgnoreCase);
        }

        private bool AuthorizedUrlsNeedSerialize()
        {
            return AuthorizedWebApplicationUrls != null
                    && AuthorizedWebApplicationUrls.Any(u => !string.IsNullOrEmpty(u));
        }

        /// <summary>
        /// Builds a fresh Portal and lets FillObject act on it with the root. It then overwrites
        /// each field with null when it equals its default, or with the current value otherwise,
        /// and replaces each child node with its own simplized copy or null.
        /// </summary>
        public override IConfigNode Simplize(IConfigNode root)
        {
            var p = new Portal();
            FillObject(root, p);

            p.Name = string.Equals(Name, DefaultName) ? null : Name;
            p.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : WorkingDirectory;
            p.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;

            // When DependsOn is null, DependsOnNeedSerialize returns true and the `?.` chain
            // yields null. Otherwise empty entries are dropped from the copied list.
            p.DependsOn = !DependsOnNeedSerialize() ? null
                : DependsOn?.Where(d => !string.IsNullOrEmpty(d))
                    .Select(d => d).ToList();
            p.UseEmbeddedIdentityService = UseEmbeddedIdentityService == DefaultUseEmbeddedIdentityService ? null : UseEmbeddedIdentityService;
            p.RequireHttps = RequireHttps == false ? null : RequireHttps;
            p.StorageProvider = string.Equals(StorageProvider, DefaultStorageProvider) ? null : StorageProvider;
            p.ConnectionString = string.Equals(ConnectionString, DefaultConnectionString) ? null : ConnectionString;
            p.ShowSysConfig = ShowSysConfig == DefaultShowSysConfig ? null : ShowSysConfig;
            p.EnableSwagger = EnableSwagger == DefaultEnableSwagger ? null : EnableSwagger;

            p.AuthorizedWebApplicationUrls = !AuthorizedUrlsNeedSerialize() ? null
                : AuthorizedWebApplicationUrls.Where(u => !string.IsNullOrEmpty(u))
                        .Select(u => u).ToList();
            // Cookie and Authentication may be null here and are skipped in that case. Backend and
            // Cors are called directly.
            p.Cookie = Cookie != null && Cookie.NeedSerialize(root) ? Cookie?.Simplize(root) as CookieOptions : null;
            p.Authentication = Authentication != null && Authentication.NeedSerialize(root) ? Authentication?.Simplize(root) as ExternalAuthentication : null;
            p.Backend = Backend.NeedSerialize(root) ? Backend.Simplize(root) as Backend : null;
            p.Cors = Cors.NeedSerialize(root) ? Cors.Simplize(root) as Cors : null;
            return p;
        }

        /// <summary>
        /// Returns null for a null previous node; otherwise it fills this instance and returns it.
        /// The cast throws InvalidCastException if prevNode is not a V30.Portal.
        /// </summary>
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode != null)
            {
                base.MigrateFromPrevious(prevNode, root);
                var p = (V30.Portal)prevNode;
                Name = p.Name;
                WorkingDirectory = p.WorkingDirectory;
                Assembly = p.Assembly;
                // Empty or null list entries are dropped during the copy, and a null list stays
                // null.
                DependsOn = p.DependsOn?.Where(d => !string.IsNullOrEmpty(d))
                        .ToList();
                UseEmbeddedIdentityService = p.UseEmbeddedIdentityService;
                RequireHttps = p.RequireHttps;
                StorageProvider = p.StorageProvider;
                ConnectionString = p.ConnectionString;
                ShowSysConfig = p.ShowSysConfig;
                AuthorizedWebApplicationUrls = p.AuthorizedWebApplicationUrls?.Where(u => !string.IsNullOrEmpty(u))
                        .ToList();
                // Each child is migrated through a fresh instance of its V31 type. Cors and
                // EnableSwagger are not assigned here and keep their initial values.
                Cookie = new CookieOptions().MigrateFromPrevious(p.Cookie, root) as CookieOptions;
                Authentication = new ExternalAuthentication().MigrateFromPrevious(p.Authentication, root) as ExternalAuthentication;
                Backend = new Backend().MigrateFromPrevious(p.Backend, root) as Backend;
                return this;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Evaluates left to right and stops at the first field that differs from its default or
        /// the first child that needs writing. For Urls, any non-empty value counts, including the
        /// initial DefaultUrls.
        /// </summary>
        public override bool NeedSerialize(IConfigNode root)
        {
            return base.NeedSerialize(root)
                    || !string.Equals(Name, DefaultName)
                    || !string.IsNullOrEmpty(Urls)
                    || !string.Equals(WorkingDirectory, DefaultWorkingDirectory)
                    || !string.Equals(Assembly, DefaultAssembly)
                    || UseEmbeddedIdentityService != DefaultUseEmbeddedIdentityService
                    || RequireHttps != false
                    || !string.Equals(StorageProvider, DefaultStorageProvider)
                    || !string.Equals(ConnectionString, DefaultConnectionString)
                    || DependsOnNeedSerialize()
                    || AuthorizedUrlsNeedSerialize()
                    || (Cookie != null && Cookie.NeedSerialize(root))
                    || (Authentication != null && Authentication.NeedSerialize(root))
                    || Backend.NeedSerialize(root) || Cors.NeedSerialize(root);
        }

        /// <summary>
        /// Runs the base step first, then adds or overwrites portal-specific keys. Keys use ':' as
        /// the hierarchy separator, and later assignments to the same key replace earlier ones.
        /// </summary>
        protected override void MakeEnvironments(IConfigNode root)
        {
            base.MakeEnvironments(root);

            _environmentVariables["ConnectionStrings:DefaultProvider"] = StorageProvider;
            _environmentVariables["ConnectionStrings:DefaultConnection"] = ConnectionString;

            var serverPort = ((SystemConfig)root).Services.Server.Urls.Split(',')[0].Split(':')[2];
            _environmentVariables["Backend:Host"] = Backend.Host;
            // An empty or null Backend.Port falls back to the server's port.
            _environmentVariables["Backend:Port"] = string.IsNullOrEmpty(Backend.Port) ? serverPort.ToString() : Backend.Port;

            _environmentVariables["Cookie:SameSite"] = Cookie?.SameSite;
            // With a null Cookie or a null ShareCookie the interpolation yields an empty string;
            // otherwise it yields "True" or "False".
            _environmentVariables["Cookie:ShareCookie"] = $"{Cookie?.ShareCookie}";
            // The cookie name, domain and protection key are written only when sharing is switched
            // on.
            if (Cookie?.ShareCookie == true)
            {
                _environmentVariables["Cookie:CookieName"] = Cookie.CookieName;
                _environmentVariables["Cookie:CookieDomain"] = Cookie.CookieDomain;
                _environmentVariables["Cookie:DataProtectionKey"] = Cookie.DataProtectionKey;
            }

            _environmentVariables["UseEmbeddedIdentityService"] = $"{UseEmbeddedIdentityService}";

            // Each OAuth entry's key becomes a segment of every key written for it, e.g.
            // "Authentication:OAuth:<key>:ClientId".
            if (Authentication != null && Authentication.OAuth != null && Authentication.OAuth.Any())
            {
                foreach (var provider in Authentication.OAuth)
                {
                    var root_provider = $"Authentication:OAuth:{provider.Key}";
                    _environmentVariables[$"{root_provider}:DisplayName"] = provider.Value.DisplayName;
                    _environmentVariables[$"{root_provider}:ClientId"] = provider.Value.ClientId;
                    _environmentVariables[$"{root_provider}:ClientSecret"] = provider.Value.ClientSecret;
                    _environmentVariables[$"{root_provider}:AuthorizationEndpoint"] = provider.Value.AuthorizationEndpoint;
                    _environmentVariables[$"{root_provider}:TokenEndpoint"] = provider.Value.TokenEndpoint;
                    _environmentVariables[$"{root_provider}:UserInformationEndpoint"] = provider.Value.UserInformationEndpoint;
                    _environmentVariables[$"{root_provider}:CallbackPath"] = provider.Value.CallbackPath;
                    _environmentVariables[$"{root_provider}:RemoteAuthenticationTimeout"] = $"{provider.Value.RemoteAuthenticationTimeout}";
                    // Lowercased so the value reads "true" or "false" rather than the "True" or
                    // "False" that bool formatting produces.
                    _environmentVariables[$"{root_provider}:SaveTokens"] = $"{provider.Value.SaveTokens}".ToLower();

                    // Scopes is read without a null check. Each scope gets an indexed key, so two
                    // scopes produce ":Scopes:0" and ":Scopes:1".
                    for (var i = 0; i < provider.Value.Scopes.Count; i++)
                    {
                        _environmentVariables[$"Authentication:OAuth:{provider.Key}:Scopes:{i}"] = provider.Value.Scopes[i];
                    }
                    if (provider.Value.ClaimMappings != null)
                    {
                        _environmentVariables[$"{root_provider}:ClaimMappings:Id"] = provider.Value.ClaimMappings.Id;
                        _environmentVariables[$"{root_provider}:ClaimMappings:Name"] = provider.Value.ClaimMappings.Name;
                        _environmentVariables[$"{root_provider}:ClaimMappings:Email"] = provider.Value.ClaimMappings.Email;
                        _environmentVariables[$"{root_provider}:ClaimMappings:Surname"] = provider.Value.ClaimMappings.Surname;
                        _environmentVariables[$"{root_provider}:ClaimMappings:GivenName"] = provider.Value.ClaimMappings.GivenName;
                        _environmentVariables[$"{root_provider}:ClaimMappings:MobilePhone"] = provider.Value.ClaimMappings.MobilePhone;
                        _environmentVariables[$"{root_provider}:ClaimMappings:Avatar"] = provider.Value.ClaimMappings.Avatar;
                    }
                }
            }
            // Every authorized URL is registered under the first client slot with the fixed id
            // "http-portal", indexed from 0.
            if (AuthorizedWebApplicationUrls != null && AuthorizedWebApplicationUrls.Any())
            {
                _environmentVariables["ClientSettings:0:ClientId"] = "http-portal";
                for (var i = 0; i < AuthorizedWebApplicationUrls.Count; i++)
                {
                    _environmentVariables[$"ClientSettings:0:AllowedUris:{i}"] = AuthorizedWebApplicationUrls[i];
                }
            }

            var globalSettings = ((SystemConfig)root).GlobalSettings;
            // HTTPS is required when either the global setting or this service's own flag is true;
            // a null counts as false.
            _environmentVariables["RequireHttps"] = globalSettings.RequireHttps == true || RequireHttps == true ? "true" : "false";
            // A null ShowSysConfig or EnableSwagger stores null; otherwise the stored value is
            // "True" or "False".
            _environmentVariables["ShowSysConfig"] = ShowSysConfig?.ToString();
            _environmentVariables["EnableSwagger"] = EnableSwagger?.ToString();

            _environmentVariables["CORS:AllowOrigins"] = Cors.AllowOrigins;
        }
    }
}
