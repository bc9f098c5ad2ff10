/*
 * Builds V40 global settings from a V32 node. The base class migrates the shared service settings
 * first, then the global-only fields are copied and the log level is rebuilt from the same V32
 * node. The node is always serialized, and Simplize copies values into a fresh object through
 * FillObject.
 */
namespace ConfigMigration.Configuration.V40
{
    public class GlobalSettings : BasicServiceSettings
    {
        public override IConfigNode Simplize(IConfigNode root)
        {
            var settings = new GlobalSettings();
            FillObject(root, settings);
            return settings;
        }
        public override bool NeedSerialize(IConfigNode root)
        {
            return true;
        }
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode != null)
            {
                base.MigrateFromPrevious(prevNode, root);
                var node = prevNode as V32.GlobalSettings;
                IdentityServerUrl = node.IdentityServerUrl;
                Command = node.Command;
                // LogLevel reads the old node's log level through its V32 service-settings shape.
                LogLevel = new LogLevel().MigrateFromPrevious(node, root) as LogLevel;
                TryRestartCount = node.TryRestartCount;
                EnableHealthCheck = node.EnableHealthCheck;
                RedirectOutputOfService = node.RedirectOutputOfService;
                return this;
            }
            return null;
        }
    }
}
