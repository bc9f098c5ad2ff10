/*
 * Models the portal service's entry in the version 3.0 configuration and converts it three ways.
 * MigrateFromPrevious copies a V20.Portal into this shape. Simplize and NeedSerialize compare each
 * setting with its default so that only changed values get written. MakeEnvironments flattens the
 * settings into colon-separated keys in the inherited _environmentVariables map. The cookie,
 * external authentication and backend sections are nested node types handled through the same
 * calls. MakeEnvironments casts the root to SystemConfig to borrow the server's port and the
 * global HTTPS flag, so it needs a root of that type with a server entry.
 */
using ConfigMigration.Configuration.V20;
using ExtendedXmlSerialization.ContentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;


namespace ConfigMigration.Configuration.V30
{
    public class Portal : Service
    {
        /// <summary>
        /// Each Default* constant does two jobs: it is the property's initial value and the
        /// baseline that Simplize and NeedSerialize compare against. Editing one changes which
        /// saved values count as customised.
        /// </summary>
        private const string DefaultName = "Portal";

        private const string DefaultUrls = "http://*:51980";

        private const string DefaultWorkingDirectory = "Portal";

        private const string DefaultAssembly = "Belrovan.Portal.dll";

        private const bool DefaultUseEmbeddedIdentityService = true;

        private const string DefaultStorageProvider = "Postgres";

        private const string DefaultConnectionString = "Host=localhost;Port=5444;UserName=cyravex-enterprise;Password=<db-password>;Database=wynis;";

        private const bool DefaultShowSysConfig = true;

        [DefaultValue(DefaultName)]
        public override string Name { get; set; } = DefaultName;

        [DefaultValue("")]
        public override string Urls { get; set; } = DefaultUrls;

        [DefaultValue(DefaultWorkingDirectory)]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;

        [DefaultValue(DefaultAssembly)]
        public override string Assembly { get; set; } = DefaultAssembly;

        /// <summary>
        /// The default is a single dependency on the server; DependsOnNeedSerialize treats exactly
        /// that one-entry list as the default.
        /// </summary>
        public override List<string> DependsOn { get; set; } = new List<string> { "Server" };

        /// <summary>
        /// Nullable so that Simplize can set it to null when it holds the default false.
        /// </summary>
        [DefaultValue(false)]
        public bool? RequireHttps { get; set; } = false;

        [DefaultValue(DefaultUseEmbeddedIdentityService)]
        public bool? UseEmbeddedIdentityService { get; set; } = DefaultUseEmbeddedIdentityService;

        /// <summary>
        /// MakeEnvironments emits these as the allowed URIs of a single client entry at index 0.
        /// </summary>
        public List<string> AuthorizedWebApplicationUrls { get; set; } = new List<string> { "http://localhost:51980" };

        /// <summary>
        /// Has no initializer, so it may be null; Simplize, NeedSerialize and MakeEnvironments all
        /// check for null before using it.
        /// </summary>
        public ExternalAuthentication Authentication { get; set; }

        public CookieOptions Cookie { get; set; } = new CookieOptions();

        /// <summary>
        /// Simplize, NeedSerialize and MakeEnvironments use Backend without a null check, so it
        /// must stay non-null. Cookie is also used unchecked in MakeEnvironments.
        /// </summary>
        public Backend Backend { get; set; } = new Backend();

        [DefaultValue(DefaultStorageProvider)]
        public string StorageProvider { get; set; } = DefaultStorageProvider;

        [DefaultValue(DefaultConnectionString)]
        public string ConnectionString { get; set; } = DefaultConnectionString;

        [DefaultValue(DefaultShowSysConfig)]
        public bool? ShowSysConfig { get; set; } = DefaultShowSysConfig;

        /// <summary>
        /// Returns false only for a list of exactly one entry equal to "Server", ignoring case, so
        /// ["server"] counts as default. A null list, an empty list, or ["Server", "X"] (count 2)
        /// all count as changed.
        /// </summary>
        protected override bool DependsOnNeedSerialize()
        {
            return DependsOn == null || DependsOn.Count != 1 || !string.Equals(DependsOn[0], "Server", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns true when at least one entry is non-empty; a null list, or a list of only empty
        /// strings, counts as nothing to write. It does not compare against the initial one-entry
        /// list, so that list also needs serializing.
        /// </summary>
        private bool AuthorizedUrlsNeedSerialize()
        {
            return AuthorizedWebApplicationUrls?.Any(u => !string.IsNullOrEmpty(u)) ?? false;
        }

        /// <summary>
        /// Builds a fresh Portal in which every setting equal to its default is nulled so the
        /// serializer can omit it. The current instance is left unchanged. The assignments after
        /// FillObject decide the final value of each property they set.
        /// </summary>
        public override IConfigNode Simplize(IConfigNode root)
        {
            var newNode = new Portal();
            FillObject(root, newNode);
            newNode.Name = string.Equals(Name, DefaultName) ? null : Name;
            newNode.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : WorkingDirectory;
            newNode.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;
            // When the list is kept, empty entries are dropped; a default list becomes null.
            newNode.DependsOn = DependsOnNeedSerialize() ? DependsOn?.Where(d => !string.IsNullOrEmpty(d)).Select(d => d).ToList() : null;
            // For nullable bools, null == true is false, so a null value passes through as null.
            // The same holds for ShowSysConfig below.
            newNode.UseEmbeddedIdentityService = UseEmbeddedIdentityService == DefaultUseEmbeddedIdentityService ? null : UseEmbeddedIdentityService;
            // false becomes null, true stays true, and null stays null.
            newNode.RequireHttps = RequireHttps == false ? null : RequireHttps;
            newNode.StorageProvider = string.Equals(StorageProvider, DefaultStorageProvider) ? null : StorageProvider;
            newNode.ConnectionString = string.Equals(ConnectionString, DefaultConnectionString) ? null : ConnectionString;
            newNode.ShowSysConfig = ShowSysConfig == DefaultShowSysConfig ? null : ShowSysConfig;
            newNode.AuthorizedWebApplicationUrls = AuthorizedUrlsNeedSerialize() ?
                AuthorizedWebApplicationUrls.Where(u => !string.IsNullOrEmpty(u)).Select(u => u).ToList() : null;
            // The == true comparison also covers a null section, which ends up null. A section is
            // simplified only when it reports a change.
            newNode.Cookie = Cookie?.NeedSerialize(root) == true ? (CookieOptions)Cookie?.Simplize(root) : null;
            newNode.Authentication = Authentication?.NeedSerialize(root) == true ? (ExternalAuthentication)Authentication?.Simplize(root) : null;
            newNode.Backend = Backend.NeedSerialize(root) ? (Backend)Backend.Simplize(root) : null;
            return newNode;
        }

        /// <summary>
        /// Copies every portal setting from a V20.Portal onto this instance and returns this. For a
        /// null previous node it returns null and changes nothing. Any other node type makes the
        /// cast throw InvalidCastException. Values are copied as they are, nulls included, so a
        /// value missing from the old file replaces the initializer's default.
        /// </summary>
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode != null)
            {
                // Runs the shared Service migration first; its return value is ignored, and the
                // portal-specific assignments below follow it.
                base.MigrateFromPrevious(prevNode, root);
                var oldNode = (V20.Portal)prevNode;
                Name = oldNode.Name;
                WorkingDirectory = oldNode.WorkingDirectory;
                Assembly = oldNode.Assembly;
                // Empty dependency names are dropped; a null old list stays null.
                DependsOn = oldNode.DependsOn?.Where(d => !string.IsNullOrEmpty(d)).ToList();
                UseEmbeddedIdentityService = oldNode.UseEmbeddedIdentityService;
                RequireHttps = oldNode.RequireHttps;
                StorageProvider = oldNode.StorageProvider;
                ConnectionString = oldNode.ConnectionString;
                ShowSysConfig = oldNode.ShowSysConfig;
                AuthorizedWebApplicationUrls = oldNode.AuthorizedWebApplicationUrls?.Where(u => !string.IsNullOrEmpty(u)).ToList();
                // Each nested section is migrated into a new instance instead of the current one.
                // The cast assumes that the call returns that section's type.
                Cookie = (CookieOptions)new CookieOptions().MigrateFromPrevious(oldNode.Cookie, root);

                Authentication = (ExternalAuthentication)new ExternalAuthentication().MigrateFromPrevious(oldNode.Authentication, root);
                Backend = (Backend)new Backend().MigrateFromPrevious(oldNode.Backend, root);
                return this;
            }

            return null;
        }

        /// <summary>
        /// Checks run left to right and stop at the first true. Urls counts as changed whenever it
        /// is non-empty, not when it differs from DefaultUrls.
        /// </summary>
        public override bool NeedSerialize(IConfigNode root) => base.NeedSerialize(root) ||
                                                                !string.Equals(Name, DefaultName) ||
                                                                !string.IsNullOrEmpty(Urls) ||
                                                                !string.Equals(WorkingDirectory, DefaultWorkingDirectory) ||
                                                                !string.Equals(Assembly, DefaultAssembly) ||
                                                                UseEmbeddedIdentityService != DefaultUseEmbeddedIdentityService ||
                                                                RequireHttps != false ||
                                                                !string.Equals(StorageProvider, DefaultStorageProvider) ||
                                                                !string.Equals(ConnectionString, DefaultConnectionString) ||
                                                                DependsOnNeedSerialize() ||
                                                                AuthorizedUrlsNeedSerialize() ||
                                                                Cookie?.NeedSerialize(root) == true ||
                                                                Authentication?.NeedSerialize(root) == true ||
                                                                Backend.NeedSerialize(root);

        /// <summary>
        /// Adds portal keys after the base class has filled its own, so a key written here replaces
        /// a base key with the same name.
        /// </summary>
        protected override void MakeEnvironments(IConfigNode root)
        {
            base.MakeEnvironments(root);

            _environmentVariables["ConnectionStrings:DefaultProvider"] = StorageProvider;
            _environmentVariables["ConnectionStrings:DefaultConnection"] = ConnectionString;
            var port = ((SystemConfig )root).Services.Server.Urls.Split(',')[0].Split(':')[2];
            _environmentVariables["Backend:Host"] = Backend.Host;
            // If no backend port is set, the server's port is used instead. port is already a
            // string, so ToString returns it unchanged.
            _environmentVariables["Backend:Port"] = string.IsNullOrEmpty(Backend.Port) ? port.ToString() : Backend.Port;
            _environmentVariables["Cookie:SameSite"] = Cookie.SameSite;
            // ShareCookie is a nullable bool, so this writes "True", "False", or an empty string
            // when it is null.
            _environmentVariables["Cookie:ShareCookie"] = Cookie.ShareCookie.ToString();
            // The cookie name, domain and data protection key are written only when sharing is
            // switched on.
            if (Cookie.ShareCookie != null && (bool)Cookie.ShareCookie)
            {
                _environmentVariables["Cookie:CookieName"] = Cookie.CookieName;
                _environmentVariables["Cookie:CookieDomain"] = Cookie.CookieDomain;
                _environmentVariables["Cookie:DataProtectionKey"] = Cookie.DataProtectionKey;
            }
            _environmentVariables["UseEmbeddedIdentityService"] = UseEmbeddedIdentityService.ToString();
            // Writes one block of keys per OAuth entry, named by the dictionary key; an entry
            // keyed X gives keys such as Authentication:OAuth:X:ClientId.
            if (Authentication != null && Authentication.OAuth != null && Authentication.OAuth.Any())
            {
                foreach (var auth in Authentication.OAuth)
                {
                    _environmentVariables["Authentication:OAuth:" + auth.Key + ":DisplayName"] = auth.Value.DisplayName;
                    _environmentVariables["Authentication:OAuth:" + auth.Key + ":ClientId"] = auth.Value.ClientId;
                    _environmentVariables["Authentication:OAuth:" + auth.Key + ":ClientSecret"] = auth.Value.ClientSecret;
                    _environmentVariables["Authentication:OAuth:" + auth.Key + ":AuthorizationEndpoint"] = auth.Value.AuthorizationEndpoint;
                    _environmentVariables["Authentication:OAuth:" + auth.Key + ":TokenEndpoint"] = auth.Value.TokenEndpoint;
                    _environmentVariables["Authentication:OAuth:" + auth.Key + ":UserInformationEndpoint"] = auth.Value.UserInformationEndpoint;
                    _environmentVariables["Authentication:OAuth:" + auth.Key + ":CallbackPath"] = auth.Value.CallbackPath;
                    _environmentVariables["Authentication:OAuth:" + auth.Key + ":RemoteAuthenticationTimeout"] = auth.Value.RemoteAuthenticationTimeout.ToString();
                    // Lower-cased, so a bool gives "true"/"false", unlike
                    // UseEmbeddedIdentityService, which is written as "True"/"False".
                    _environmentVariables["Authentication:OAuth:" + auth.Key + ":SaveTokens"] = auth.Value.SaveTokens.ToString().ToLower();
                    // Scopes must be non-null here, unlike ClaimMappings, which is checked below.
                    // A list of two scopes gives keys ending Scopes:0 and Scopes:1.
                    for(int i = 0; i < auth.Value.Scopes.Count; i++)
                    {
                        _environmentVariables[string.Format("Authentication:OAuth:{0}:Scopes:{1}", auth.Key, i)] = auth.Value.Scopes[i];
                    }
                    if(auth.Value.ClaimMappings != null)
                    {
                        _environmentVariables["Authentication:OAuth:" + auth.Key + ":ClaimMappings:Id"] = auth.Value.ClaimMappings.Id;
                        _environmentVariables["Authentication:OAuth:" + auth.Key + ":ClaimMappings:Name"] = auth.Value.ClaimMappings.Name;
                        _environmentVariables["Authentication:OAuth:" + auth.Key + ":ClaimMappings:Email"] = auth.Value.ClaimMappings.Email;
                        _environmentVariables["Authentication:OAuth:" + auth.Key + ":ClaimMappings:Surname"] = auth.Value.ClaimMappings.Surname;
                        _environmentVariables["Authentication:OAuth:" + auth.Key + ":ClaimMappings:GivenName"] = auth.Value.ClaimMappings.GivenName;
                        _environmentVariables["Authentication:OAuth:" + auth.Key + ":ClaimMappings:MobilePhone"] = auth.Value.ClaimMappings.MobilePhone;
                        _environmentVariables["Authentication:OAuth:" + auth.Key + ":ClaimMappings:Avatar"] = auth.Value.ClaimMappings.Avatar;
                    }
                }
            }
            // All URLs go under one client with the fixed id "http-portal", indexed 0 to n-1.
            // Empty strings are kept here, although Simplize drops them.
            if (AuthorizedWebApplicationUrls != null && AuthorizedWebApplicationUrls.Any())
            {
                _environmentVariables["ClientSettings:0:ClientId"] = "http-portal";
                for (int i = 0; i < AuthorizedWebApplicationUrls.Count; i++)
                {
                    _environmentVariables[string.Format("ClientSettings:0:AllowedUris:{0}", i)] = AuthorizedWebApplicationUrls[i];
                }
            }
            GlobalSettings backend = ((SystemConfig) root).GlobalSettings;
            // The result is "true" when either the global setting or this service's setting is
            // true; a null counts as false.
            _environmentVariables["RequireHttps"] = (backend.RequireHttps == true || RequireHttps == true) ? "true" : "false";
            _environmentVariables["ShowSysConfig"] = ShowSysConfig.ToString();
        }
    }
}
