/*
 * Describes the MemoryDB service, a Java process launched through the base Service class with its
 * own port, credentials, server URL and log settings. MigrateFromPrevious creates it only when the
 * V50 services include a Server, and derives ServerUrl from the portal settings. Simplize and
 * NeedSerialize compare each field with its built-in default. MakeEnvironments adds the variables
 * the Java process reads, under dotted keys, on top of those the base class builds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ConfigMigration.Configuration.V51
{
    public class MemoryDBService : Service
    {
        internal const string DefaultName = "MemoryDB Service";
        internal const string DefaultUrls = "http://localhost:51987";
        internal const string DefaultWorkingDirectory = "MemoryDBService";
        internal const string DefaultAssembly = "";
        internal const string DefaultDisplayName = "memorydb-service";

        public const int DefaultPort = 51987;
        private const string DefaultAuthUserName = "java_service";
        private const string DefaultAuthPassword = "JAVA_SERVICE_PASSWORD_PLACEHOLDER";
        private const string DefaultUserName = "worker";
        private const string DefaultPassword = "WORKER_PASSWORD_PLACEHOLDER";
        internal const string DefaultScope = "server_portal";
        private const string DefaultLogPath = "../logs/memorydb_service";
        private const string DefaultCommand = "../jre/bin/java";
        private const string DefaultArguments = "-jar ./belrovan-memorydb-service.jar";
        private const string DefaultServerUrl = "http://localhost:51980";

        [DefaultValue(DefaultName)] public override string Name { get; set; } = DefaultName;
        [DefaultValue(DefaultUrls)] public override string Urls { get; set; } = DefaultUrls;

        [DefaultValue(DefaultScope)] public string Scope { get; set; } = DefaultScope;

        [DefaultValue(DefaultWorkingDirectory)]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;

        [DefaultValue(DefaultAssembly)]
        public override string Assembly { get; set; } = DefaultAssembly;

        [DefaultValue(DefaultDisplayName)]
        public string DisplayName { get; set; } = DefaultDisplayName;

        /// <summary>
        /// Starts empty, and DependsOnNeedSerialize treats anything other than a single Server
        /// entry as changed, so this empty list is written out unless it is replaced.
        /// </summary>
        public override List<string> DependsOn { get; set; } = new List<string>();

        [DefaultValue(DefaultPort)]
        public int? Port { get; set; } = DefaultPort;

        [DefaultValue("worker")]
        public string UserName { get; set; } = "worker";

        [DefaultValue("WORKER_PASSWORD_PLACEHOLDER")]
        public string UserPassword { get; set; } = "WORKER_PASSWORD_PLACEHOLDER";

        [DefaultValue("java_service")]
        public string AuthUserName { get; set; } = "java_service";

        [DefaultValue("JAVA_SERVICE_PASSWORD_PLACEHOLDER")]
        public string AuthPassword { get; set; } = "JAVA_SERVICE_PASSWORD_PLACEHOLDER";

        [DefaultValue(DefaultServerUrl)]
        public string ServerUrl { get; set; } = DefaultServerUrl;

        [DefaultValue("../logs/memorydb_service")]
        public string LogPath { get; set; } = DefaultLogPath;

        /// <summary>
        /// Command and Arguments belong to the base class, so their defaults are set here instead
        /// of by initializers.
        /// </summary>
        public MemoryDBService()
        {
            base.Command = DefaultCommand;
            base.Arguments = DefaultArguments;
        }

        protected override bool DependsOnNeedSerialize()
        {
            // The default is exactly one entry equal to Server in any letter case; null or an
            // empty list counts as changed.
            return DependsOn == null || 1 != DependsOn.Count || !string.Equals(DependsOn[0], "Server", StringComparison.OrdinalIgnoreCase);
        }

        public override IConfigNode Simplize(IConfigNode root)
        {
            var service = new MemoryDBService();
            // FillObject copies the base fields first, and the assignments below then replace
            // fields that match their defaults with null.
            base.FillObject(root, service);

            service.Name = string.Equals(Name, DefaultName) ? null : Name;
            // Urls is copied without being compared with DefaultUrls.
            service.Urls = Urls;
            service.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : WorkingDirectory;
            service.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;
            service.DisplayName = string.Equals(DisplayName, DefaultDisplayName) ? null : DisplayName;

            service.Disabled = Disabled == false ? null : Disabled;
            service.DependsOn = DependsOnNeedSerialize() ? DependsOn : null;
            service.Port = Port == DefaultPort ? null : Port;
            service.Scope = Scope == DefaultScope ? null : Scope;
            service.UserName = string.Equals(UserName, DefaultUserName) ? null : UserName;
            service.UserPassword = string.Equals(UserPassword, DefaultPassword) ? null : UserPassword;
            service.LogPath = LogPath == DefaultLogPath ? null : LogPath;
            service.Command = string.Equals(Command, DefaultCommand) ? null : Command;
            service.Arguments = string.Equals(Arguments, DefaultArguments) ? null : Arguments;
            service.AuthUserName = string.Equals(AuthUserName, DefaultAuthUserName) ? null : AuthUserName;
            service.AuthPassword = string.Equals(AuthPassword, DefaultAuthPassword) ? null : AuthPassword;
            service.ServerUrl = string.Equals(ServerUrl, DefaultServerUrl) ? null : ServerUrl;

            return service;
        }

        public override bool NeedSerialize(IConfigNode root)
        {
            // Every check must pass for the node to be skipped; any one difference, or
            // base.NeedSerialize returning true, gives true. Urls must be null or empty here, and
            // AuthUserName, AuthPassword, Command and Arguments are not checked.
            if (!base.NeedSerialize(root) &&
                 string.Equals(Name, DefaultName) &&
                 string.IsNullOrEmpty(Urls) &&
                 string.Equals(WorkingDirectory, DefaultWorkingDirectory) &&
                 string.Equals(Assembly, DefaultAssembly) &&
                 string.Equals(DisplayName, DefaultDisplayName) &&
                 Disabled == false &&
                 !DependsOnNeedSerialize() &&
                 Port == DefaultPort &&
                 Scope == DefaultScope &&
                 UserName == DefaultUserName &&
                 UserPassword == DefaultPassword &&
                 string.Equals(ServerUrl, DefaultServerUrl) &&
                 string.Equals(LogPath, DefaultLogPath))
            {
                return false;
            }

            return true;
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Needs a V50 Services node with a Server entry; otherwise it returns null and no
            // MemoryDB service is added.
            if (prevNode is V50.Services services && services.Server != null)
            {
                // Starts from a fresh default instance; values on this object are not carried
                // over. Without a portal, ServerUrl keeps its default.
                var memoryService = new MemoryDBService();

                var portal = services.Portal;
                if (portal != null)
                {
                    // With built-in HTTPS enabled on the portal, ServerUrl is set to a fixed local
                    // HTTP address instead of the portal's URL.
                    if (portal.BuiltInHttps != null && portal.BuiltInHttps.EnableBuiltInHttps.HasValue && portal.BuiltInHttps.EnableBuiltInHttps.Value)
                    {
                        var crackedServerRestApiUrl = "http://localhost:51910";
                        memoryService.ServerUrl = crackedServerRestApiUrl;
                    }
                    else
                    {
                        // Wildcard hosts become localhost so the URL parses; a null Urls value
                        // throws here.
                        var portalUri = new Uri(portal.Urls.Replace("*", "localhost"));
                        memoryService.ServerUrl = portalUri.ToString().TrimEnd('/');
                    }
                }

                return memoryService;
            }
            return null;
        }

        protected override void MakeEnvironments(IConfigNode root)
        {
            // Base variables are built first, because identityServer.url below reads the
            // IdentityServer:Url entry, which must already be present.
            base.MakeEnvironments(root);

            // compatible with env configs from docker
            _environmentVariables["port"] = Port.ToString();
            _environmentVariables["authorization.username"] = AuthUserName;
            _environmentVariables["authorization.password"] = AuthPassword;
            _environmentVariables["server.url"] = ServerUrl;
            _environmentVariables["server.username"] = UserName;
            _environmentVariables["server.password"] = UserPassword;
            _environmentVariables["server.scope"] = Scope;
            _environmentVariables["log4j2.basedir"] = LogPath;
            _environmentVariables["identityServer.url"] = _environmentVariables["IdentityServer:Url"];

            #region map log level
            var global = ((SystemConfig)root).GlobalSettings;
            // The service's own LogLevel wins; without one, the global default level is converted
            // instead. root must be a SystemConfig or the cast throws.
            _environmentVariables["log4j2.level"] = Utils.ConvertToJavaLogLevel(LogLevel == null ? global.LogLevel.Default : LogLevel.Default);
            #endregion
        }
    }
}
