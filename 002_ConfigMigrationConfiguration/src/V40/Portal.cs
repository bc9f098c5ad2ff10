/*
 * Holds the V40 portal service settings and converts them three ways. MigrateFromPrevious copies a
 * V32.Portal into this node. NeedSerialize and Simplize compare each setting with its default so
 * that only changed values are kept. MakeEnvironments flattens the settings into colon-separated
 * environment variable keys. The nested nodes (identity server, cookie, authentication, backend,
 * CORS) run the same migrate, check and simplify calls on themselves, and this class decides when
 * to call them. MakeEnvironments casts root to SystemConfig to read the server's port, so root
 * must be that type when it runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using YamlDotNet.Serialization;

namespace ConfigMigration.Configuration.V40
{
    public class Portal : Service
    {
        /// <summary>
        /// Each Default constant is the starting value of a setting and the value Simplize and
        /// NeedSerialize compare against; a setting equal to its constant counts as unchanged.
        /// </summary>
        internal const string DefaultName = "Portal";
        /// <summary>
        /// Only seeds Urls. No check compares against it, so NeedSerialize treats any non-empty
        /// Urls as a change.
        /// </summary>
        private const string DefaultUrls = "http://*:51980";
        private const string DefaultWorkingDirectory = "Portal";
        private const string DefaultAssembly = "Belrovan.Portal.dll";
        private const bool DefaultRequireHttps = false;
        private const bool DefaultShowSysConfig = true;
        private const bool DefaultEnableSwagger = true;

        public ExternalAuthentication Authentication { get; set; }

        /// <summary>
        /// Returns false only for a list with exactly one entry equal to "Server", ignoring case.
        /// For example, ["server"] gives false, while ["Server","Db"], an empty list or null give
        /// true.
        /// </summary>
        protected override bool DependsOnNeedSerialize()
        {
            return DependsOn == null //
                   || DependsOn.Count != 1 || !string.Equals(DependsOn[0], "Server", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True when the list has at least one non-empty entry; null or all-empty lists give false.
        /// </summary>
        private bool AuthorizedUrlsNeedSerialize()
        {
            return AuthorizedWebApplicationUrls != null
                ? AuthorizedWebApplicationUrls.Any(u => !string.IsNullOrEmpty(u))
                : false;
        }

        /// <summary>
        /// Builds a fresh Portal in which every setting equal to its default is set to null, so
        /// only non-default values carry data; nested nodes are simplified only when their own
        /// NeedSerialize says so.
        /// </summary>
        public override IConfigNode Simplize(IConfigNode root)
        {
            Portal wrapper = new Portal();

            base.FillObject(root, wrapper);

            // The comparison is ordinal and case-sensitive, so "portal" counts as a custom name
            // and is kept.
            wrapper.Name = string.Equals(Name, DefaultName) ? null : Name;
            wrapper.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory)
                ? null
                : WorkingDirectory;
            wrapper.Assembly = string.Equals(Assembly, DefaultAssembly)
                ? null
                : Assembly;

            // Empty entries are dropped from the copy; a single "Server" entry becomes null.
            wrapper.DependsOn = DependsOnNeedSerialize() ? DependsOn?.Where(d => !string.IsNullOrEmpty(d)).ToList() : null;
            // Trace: false becomes null, true stays true, and null stays null, because null !=
            // false.
            wrapper.RequireHttps = RequireHttps != false ? RequireHttps : (bool?)null;

            // Unlike the other nested nodes, the identity server is simplified with this Portal as
            // its argument rather than root.
            wrapper.IdentityServer = IdentityServer != null && IdentityServer.NeedSerialize(root)
                ? IdentityServer.Simplize(this) as IdentityServerNode
                : null;

            // Trace: true becomes null, false stays false, and null stays null; EnableSwagger
            // follows the same rule.
            wrapper.ShowSysConfig = ShowSysConfig != true ? ShowSysConfig : null;
            wrapper.EnableSwagger = EnableSwagger != true ? EnableSwagger : null;

            wrapper.AuthorizedWebApplicationUrls = AuthorizedUrlsNeedSerialize()
                ? AuthorizedWebApplicationUrls?.Where(u => !string.IsNullOrEmpty(u)).Select(u => u).ToList()
                : null;

            wrapper.Cookie = Cookie != null && Cookie.NeedSerialize(root)
                ? Cookie?.Simplize(root) as CookieOptions
                : null;

            wrapper.Authentication = (Authentication != null && Authentication.NeedSerialize(root))
                ? Authentication?.Simplize(root) as ExternalAuthentication
                : null;

            // Backend, Cors and ApplicationInsights are dereferenced without a null check here, so
            // they must be set when Simplize runs.
            wrapper.Backend = Backend.NeedSerialize(root)
                ? Backend.Simplize(root) as Backend
                : null;

            wrapper.Cors = Cors.NeedSerialize(root)
                ? Cors.Simplize(root) as Cors
                : null;

            wrapper.ApplicationInsights = ApplicationInsights.NeedSerialize(root)
                ? ApplicationInsights.Simplize(root) as ApplicationInsights
                : null;

            return wrapper;
        }

        /// <summary>
        /// Base fields are migrated first, then the V32 values are copied field by field.
        /// </summary>
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode != null)
            {
                base.MigrateFromPrevious(prevNode, root);

                // A prevNode of any other type throws InvalidCastException here.
                V32.Portal prevCast = (V32.Portal)prevNode;

                Name = prevCast.Name;
                Urls = prevCast.Urls;
                WorkingDirectory = prevCast.WorkingDirectory;
                Assembly = prevCast.Assembly;
                // Empty strings are filtered out when copying, and a null list stays null.
                DependsOn = prevCast.DependsOn?.Where(d => !string.IsNullOrEmpty(d)).ToList();
                RequireHttps = prevCast.RequireHttps;
                // The identity server is built from the whole previous portal, not from one
                // sub-node.
                IdentityServer = new IdentityServerNode().MigrateFromPrevious(prevCast, root) as IdentityServerNode;
                ShowSysConfig = prevCast.ShowSysConfig;
                AuthorizedWebApplicationUrls = prevCast.AuthorizedWebApplicationUrls?.Where(u => !string.IsNullOrEmpty(u)).ToList();
                // Each nested node migrates from the matching V32 sub-node and may return null,
                // which leaves that property null.
                Cookie = new CookieOptions().MigrateFromPrevious(prevCast.Cookie, root) as CookieOptions;
                Authentication = new ExternalAuthentication().MigrateFromPrevious(prevCast.Authentication, root) as ExternalAuthentication;
                Backend = new Backend().MigrateFromPrevious(prevCast.Backend, root) as Backend;
                Cors = new Cors().MigrateFromPrevious(prevCast.Cors, root) as Cors;

                // EnableSwagger and ApplicationInsights are not copied, so they keep the values
                // this instance already had.
                return this;
            }

            // A null previous node yields null instead of a default portal.
            return null;
        }

        /// <summary>
        /// The conditions are checked in order and the first true one decides. Because the default
        /// Urls is non-empty, an untouched portal still returns true.
        /// </summary>
        public override bool NeedSerialize(IConfigNode root)
        {
            if (base.NeedSerialize(root) ||
                !string.Equals(Name, DefaultName) ||
                !string.IsNullOrEmpty(Urls) ||
                !string.Equals(WorkingDirectory, DefaultWorkingDirectory) ||
                !string.Equals(Assembly, DefaultAssembly) ||
                RequireHttps != false ||
                IdentityServer.NeedSerialize(root) ||
                DependsOnNeedSerialize() ||
                AuthorizedUrlsNeedSerialize() ||
                (Cookie != null && Cookie.NeedSerialize(root)) ||
                (Authentication != null && Authentication.NeedSerialize(root)) ||
                Backend.NeedSerialize(root) ||
                Cors.NeedSerialize(root))
            {
                return true;
            }

            return false;
        }

        protected override void MakeEnvironments(IConfigNode root)
        {
            // The base runs first, so any key it sets that is also set below gets replaced by the
            // later value.
            base.MakeEnvironments(root);

            _environmentVariables["IdentityServer:Provider"] = IdentityServer?.Provider;
            _environmentVariables["IdentityServer:StorageType"] = IdentityServer?.StorageType;
            _environmentVariables["IdentityServer:ConnectionString"] = IdentityServer?.ConnectionString;

            // "51981" is the fallback port used when root has no server entry.
            string portalPort = string.Empty;
            portalPort = 51981.ToString();

            Server serverConfig = ((SystemConfig)root).Services.Server;

            if (serverConfig != null)
            {
                portalPort = serverConfig.Urls.Split(',')[0].Split(':')[2];
            }

            _environmentVariables["Backend:Host"] = Backend.Host;
            // An explicit backend port wins; otherwise the backend is pointed at the server's
            // port.
            _environmentVariables["Backend:Port"] = Backend.Port != null ? Backend.Port.Value.ToString() : portalPort;

            _environmentVariables["Cookie:SameSite"] = Cookie?.SameSite;
            // The preset "false" stays unless sharing is on; the other cookie keys are written
            // only in that case.
            _environmentVariables["Cookie:ShareCookie"] = "false";

            if (Cookie?.ShareCookie == true)
            {
                _environmentVariables["Cookie:ShareCookie"] = "true";
                _environmentVariables["Cookie:CookieName"] = Cookie.CookieName;
                // An empty or "localhost" domain (ignoring case) is written as null.
                _environmentVariables["Cookie:CookieDomain"] = string.IsNullOrEmpty(Cookie.CookieDomain) || string.Equals(Cookie.CookieDomain, "localhost", StringComparison.OrdinalIgnoreCase) ? null : Cookie.CookieDomain;
                _environmentVariables["Cookie:DataProtectionKey"] = Cookie.DataProtectionKey;
                _environmentVariables["Cookie:Secure"] = Cookie.Secure != null && Cookie.Secure.Value ? "true" : "false";
            }

            // OAuth Authentication
            if (Authentication != null && Authentication.OAuth != null && Authentication.OAuth.Any())
            {
                foreach (var authProvider in Authentication.OAuth)
                {
                    // Each OAuth provider gets its own key prefix built from its dictionary key.
                    _environmentVariables[$"Authentication:OAuth:{authProvider.Key}:DisplayName"] = authProvider.Value.DisplayName;
                    _environmentVariables[$"Authentication:OAuth:{authProvider.Key}:ClientId"] = authProvider.Value.ClientId;
                    _environmentVariables[$"Authentication:OAuth:{authProvider.Key}:ClientSecret"] = authProvider.Value.ClientSecret;
                    _environmentVariables[$"Authentication:OAuth:{authProvider.Key}:AuthorizationEndpoint"] = authProvider.Value.AuthorizationEndpoint;
                    _environmentVariables[$"Authentication:OAuth:{authProvider.Key}:TokenEndpoint"] = authProvider.Value.TokenEndpoint;
                    _environmentVariables[$"Authentication:OAuth:{authProvider.Key}:UserInformationEndpoint"] = authProvider.Value.UserInformationEndpoint;
                    _environmentVariables[$"Authentication:OAuth:{authProvider.Key}:CallbackPath"] = authProvider.Value.CallbackPath;
                    _environmentVariables[$"Authentication:OAuth:{authProvider.Key}:RemoteAuthenticationTimeout"] = authProvider.Value.RemoteAuthenticationTimeout.ToString();
                    // Lowercased so the value is "true" or "false" rather than "True" or "False".
                    _environmentVariables[$"Authentication:OAuth:{authProvider.Key}:SaveTokens"] = authProvider.Value.SaveTokens.ToString().ToLower();

                    // Scopes become indexed keys from 0 upward; Scopes must not be null.
                    for (int i = 0; i < authProvider.Value.Scopes.Count; i++)
                    {
                        _environmentVariables[$"Authentication:OAuth:{authProvider.Key}:Scopes:{i}"] = authProvider.Value.Scopes[i];
                    }

                    // Claim mapping keys are written only when the provider has mappings.
                    if (authProvider.Value.ClaimMappings != null)
                    {
                        _environmentVariables[$"Authentication:OAuth:{authProvider.Key}:ClaimMappings:Id"] = authProvider.Value.ClaimMappings.Id;
                        _environmentVariables[$"Authentication:OAuth:{authProvider.Key}:ClaimMappings:Name"] = authProvider.Value.ClaimMappings.Name;
                        _environmentVariables[$"Authentication:OAuth:{authProvider.Key}:ClaimMappings:Email"] = authProvider.Value.ClaimMappings.Email;
                        _environmentVariables[$"Authentication:OAuth:{authProvider.Key}:ClaimMappings:Surname"] = authProvider.Value.ClaimMappings.Surname;
                        _environmentVariables[$"Authentication:OAuth:{authProvider.Key}:ClaimMappings:GivenName"] = authProvider.Value.ClaimMappings.GivenName;
                        _environmentVariables[$"Authentication:OAuth:{authProvider.Key}:ClaimMappings:MobilePhone"] = authProvider.Value.ClaimMappings.MobilePhone;
                        _environmentVariables[$"Authentication:OAuth:{authProvider.Key}:ClaimMappings:Avatar"] = authProvider.Value.ClaimMappings.Avatar;
                    }
                }
            }

            if (AuthorizedWebApplicationUrls != null && AuthorizedWebApplicationUrls.Any())
            {
                // The authorized URLs become entry 0 of ClientSettings under a fixed client id,
                // with one AllowedUris key per list item, including empty ones.
                _environmentVariables["ClientSettings:0:ClientId"] = "http-portal";
                for (int i = 0; i < AuthorizedWebApplicationUrls.Count; i++)
                {
                    _environmentVariables[$"ClientSettings:0:AllowedUris:{i}"] = AuthorizedWebApplicationUrls[i];
                }
            }

            // Null is written as "false".
            _environmentVariables["RequireHttps"] = (RequireHttps != null && RequireHttps.Value) ? "true" : "false";
            // bool.ToString gives "True" or "False", capitalized, unlike SaveTokens; null writes a
            // null value.
            _environmentVariables["ShowSysConfig"] = ShowSysConfig.HasValue ? ShowSysConfig.Value.ToString() : null;
            _environmentVariables["EnableSwagger"] = EnableSwagger.HasValue ? EnableSwagger.Value.ToString() : null;

            if (this.Cors != null)
            {
                // Origins are joined with semicolons; for example, ["a","b"] becomes "a;b", and an
                // empty list writes null.
                _environmentVariables["CORS:AllowOrigins"] = this.Cors.AllowedOrigins != null && this.Cors.AllowedOrigins.Any()
                    ? string.Join(";", this.Cors.AllowedOrigins)
                    : null;

                _environmentVariables["CORS:ExposedHeaders"] = this.Cors.ExposedHeaders != null && this.Cors.ExposedHeaders.Any()
                    ? string.Join(";", this.Cors.ExposedHeaders)
                    : null;
            }

            // ApplicationInsights is read without a null check, so it must be set here.
            _environmentVariables["ApplicationInsights:UseApplicationInsights"] = this.ApplicationInsights.UseApplicationInsights ? "true" : "false";
            _environmentVariables["ApplicationInsights:InstrumentationKey"] = this.ApplicationInsights.InstrumentationKey;
        }

        #region Members

        [DefaultValue(DefaultName)]
        public override string Name { get; set; } = DefaultName;

        /// <summary>
        /// The attribute declares an empty default while the initializer uses DefaultUrls;
        /// NeedSerialize tests for emptiness, not for either value.
        /// </summary>
        [DefaultValue("")]
        public override string Urls { get; set; } = DefaultUrls;

        [DefaultValue(DefaultWorkingDirectory)]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;

        [DefaultValue(DefaultAssembly)]
        public override string Assembly { get; set; } = DefaultAssembly;

        /// <summary>
        /// This default is exactly the one case where DependsOnNeedSerialize returns false.
        /// </summary>
        public override List<string> DependsOn { get; set; } = new List<string> { "Server" };

        [DefaultValue(DefaultRequireHttps)]
        public bool? RequireHttps { get; set; } = DefaultRequireHttps;

        /// <summary>
        /// Because this default entry is non-empty, AuthorizedUrlsNeedSerialize is true for a new
        /// portal.
        /// </summary>
        public List<string> AuthorizedWebApplicationUrls { get; set; } = new List<string> { "http://localhost:51980" };

        public CookieOptions Cookie { get; set; } = new CookieOptions();

        public Backend Backend { get; set; } = new Backend();

        public IdentityServerNode IdentityServer { get; set; } = new IdentityServerNode();

        /// <summary>
        /// If true service accepts requests show system config page.
        /// </summary>
        [DefaultValue(DefaultShowSysConfig)]
        public bool? ShowSysConfig { get; set; } = DefaultShowSysConfig;

        [DefaultValue(DefaultEnableSwagger)]
        public bool? EnableSwagger { get; set; } = DefaultEnableSwagger;

        public Cors Cors { get; set; } = new Cors();

        public ApplicationInsights ApplicationInsights { get; set; } = new ApplicationInsights();

        #endregion
    }
}
