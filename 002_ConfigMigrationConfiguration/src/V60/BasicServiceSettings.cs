/*
 * Holds the common service settings for 6.0, with element order fixed for XmlSerializer. Migration
 * copies the 5.1 scalars, migrates LogLevel from its 5.1 counterpart, and builds HealthCheck from
 * null because 5.1 has no counterpart for it. FillObject and Simplize produce the same
 * default-stripped values, one into a supplied node and one into a new node. NeedSerialize is
 * always true, so this section is always written. The members are virtual, so a subclass can
 * override them.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ConfigMigration.Configuration.V60
{
    public class BasicServiceSettings : IConfigNode
    {
        public const string DefaultIdentityServerUrl = "http://localhost:51980";
        public const int DefaultTryRestartCount = -1;
        public const string DefaultCommand = "dotnet";
        public const bool DefaultRedirectOutputService = false;

        /// <summary>
        /// With DefaultValue(null), XmlSerializer omits this element only when it is null.
        /// Simplization never nulls it, so the localhost URL is still written.
        /// </summary>
        [XmlElement(Order = 1)]
        [DefaultValue(null)]
        public string IdentityServerUrl { get; set; } = "http://localhost:51980";

        [XmlElement(Order = 2)]
        public LogLevel LogLevel { get; set; } = new LogLevel();

        [XmlElement(Order = 3)]
        [DefaultValue(DefaultCommand)]
        public string Command { get; set; } = "dotnet";

        /// <summary>
        /// Times to restart jar service if it exit unexpectedly when starting. Restart is not allowed if null.
        /// </summary>
        [XmlElement(Order = 4)]
        [DefaultValue(DefaultTryRestartCount)]
        public int? TryRestartCount { get; set; } = DefaultTryRestartCount;

        [XmlElement(Order = 5)]
        [DefaultValue(DefaultRedirectOutputService)]
        public bool? RedirectOutputOfService { get; set; } = DefaultRedirectOutputService;

        [XmlElement(Order = 6)]
        public HealthCheckConfig HealthCheck { get; set; } = new HealthCheckConfig();

        /// <summary>
        /// Writes simplified values into currentNode instead of a new object, which lets a caller
        /// pass an instance of a derived type and have the base fields filled in. currentNode must
        /// be a BasicServiceSettings, or the cast throws.
        /// </summary>
        public virtual IConfigNode FillObject(IConfigNode root, IConfigNode currentNode)
        {
            var basicServiceSettings = (BasicServiceSettings)currentNode;
            basicServiceSettings.IdentityServerUrl = IdentityServerUrl;
            basicServiceSettings.TryRestartCount = TryRestartCount == DefaultTryRestartCount ? null : TryRestartCount;
            basicServiceSettings.Command = string.Equals(Command, DefaultCommand) ? null : Command;
            // A nested node survives only when it reports something to serialize, and it is
            // replaced by its simplified copy. Otherwise it is set to null and its element is
            // dropped.
            basicServiceSettings.LogLevel = (this.LogLevel != null && this.LogLevel.NeedSerialize(root)) ? this.LogLevel.Simplize(root) as LogLevel : null;
            basicServiceSettings.RedirectOutputOfService = RedirectOutputOfService == DefaultRedirectOutputService ? null : RedirectOutputOfService;
            basicServiceSettings.HealthCheck = (HealthCheck != null && HealthCheck.NeedSerialize(root)) ? HealthCheck.Simplize(root) as HealthCheckConfig : null;

            return currentNode;
        }

        public virtual IConfigNode Simplize(IConfigNode root)
        {
            // Must apply the same rules as FillObject, so a change to one needs the same change in
            // the other.
            var basicServiceSettings = new BasicServiceSettings()
            {
                IdentityServerUrl = IdentityServerUrl,
                TryRestartCount = TryRestartCount == DefaultTryRestartCount ? null : TryRestartCount,
                Command = string.Equals(Command, DefaultCommand) ? null : Command,
                LogLevel = (this.LogLevel != null && this.LogLevel.NeedSerialize(root)) ? this.LogLevel.Simplize(root) as LogLevel : null,
                RedirectOutputOfService = RedirectOutputOfService == DefaultRedirectOutputService ? null : RedirectOutputOfService,
                HealthCheck = (HealthCheck != null && HealthCheck.NeedSerialize(root)) ? HealthCheck.Simplize(root) as HealthCheckConfig : null
            };
            return basicServiceSettings;
        }

        public virtual bool NeedSerialize(IConfigNode root) => true;

        public virtual IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Any other prevNode type, including null, makes this step return null.
            if (prevNode is V51.BasicServiceSettings prevSetting)
            {
                IdentityServerUrl = prevSetting.IdentityServerUrl;
                TryRestartCount = prevSetting.TryRestartCount;
                Command = prevSetting.Command;
                LogLevel = new LogLevel().MigrateFromPrevious(prevSetting.LogLevel, root) as LogLevel;
                RedirectOutputOfService = prevSetting.RedirectOutputOfService;
                // HealthCheck is built from null because the 5.1 settings have no health check to
                // copy.
                HealthCheck = new HealthCheckConfig().MigrateFromPrevious(null, root) as HealthCheckConfig;
                return this;
            }
            else return null;
        }

    }
}
