using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V60
{
    /// <summary>
    /// Settings for launching the Java MemoryDB service and the environment variables passed to it.
    /// </summary>
    public class MemoryDBService : Service
    {
        /// <summary>
        /// Default name.
        /// </summary>
        public const string DefaultName = "MemoryDB Service";

        /// <summary>
        /// Default urls.
        /// </summary>
        public const string DefaultUrls = null;

        /// <summary>
        /// Default working directory.
        /// </summary>
        public const string DefaultWorkingDirectory = "MemoryDBService";

        /// <summary>
        /// Default assembly.
        /// </summary>
        public const string DefaultAssembly = "";

        /// <summary>
        /// Default display name.
        /// </summary>
        public const string DefaultDisplayName = "memorydb-service";

        /// <summary>
        /// Default port.
        /// </summary>
        public const string DefaultPort = "51987";

        /// <summary>
        /// Default auth user name.
        /// </summary>
        public const string DefaultAuthUserName = "java_service";

        /// <summary>
        /// Default user password.
        /// </summary>
        public const string DefaultAuthPassword = "<java-service-password>";

        /// <summary>
        /// Default user name.
        /// </summary>
        public const string DefaultUserName = "worker";

        /// <summary>
        /// Default user password.
        /// </summary>
        public const string DefaultPassword = "<worker-password>";

        /// <summary>
        /// Default scope.
        /// </summary>
        public const string DefaultScope = "server_portal";

        /// <summary>
        /// Default log Path.
        /// </summary>
        public const string DefaultLogPath = "../logs/memorydb_service";

        /// <summary>
        /// Default command.
        /// </summary>
        public const string DefaultCommand = "../jre/bin/java";

        /// <summary>
        /// Default arguments.
        /// </summary>
        public const string DefaultArguments = "-jar ./belrovan-memorydb-service.jar";

        /// <summary>
        /// Default server URL.
        /// </summary>
        public const string DefaultServerUrl = "http://localhost:51980";

        /// <summary>
        /// Gets or sets the address that this node will listen on.
        /// </summary>
        [DefaultValue(DefaultUrls)]
        public override string Urls { get; set; }

        /// <summary>
        /// Gets or sets server http://localhost:51980 url
        /// </summary>
        [DefaultValue(null)]
        public string ServerUrl { get; set; }

        /// <summary>
        /// Gets or sets the node name.
        /// </summary>
        [DefaultValue(DefaultName)]
        public override string Name { get; set; } = DefaultName;

        /// <summary>
        /// Gets or sets the authentication scope for mode-portal service to activate or deactivate memoryDB service.
        /// </summary>
        [DefaultValue(DefaultScope)]
        public string Scope { get; set; } = DefaultScope;

        /// <summary>
        /// Gets or sets a relative or absolute path of the working directory for this node.
        /// </summary>
        [DefaultValue(DefaultWorkingDirectory)]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;

        /// <summary>
        /// Gets or sets the start command for node.
        /// </summary>
        [DefaultValue(DefaultAssembly)]
        public override string Assembly { get; set; } = DefaultAssembly;

        /// <summary>
        /// Gets or sets the display name
        /// </summary>
        [DefaultValue(DefaultDisplayName)]
        public string DisplayName { get; set; } = DefaultDisplayName;

        /// <summary>
        /// Gets or sets the nodes on which start will be dependent.
        /// </summary>
        public override List<string> DependsOn { get; set; } = new List<string>();

        /// <summary>
        /// Gets or sets the port that memorydb service uses.
        /// </summary>
        [DefaultValue(DefaultPort)]
        public string Port { get; set; } = DefaultPort;

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        [DefaultValue(DefaultUserName)]
        public string UserName { get; set; } = DefaultUserName;

        /// <summary>
        /// Gets or sets the user password.
        /// </summary>
        [DefaultValue(DefaultPassword)]
        public string UserPassword { get; set; } = DefaultPassword;

        /// <summary>
        /// Gets or sets the auth user name.
        /// </summary>
        [DefaultValue(DefaultAuthUserName)]
        public string AuthUserName { get; set; } = DefaultAuthUserName;

        /// <summary>
        /// Gets or sets the auth user password.
        /// </summary>
        [DefaultValue(DefaultAuthPassword)]
        public string AuthPassword { get; set; } = DefaultAuthPassword;

        /// <summary>
        /// Gets or sets the logs path.
        /// </summary>
        [DefaultValue(DefaultLogPath)]
        public string LogPath { get; set; } = DefaultLogPath;

        /// <summary>
        /// Initializes a new instance with the default command and arguments.
        /// </summary>
        public MemoryDBService() : base()
        {
            // The command and arguments are set here rather than with initializers, because they
            // belong to the base Service class.
            Command = DefaultCommand;
            Arguments = DefaultArguments;
        }
        /// <summary>
        /// Gets or sets the port number.
        /// </summary>
        [DefaultValue(DefaultPort)]
        public override string UrlPort { get; set; } = DefaultPort;

        /// <summary>
        /// Check if DependsOn needs to be serialized.
        /// </summary>
        /// <returns>True if DependsOn needs to be serialized.</returns>
        protected override bool DependsOnNeedSerialize()
        {
            // The expected default is exactly one dependency, "Server" ignoring case. A null or
            // empty list counts as a change and is written.
            return DependsOn == null || 1 != DependsOn.Count ||
                   !string.Equals(DependsOn[0], "Server", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Exclude all the default values.
        /// </summary>
        /// <param name="root">The root node.</param>
        /// <returns>Slimmer node.</returns>
        public override IConfigNode Simplize(IConfigNode root)
        {
            var node = new MemoryDBService();
            // The base fills the shared fields first, and the assignments below then overwrite the
            // ones this class owns.
            FillObject(root, node);
            // The root must be a SystemConfig, since the worker backend ServerUrl is needed for
            // comparison.
            GlobalSettings globalSettings = ((SystemConfig)root).GlobalSettings;
            node.Name = string.Equals(Name, DefaultName) ? null : Name;
            node.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory)
                ? null
                : WorkingDirectory;
            node.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;
            node.DisplayName = string.Equals(DisplayName, DefaultDisplayName) ? null : DisplayName;
            // Null and false are both treated as "not disabled".
            node.Disabled = Disabled == false ? null : Disabled;
            node.DependsOn = DependsOnNeedSerialize() ? DependsOn : null;
            node.Port = Port == DefaultPort ? null : Port;
            node.Scope = Scope == DefaultScope ? null : Scope;
            node.UserName = string.Equals(UserName, DefaultUserName) ? null : UserName;
            node.UserPassword = string.Equals(UserPassword, DefaultPassword) ? null : UserPassword;
            node.LogPath = LogPath == DefaultLogPath ? null : LogPath;
            node.Command = string.Equals(Command, DefaultCommand) ? null : Command;
            node.Arguments = string.Equals(Arguments, DefaultArguments) ? null : Arguments;
            node.AuthUserName = string.Equals(AuthUserName, DefaultAuthUserName) ? null : AuthUserName;
            node.AuthPassword = string.Equals(AuthPassword, DefaultAuthPassword) ? null : AuthPassword;
            // A ServerUrl equal to the worker backend's is dropped, because MakeEnvironments falls
            // back to it.
            node.ServerUrl = string.Equals(ServerUrl, DefaultServerUrl) ||
                             string.Equals(ServerUrl, globalSettings.WorkerBackendConfig?.ServerUrl)
                ? null
                : ServerUrl;
            node.UrlPort = string.Equals(UrlPort, DefaultPort) ? null : UrlPort;
            return node;
        }

        /// <summary>
        /// Check if this node needs to be serialized.
        /// </summary>
        /// <param name="root">The root node.</param>
        /// <returns>True if this node needs to be serialized.</returns>
        public override bool NeedSerialize(IConfigNode root)
        {
            GlobalSettings globalSettings = ((SystemConfig)root).GlobalSettings;
            // The AuthUserName, AuthPassword, Command, Arguments and UrlPort fields are checked
            // here too, and Simplize clears them when they are default.
            return base.NeedSerialize(root) ||
                   !string.Equals(Name, DefaultName) ||
                   !string.IsNullOrEmpty(Urls) ||
                   !string.Equals(WorkingDirectory, DefaultWorkingDirectory) ||
                   !string.Equals(Assembly, DefaultAssembly) ||
                   !string.Equals(DisplayName, DefaultDisplayName) ||
                   !Equals(Disabled, false) ||
                   DependsOnNeedSerialize() ||
                   Port != DefaultPort ||
                   Scope != DefaultScope ||
                   UserName != DefaultUserName ||
                   UserPassword != DefaultPassword ||
                   !string.Equals(ServerUrl, DefaultServerUrl) &&
                       !string.Equals(ServerUrl, globalSettings.WorkerBackendConfig?.ServerUrl) ||
                   LogPath != DefaultLogPath ||
                   !string.Equals(Command, DefaultCommand) ||
                   !string.Equals(Arguments, DefaultArguments) ||
                   !string.Equals(AuthUserName, DefaultAuthUserName) ||
                   !string.Equals(AuthPassword, DefaultAuthPassword) ||
                   !string.Equals(UrlPort, DefaultPort);
        }

        /// <summary>
        /// Copy values from the previous configuration node and return an upgraded node.
        /// </summary>
        /// <param name="prevNode">The previous configuration node.</param>
        /// <param name="root">The root node.</param>
        /// <returns>The upgraded node.</returns>
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V51.MemoryDBService oldObj)
            {
                Name = oldObj.Name;
                Urls = oldObj.Urls;
                WorkingDirectory = oldObj.WorkingDirectory;
                Assembly = oldObj.Assembly;
                DisplayName = oldObj.DisplayName;
                Disabled = oldObj.Disabled;
                // A copy of the list is taken, so later edits do not reach the 5.1 node.
                this.DependsOn = oldObj.DependsOn?.ToList();
                // The old port is numeric; a missing value becomes null and is not set to the
                // default.
                Port = oldObj.Port.HasValue
                    ? oldObj.Port.ToString()
                    : null;
                Scope = oldObj.Scope;
                UserName = oldObj.UserName;
                UserPassword = oldObj.UserPassword;
                LogPath = oldObj.LogPath;
                Command = oldObj.Command;
                Arguments = oldObj.Arguments;
                AuthUserName = oldObj.AuthUserName;
                AuthPassword = oldObj.AuthPassword;
                // This is always cleared, so the worker backend URL is used unless it is set again
                // later.
                ServerUrl = null;
                return this;
            }

            return null;
        }

        /// <summary>
        /// Make all the environments.
        /// </summary>
        /// <param name="root">The root node.</param>
        protected override void MakeEnvironments(IConfigNode root)
        {
            // The base runs first, since the IdentityServer:Url entry read below must already
            // exist, or the indexer throws.
            base.MakeEnvironments(root);
            GlobalSettings globalSettings = ((SystemConfig)root).GlobalSettings;
            _environmentVariables[$"port"] = Port;
            _environmentVariables[$"authorization.username"] = AuthUserName;
            _environmentVariables[$"authorization.password"] = AuthPassword;
            // An explicit ServerUrl wins over the worker backend URL.
            _environmentVariables[$"server.url"] = ServerUrl ?? globalSettings.WorkerBackendConfig?.ServerUrl;
            _environmentVariables[$"server.username"] = UserName;
            _environmentVariables[$"server.password"] = UserPassword;
            _environmentVariables[$"server.scope"] = Scope;
            _environmentVariables[$"log4j2.basedir"] = LogPath;
            _environmentVariables[$"identityServer.url"] = _environmentVariables["IdentityServer:Url"];
            // The node's own LogLevel, when set, overrides the global one; the .NET level name is
            // converted to the Java name.
            _environmentVariables["log4j2.level"] =
                Utils.ConvertToJavaLogLevel(LogLevel == null ? globalSettings.LogLevel.Default : LogLevel.Default);
            _environmentVariables["log4j2.outputTemplate"] =
                "%date{yyyy-MM-dd HH:mm:ss.SSSZZZ} [%level{WARN=WRN, DEBUG=DBG, length=3}] %X{CorrId} %class %m%n%exception";
        }
    }
}
