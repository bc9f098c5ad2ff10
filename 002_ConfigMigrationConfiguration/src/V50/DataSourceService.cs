/*
 * Holds the settings for a data source service that is launched as a Java program instead of a
 * .NET assembly, so Assembly defaults to empty and the constructor sets Command and Arguments.
 * Besides the common service fields, it has a port, service credentials, connection pool limits, a
 * driver folder and a log folder, each with a default. Simplize copies the non-default values into
 * a fresh instance, NeedSerialize compares each field against its default, and MakeEnvironments
 * publishes the values under dotted keys. Migration from a previous node is not supported and
 * yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ConfigMigration.Configuration.V50
{
    public class DataSourceService : Service
    {
        internal const string DefaultName = "DataSource Service";
        [System.ComponentModel.DefaultValue(DefaultName)]
        public override string Name { get; set; } = DefaultName;
        internal const string DefaultUrls = "http://localhost:51988";
        [System.ComponentModel.DefaultValue("")]
        public override string Urls { get; set; } = DefaultUrls;
        internal const string DefaultWorkingDirectory = "DataSourceService";
        [System.ComponentModel.DefaultValue(DefaultWorkingDirectory)]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;
        internal const string DefaultAssembly = "";
        [System.ComponentModel.DefaultValue(DefaultAssembly)]
        public override string Assembly { get; set; } = DefaultAssembly;
        internal const string DefaultDisplayName = "datasource-service";
        [System.ComponentModel.DefaultValue(DefaultDisplayName)]
        public string DisplayName { get; set; } = DefaultDisplayName;
        public override List<string> DependsOn{ get; set; } = new List<string>();

        public const int DefaultPort = 51988;
        [System.ComponentModel.DefaultValue(DefaultPort)]
        public int? Port { get; set; } = DefaultPort;
        private const string DefaultUserName = "java_service";
        [System.ComponentModel.DefaultValue(DefaultUserName)]
        public string UserName { get; set; } = DefaultUserName;
        private const string DefaultPassword = "PLACEHOLDER_PASSWORD";
        [System.ComponentModel.DefaultValue(DefaultPassword)]
        public string UserPassword { get; set; } = DefaultPassword;
        private const int DefaultMaxPoolSize = 16;
        [System.ComponentModel.DefaultValue(DefaultMaxPoolSize)]
        public int? MaxPoolSize { get; set; } = DefaultMaxPoolSize;
        private const int DefaultMinIdle = 1;
        [System.ComponentModel.DefaultValue(DefaultMinIdle)]
        public int? MinIdle { get; set; } = DefaultMinIdle;
        private const int DefaultIdleTimeout = 600000;
        [System.ComponentModel.DefaultValue(DefaultIdleTimeout)]
        public int? IdleTimeout { get; set; } = DefaultIdleTimeout;
        private const string DefaultThirdPartyDriverPath = "third-party-drivers";
        [System.ComponentModel.DefaultValue(DefaultThirdPartyDriverPath)]
        public string ThirdPartyDriverPath { get; set; } = DefaultThirdPartyDriverPath;
        private const string DefaultJavaDataSourceLogPath = "../logs/javaDatasource";
        [System.ComponentModel.DefaultValue(DefaultJavaDataSourceLogPath)]
        public string LogPath { get; set; } = DefaultJavaDataSourceLogPath;
        private const string DefaultCommand = "../jre/bin/java";
        private const string DefaultArguments = "-jar ./fennetix-datasource-service.jar";

        /// <summary>
        /// Command and Arguments are inherited and get no initializer here, so the constructor sets
        /// them. Simplize later compares them with the same constants and sets them to null when
        /// they are unchanged.
        /// </summary>
        public DataSourceService()
        {
            this.Command = DefaultCommand;
            this.Arguments = DefaultArguments;
        }

        /// <summary>
        /// Unlike the worker, this check looks at no path. The default DependsOn is an empty list,
        /// so Count != 1 makes this true by default and Simplize keeps that empty list. Only a
        /// single entry such as ["server"], in any case, gives false.
        /// </summary>
        protected override bool DependsOnNeedSerialize()
        {
            return DependsOn == null || DependsOn.Count != 1 || !string.Equals(DependsOn[0], nameof(Server), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Each field equal to its default becomes null in the new copy. Urls is copied unchanged,
        /// and so is DependsOn when DependsOnNeedSerialize returns true.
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
            service.Disabled = (Disabled == false) ? null : Disabled;
            service.DependsOn = DependsOnNeedSerialize() ? DependsOn?.ToList() : null;
            // A null Port also stays null, because null == 51988 is false and Port itself is
            // copied.
            service.Port = Port == DefaultPort ? null : Port;
            service.UserName = string.Equals(UserName, DefaultUserName) ? null : UserName;
            service.UserPassword = string.Equals(UserPassword, DefaultPassword) ? null : UserPassword;
            service.MaxPoolSize = MaxPoolSize == DefaultMaxPoolSize ? null : MaxPoolSize;
            service.MinIdle = MinIdle == DefaultMinIdle ? null : MinIdle;
            service.IdleTimeout = IdleTimeout == DefaultIdleTimeout ? null : IdleTimeout;
            service.ThirdPartyDriverPath = string.Equals(ThirdPartyDriverPath, DefaultThirdPartyDriverPath) ? null : ThirdPartyDriverPath;
            // Here == on strings compares by value, the same as string.Equals.
            service.LogPath = LogPath == DefaultJavaDataSourceLogPath ? null : LogPath;
            service.Command = string.Equals(Command, DefaultCommand) ? null : Command;
            service.Arguments = string.Equals(Arguments, DefaultArguments) ? null : Arguments;

            return service;
        }

        /// <summary>
        /// Returns true as soon as any single field differs from its default. Here the !=
        /// comparisons on strings are also value comparisons.
        /// </summary>
        public override bool NeedSerialize(IConfigNode root)
        {
            return base.NeedSerialize(root) ||
                   !string.Equals(Name, DefaultName) ||
                   !string.IsNullOrEmpty(Urls) ||
                   !string.Equals(WorkingDirectory, DefaultWorkingDirectory) ||
                   !string.Equals(Assembly, DefaultAssembly) ||
                   !string.Equals(DisplayName, DefaultDisplayName) ||
                   Port != DefaultPort ||
                   UserName != DefaultUserName ||
                   UserPassword != DefaultPassword ||
                   MaxPoolSize != DefaultMaxPoolSize ||
                   MinIdle != DefaultMinIdle ||
                   IdleTimeout != DefaultIdleTimeout ||
                   ThirdPartyDriverPath != DefaultThirdPartyDriverPath ||
                   LogPath != DefaultJavaDataSourceLogPath ||
                   Disabled != false ||
                   DependsOnNeedSerialize();
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            return null;
        }

        /// <summary>
        /// Runs the base step first and then writes this service's keys. Nullable ints become
        /// decimal text, or an empty string when they are null. String fields are copied unchanged,
        /// including null.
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
        }
    }
}
