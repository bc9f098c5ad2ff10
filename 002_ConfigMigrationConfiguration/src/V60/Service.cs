using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V60
{
    /// <summary>
    /// A program the monitor starts. Holds what every service shares: where and how it is started,
    /// what it waits for, and the settings handed to it as environment variables.
    /// </summary>
    public abstract class Service : BasicServiceSettings
    {
        public const bool DefaultDisabled = false;

        public virtual string Name { get; set; }

        public virtual string Urls { get; set; }

        public virtual string UrlPort { get; set; }

        public virtual string WorkingDirectory { get; set; }

        public virtual string Assembly { get; set; }

        public string Arguments { get; set; }

        [DefaultValue(DefaultDisabled)]
        public bool? Disabled { get; set; } = DefaultDisabled;

        public virtual List<string> DependsOn { get; set; }

        public string HealthCheckUrl { get; set; }

        public string OS { get; set; }

        /// <summary>
        /// Filled by MakeEnvironments; each derived service adds its own keys after the base ones.
        /// </summary>
        protected Dictionary<string, string> _environmentVariables = new Dictionary<string, string>();

        /// <summary>
        /// Builds the variables anew from the current values and the whole settings tree.
        /// </summary>
        public List<KeyValuePair<string, string>> GetEnvironments(IConfigNode root)
        {
            _environmentVariables = new Dictionary<string, string>();
            MakeEnvironments(root);
            return _environmentVariables.ToList();
        }

        protected virtual void MakeEnvironments(IConfigNode root)
        {
            var globalSettings = ((SystemConfig)root).GlobalSettings;
            if (!string.IsNullOrEmpty(Urls)) _environmentVariables["urls"] = Urls;
            _environmentVariables["IdentityServer:Url"] = string.IsNullOrEmpty(IdentityServerUrl) ? globalSettings?.IdentityServerUrl : IdentityServerUrl;
            var logLevel = LogLevel ?? globalSettings?.LogLevel;
            if (logLevel != null)
            {
                _environmentVariables["Serilog:MinimumLevel:Default"] = logLevel.Default;
                if (logLevel.Override != null)
                {
                    foreach (var item in logLevel.Override) _environmentVariables[$"Serilog:MinimumLevel:Override:{item.Key}"] = item.Value;
                }
            }
        }

        protected virtual bool DependsOnNeedSerialize()
        {
            return DependsOn != null && DependsOn.Count > 0;
        }

        /// <summary>
        /// Copies the shared values into the simplified node; derived services then set their own.
        /// </summary>
        public override IConfigNode FillObject(IConfigNode root, IConfigNode currentNode)
        {
            base.FillObject(root, currentNode);
            var service = (Service)currentNode;
            service.Urls = string.IsNullOrEmpty(Urls) ? null : Urls;
            service.Arguments = string.IsNullOrEmpty(Arguments) ? null : Arguments;
            service.Disabled = Disabled == DefaultDisabled ? null : Disabled;
            service.DependsOn = DependsOnNeedSerialize() ? DependsOn?.ToList() : null;
            service.HealthCheckUrl = string.IsNullOrEmpty(HealthCheckUrl) ? null : HealthCheckUrl;
            service.OS = string.IsNullOrEmpty(OS) ? null : OS;
            return currentNode;
        }

        /// <summary>
        /// Only the shared values are checked here; Command and Arguments are each service's own.
        /// </summary>
        public override bool NeedSerialize(IConfigNode root)
        {
            return (LogLevel != null && LogLevel.NeedSerialize(root))
                   || (TryRestartCount.HasValue && TryRestartCount != DefaultTryRestartCount)
                   || (RedirectOutputOfService.HasValue && RedirectOutputOfService != DefaultRedirectOutputService)
                   || (HealthCheck != null && HealthCheck.NeedSerialize(root))
                   || !string.IsNullOrEmpty(HealthCheckUrl)
                   || !string.IsNullOrEmpty(OS);
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            base.MigrateFromPrevious(prevNode, root);
            if (prevNode is V51.Service prev)
            {
                Arguments = prev.Arguments;
                Disabled = prev.Disabled;
                HealthCheckUrl = prev.HealthCheckUrl;
                OS = prev.OS;
            }
            return this;
        }

        public override abstract IConfigNode Simplize(IConfigNode root);
    }
}
