/*
 * Describes the data source service, which is launched through Command and Arguments rather than
 * an assembly, and the settings it hands to that process. Every property starts at a Default
 * constant, and Simplize and NeedSerialize both treat a value equal to its default as unset.
 * MigrateFromPrevious copies the V50 service fields and moves the old log folder to the new
 * default. MakeEnvironments turns the port, the credentials, the connection pool settings, the
 * driver and log paths and the log level into named variables, falling back to the global log
 * level when the service has none of its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V51
{
    /// <summary>
    /// Service node for the data source service, with connection pool and credential settings added
    /// to the common service fields.
    /// </summary>
    public class DataSourceService : Service
    {
        internal const string DefaultName = "DataSource Service";
        internal const string DefaultUrls = "http://localhost:51988";
        internal const string DefaultWorkingDirectory = "DataSourceService";
        /// <summary>
        /// An empty default, so Simplize turns an empty Assembly into null.
        /// </summary>
        internal const string DefaultAssembly = "";
        internal const string DefaultDisplayName = "datasource-service";

        public const int DefaultPort = 51988;
        private const string DefaultUserName = "java_service";
        private const string DefaultPassword = "YOUR_SERVICE_PASSWORD";
        /// <summary>
        /// Pool settings: at most 16 connections, at least 1 idle, and an idle timeout of 600000
        /// passed through unchanged to the pool.
        /// </summary>
        private const int DefaultMaxPoolSize = 16;
        private const int DefaultMinIdle = 1;
        private const int DefaultIdleTimeout = 600000;
        private const string DefaultThirdPartyDriverPath = "third-party-drivers";
        private const string DefaultJavaDataSourceLogPath = "../logs/data_source_service";
        private const string DefaultCommand = "../jre/bin/java";
        private const string DefaultArguments = "-jar ./fennetix-datasource-service.jar";

        [DefaultValue(DefaultName)]
        public override string Name { get; set; } = DefaultName;

        [DefaultValue("")]
        public override string Urls { get; set; } = DefaultUrls;

        [DefaultValue(DefaultWorkingDirectory)]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;

        [DefaultValue(DefaultAssembly)]
        public override string Assembly { get; set; } = DefaultAssembly;

        [DefaultValue(DefaultDisplayName)]
        public string DisplayName { get; set; } = DefaultDisplayName;
        public override List<string> DependsOn { get; set; } = new List<string>();

        [DefaultValue(DefaultPort)]
        public int? Port { get; set; } = DefaultPort;

        [DefaultValue(DefaultUserName)]
        public string UserName { get; set; } = DefaultUserName;

        [DefaultValue(DefaultPassword)]
        public string UserPassword { get; set; } = DefaultPassword;

        [DefaultValue(DefaultMaxPoolSize)]
        public int? MaxPoolSize { get; set; } = DefaultMaxPoolSize;

        [DefaultValue(DefaultMinIdle)]
        public int? MinIdle { get; set; } = DefaultMinIdle;

        [DefaultValue(DefaultIdleTimeout)]
        public int? IdleTimeout { get; set; } = DefaultIdleTimeout;

        [DefaultValue(DefaultThirdPartyDriverPath)]
        public string ThirdPartyDriverPath { get; set; } = DefaultThirdPartyDriverPath;

        [DefaultValue(DefaultJavaDataSourceLogPath)]
        public string LogPath { get; set; } = DefaultJavaDataSourceLogPath;

        /// <summary>
        /// Command and Arguments come from the base Service, so they are set here; Simplize relies
        /// on these values to recognize the defaults.
        /// </summary>
        public DataSourceService()
        {
            Command = DefaultCommand;
            Arguments = DefaultArguments;
        }

        /// <summary>
        /// True unless DependsOn is exactly one entry equal to "Server" ignoring case, so the empty
        /// default list counts as worth writing.
        /// </summary>
        protected override bool DependsOnNeedSerialize()
        {
            return DependsOn == null || 1 != DependsOn.Count || !string.Equals(DependsOn[0], nameof(Server), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Builds a new instance after FillObject, then nulls every field that equals its default,
        /// including Command and Arguments; Urls is always copied as it stands.
        /// </summary>
        public override IConfigNode Simplize(IConfigNode root)
        {
            var service = new DataSourceService();
            FillObject(root, service);

            service.Name = string.Equals(Name, DefaultName) ? null : Name;
            service.Urls = Urls;
            service.WorkingDirectory = string.Equals(WorkingDirectory, DefaultWorkingDirectory) ? null : WorkingDirectory;
            service.Assembly = string.Equals(Assembly, DefaultAssembly) ? null : Assembly;
            service.DisplayName = string.Equals(DisplayName, DefaultDisplayName) ? null : DisplayName;
            service.Disabled = Disabled == false ? null : Disabled;
            service.DependsOn = DependsOnNeedSerialize() ? DependsOn?.ToList() : null;

            // Comparing a nullable int with a constant is false for null, so a null Port is kept
            // as null.
            service.Port = Port == DefaultPort ? null : Port;
            service.UserName = string.Equals(UserName, DefaultUserName) ? null : UserName;
            service.UserPassword = string.Equals(UserPassword, DefaultPassword) ? null : UserPassword;
            service.MaxPoolSize = MaxPoolSize == DefaultMaxPoolSize ? null : MaxPoolSize;
            service.MinIdle = MinIdle == DefaultMinIdle ? null : MinIdle;
            service.IdleTimeout = IdleTimeout == DefaultIdleTimeout ? null : IdleTimeout;
            service.ThirdPartyDriverPath = string.Equals(ThirdPartyDriverPath, DefaultThirdPartyDriverPath) ? null : ThirdPartyDriverPath;
            service.LogPath = LogPath == DefaultJavaDataSourceLogPath ? null : LogPath;
            service.Command = string.Equals(Command, DefaultCommand) ? null : Command;
            service.Arguments = string.Equals(Arguments, DefaultArguments) ? null : Arguments;
            return service;
        }

        /// <summary>
        /// Returns false only when every field checked here is at its default and the base reports
        /// nothing; null or empty Urls counts as default, and any single difference returns true.
        /// </summary>
        public override bool NeedSerialize(IConfigNode root)
        {
            if (base.NeedSerialize(root) == false
                && string.Equals(Name, DefaultName)
                && string.IsNullOrEmpty(Urls)
                && string.Equals(WorkingDirectory, DefaultWorkingDirectory)
                && string.Equals(Assembly, DefaultAssembly)
                && string.Equals(DisplayName, DefaultDisplayName)
                && Disabled == false
                && DependsOnNeedSerialize() == false
                && Port == DefaultPort
                && UserName == DefaultUserName
                && UserPassword == DefaultPassword
                && MaxPoolSize == DefaultMaxPoolSize
                && MinIdle == DefaultMinIdle
                && IdleTimeout == DefaultIdleTimeout
                && ThirdPartyDriverPath == DefaultThirdPartyDriverPath
                && LogPath == DefaultJavaDataSourceLogPath)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null unless the node is a V50.DataSourceService; otherwise copies its fields
        /// onto this instance and returns it.
        /// </summary>
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V50.DataSourceService v5DataSourceService)
            {
                Name = v5DataSourceService.Name;
                Urls = v5DataSourceService.Urls;
                WorkingDirectory = v5DataSourceService.WorkingDirectory;
                Assembly = v5DataSourceService.Assembly;
                Disabled = v5DataSourceService.Disabled;
                DependsOn = v5DataSourceService.DependsOn;
                Port = v5DataSourceService.Port;
                UserName = v5DataSourceService.UserName;
                UserPassword = v5DataSourceService.UserPassword;
                MaxPoolSize = v5DataSourceService.MaxPoolSize;
                MinIdle = v5DataSourceService.MinIdle;
                IdleTimeout = v5DataSourceService.IdleTimeout;
                ThirdPartyDriverPath = v5DataSourceService.ThirdPartyDriverPath;
                // The old default log folder is replaced by the new one: "../logs/javaDatasource"
                // becomes "../logs/data_source_service", while any other path is kept as it was.
                var v5_LogPath = "../logs/javaDatasource";
                LogPath = (v5DataSourceService.LogPath == v5_LogPath ) ? DefaultJavaDataSourceLogPath : v5DataSourceService.LogPath;
                return this;
            }
            return null;
        }

        /// <summary>
        /// Adds the data source settings to the base variables; nullable numbers that are null
        /// format as empty strings.
        /// </summary>
        protected override void MakeEnvironments(IConfigNode root)
        {
            base.MakeEnvironments(root);

            _environmentVariables["port"] = Port.ToString();

            _environmentVariables["authorization.username"] = UserName;
            _environmentVariables["authorization.password"] = UserPassword;

            _environmentVariables["connection.pool.maxPoolSize"] = MaxPoolSize.ToString();
            _environmentVariables["connection.pool.minIdle"] = MinIdle.ToString();
            _environmentVariables["connection.pool.idleTimeout"] = IdleTimeout.ToString();

            _environmentVariables["datasource.third-party.driver.path"] = ThirdPartyDriverPath;

            _environmentVariables["log4j2.basedir"] = LogPath;

            var globalSettings = ((SystemConfig)root).GlobalSettings;
            // The service's own LogLevel wins; when it is null the global default is used, so
            // GlobalSettings.LogLevel must then be set.
            _environmentVariables["log4j2.level"] = Utils.ConvertToJavaLogLevel(LogLevel == null ? globalSettings.LogLevel.Default : LogLevel.Default);
        }
    }
}
