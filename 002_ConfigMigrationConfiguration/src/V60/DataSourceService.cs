/*
 * Describes the data source process, started by a Java runtime from a jar. It has defaults for
 * port 51988, the service account, the connection pool, the driver folder and the log folder.
 * NeedSerialize and Simplize compare each value with its default so only changes are written.
 * Migration copies a V51 DataSourceService and turns its numeric port into a string.
 * MakeEnvironments passes the settings to the process as dotted keys and reads the global log
 * level from the root SystemConfig.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CurrentVersion = ConfigMigration.Configuration.V51;

namespace ConfigMigration.Configuration.V60
{
    public class DataSourceService : Service
    {
        internal const string DefaultName = "DataSource Service";
        [DefaultValue(DefaultName)]
        public override string Name { get; set; } = DefaultName;

        public const string DefaultPort = "51988";
        /// <summary>
        /// Urls defaults to null while its attribute says empty string. NeedSerialize tests it with
        /// IsNullOrEmpty, so both count as unset.
        /// </summary>
        internal const string DefaultUrls = null;

        [DefaultValue("")]
        public override string Urls { get; set; } = DefaultUrls;

        internal const string DefaultWorkingDirectory = "DataSourceService";
        [DefaultValue(DefaultWorkingDirectory)]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;

        internal const string DefaultAssembly = "";
        [DefaultValue(DefaultAssembly)]
        public override string Assembly { get; set; } = DefaultAssembly;

        internal const string DefaultDisplayName = "datasource-service";
        [DefaultValue(DefaultDisplayName)]
        public string DisplayName { get; set; } = DefaultDisplayName;

        public override List<string> DependsOn { get; set; } = new List<string>();

        /// <summary>
        /// Port and UrlPort are separate properties with the same default. MakeEnvironments sends
        /// Port, while this class only compares and simplifies UrlPort.
        /// </summary>
        [DefaultValue(DefaultPort)]
        public string Port { get; set; } = DefaultPort;

        private const string DefaultUserName = "java_service";
        [DefaultValue(DefaultUserName)]
        public string UserName { get; set; } = DefaultUserName;

        private const string DefaultPassword = "<DEFAULT_PASSWORD>";
        [DefaultValue(DefaultPassword)]
        public string UserPassword { get; set; } = DefaultPassword;

        private const int DefaultMaxPoolSize = 16;
        [DefaultValue(DefaultMaxPoolSize)]
        public int? MaxPoolSize { get; set; } = DefaultMaxPoolSize;

        private const int DefaultMinIdle = 1;
        [DefaultValue(DefaultMinIdle)]
        public int? MinIdle { get; set; } = DefaultMinIdle;

        private const int DefaultIdleTimeout = 600000;
        [DefaultValue(DefaultIdleTimeout)]
        public int? IdleTimeout { get; set; } = DefaultIdleTimeout;

        private const string DefaultThirdPartyDriverPath = "third-party-drivers";
        [DefaultValue(DefaultThirdPartyDriverPath)]
        public string ThirdPartyDriverPath { get; set; } = DefaultThirdPartyDriverPath;

        private const string DefaultJavaDataSourceLogPath = @"../logs/data_source_service";
        [DefaultValue(DefaultJavaDataSourceLogPath)]
        public string LogPath { get; set; } = DefaultJavaDataSourceLogPath;

        [DefaultValue(DefaultPort)]
        public override string UrlPort { get; set; } = DefaultPort;

        private const string DefaultCommand = @"../jre/bin/java";
        private const string DefaultArguments = "-jar ./fennetix-datasource-service.jar";

        public DataSourceService()
        {
            this.Command = DefaultCommand;
            this.Arguments = DefaultArguments;
        }

        /// <summary>
        /// Returns true when DependsOn is null, does not hold exactly one entry, or that entry is
        /// not Server ignoring case.
        /// </summary>
        protected override bool DependsOnNeedSerialize()
        {
            return
             this.DependsOn == null
             || this.DependsOn.Count != 1
             || !string.Equals(this.DependsOn[0], "Server", StringComparison.OrdinalIgnoreCase);
        }

        public override IConfigNode Simplize(IConfigNode root)
        {
            var result = new DataSourceService();

            // base.FillObject runs first, so the assignments below decide the fields they set.
            base.FillObject(root, result);

            result.Name = string.Equals(this.Name, DefaultName) ? null : this.Name;
            result.WorkingDirectory = string.Equals(this.WorkingDirectory, DefaultWorkingDirectory) ? null : this.WorkingDirectory;
            result.Assembly = string.Equals(this.Assembly, DefaultAssembly) ? null : this.Assembly;
            result.DisplayName = string.Equals(this.DisplayName, DefaultDisplayName) ? null : this.DisplayName;

            result.Disabled = this.Disabled == false ? null : this.Disabled;
            result.DependsOn = this.DependsOnNeedSerialize() ? this.DependsOn?.ToList() : null;

            // Port and LogPath use the == operator, which compares string values just as
            // string.Equals does.
            result.Port = this.Port == DefaultPort ? null : this.Port;
            result.UserName = string.Equals(this.UserName, DefaultUserName) ? null : this.UserName;
            // Default credentials are dropped from the simplified node, like any other default
            // value.
            result.UserPassword = string.Equals(this.UserPassword, DefaultPassword) ? null : this.UserPassword;
            // A nullable int equal to its default becomes null, and a null value stays null.
            result.MaxPoolSize = this.MaxPoolSize == DefaultMaxPoolSize ? null : this.MaxPoolSize;
            result.MinIdle = this.MinIdle == DefaultMinIdle ? null : this.MinIdle;
            result.IdleTimeout = this.IdleTimeout == DefaultIdleTimeout ? null : this.IdleTimeout;
            result.ThirdPartyDriverPath = string.Equals(this.ThirdPartyDriverPath, DefaultThirdPartyDriverPath) ? null : this.ThirdPartyDriverPath;
            result.LogPath = this.LogPath == DefaultJavaDataSourceLogPath ? null : this.LogPath;

            result.Command = string.Equals(this.Command, DefaultCommand) ? null : this.Command;
            result.Arguments = string.Equals(this.Arguments, DefaultArguments) ? null : this.Arguments;
            result.UrlPort = string.Equals(this.UrlPort, DefaultPort) ? null : this.UrlPort;

            return result;
        }

        /// <summary>
        /// The checks stop at the first difference: base values, then identity fields, Disabled,
        /// DependsOn, and finally the service settings.
        /// </summary>
        public override bool NeedSerialize(IConfigNode root)
        {
            if (base.NeedSerialize(root))
            {
                return true;
            }

            if (!string.Equals(this.Name, DefaultName) ||
                !string.IsNullOrEmpty(this.Urls) ||
                !string.Equals(this.WorkingDirectory, DefaultWorkingDirectory) ||
                !string.Equals(this.Assembly, DefaultAssembly) ||
                !string.Equals(this.DisplayName, DefaultDisplayName)
                )
            {
                return true;
            }

            // Disabled is compared with false, so both null and true count as a change.
            if (this.Disabled != false)
            {
                return true;
            }

            if (this.DependsOnNeedSerialize())
            {
                return true;
            }

            // These are value comparisons; a null MaxPoolSize, for example, differs from 16 and so
            // is written.
            if (this.Port != DefaultPort ||
                this.UserName != DefaultUserName ||
                this.UserPassword != DefaultPassword ||
                this.MaxPoolSize != DefaultMaxPoolSize ||
                this.MinIdle != DefaultMinIdle ||
                this.IdleTimeout != DefaultIdleTimeout ||
                this.ThirdPartyDriverPath != DefaultThirdPartyDriverPath ||
                this.LogPath != DefaultJavaDataSourceLogPath
                )
            {
                return true;
            }

            return false;
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Only a V51 DataSourceService is accepted; anything else, null included, returns
            // null.
            var prev = prevNode as CurrentVersion.DataSourceService;
            if (prev != null)
            {
                // The base MigrateFromPrevious is not called here, and DisplayName keeps its
                // initial value.
                Name = prev.Name;
                Urls = prev.Urls;
                WorkingDirectory = prev.WorkingDirectory;
                Assembly = prev.Assembly;
                Disabled = prev.Disabled;
                DependsOn = prev.DependsOn;
                // The V51 port is a nullable number: 51988 becomes the string "51988", and no
                // value becomes null.
                Port = prev.Port.HasValue ? (prev.Port.Value).ToString() : null;
                UserName = prev.UserName;
                UserPassword = prev.UserPassword;
                MaxPoolSize = prev.MaxPoolSize;
                MinIdle = prev.MinIdle;
                IdleTimeout = prev.IdleTimeout;
                ThirdPartyDriverPath = prev.ThirdPartyDriverPath;
                LogPath = prev.LogPath;
                return this;
            }

            return null;
        }

        protected override void MakeEnvironments(IConfigNode root)
        {
            // The base environment is built first, and the keys set below replace any same-named
            // keys from it.
            base.MakeEnvironments(root);
            _environmentVariables["port"] = this.Port.ToString();
            _environmentVariables["authorization.username"] = this.UserName;
            _environmentVariables["authorization.password"] = this.UserPassword;
            // ToString on a nullable int with no value gives an empty string, so an unset pool
            // value is passed as empty.
            _environmentVariables["connection.pool.maxPoolSize"] = this.MaxPoolSize.ToString();
            _environmentVariables["connection.pool.minIdle"] = this.MinIdle.ToString();
            _environmentVariables["connection.pool.idleTimeout"] = this.IdleTimeout.ToString();
            _environmentVariables["datasource.third-party.driver.path"] = this.ThirdPartyDriverPath;
            _environmentVariables["log4j2.basedir"] = this.LogPath;
            // The root must be a SystemConfig. The service's own log level wins over the global
            // default before conversion for the Java logger.
            var globalSettings = ((SystemConfig)root).GlobalSettings;
            _environmentVariables["log4j2.level"] = Utils.ConvertToJavaLogLevel(this.LogLevel == null ? globalSettings.LogLevel.Default : this.LogLevel.Default);
            // The output pattern is fixed text that this node cannot change.
            _environmentVariables["log4j2.outputTemplate"] = "%date{yyyy-MM-dd HH:mm:ss.SSSZZZ} [%level{WARN=WRN, DEBUG=DBG, length=3}] %X{CorrId} %class %m%n%exception";
        }
    }
}
