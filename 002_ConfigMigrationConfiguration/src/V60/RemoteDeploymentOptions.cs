/*
 * Holds the module install timeout. MigrateFromPrevious copies the V51 value when the input has
 * that type. NeedSerialize reports a change only for a value that is set and differs from 300.
 * Simplize turns 300 into null and keeps other values.
 */
namespace ConfigMigration.Configuration.V60
{
    public class RemoteDeploymentOptions : IConfigNode
    {
        public const int DefaultInstallModuleTimeout = 300;

        [System.ComponentModel.DefaultValue(DefaultInstallModuleTimeout)]
        public int? InstallModuleTimeout { get; set; } = DefaultInstallModuleTimeout;

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is ConfigMigration.Configuration.V51.RemoteDeploymentOptions node)
            {
                InstallModuleTimeout = node.InstallModuleTimeout;
            }

            return this;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            // A null timeout counts as unchanged, just like 300.
            return (InstallModuleTimeout.HasValue && InstallModuleTimeout.Value != DefaultInstallModuleTimeout);
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new RemoteDeploymentOptions
            {
                InstallModuleTimeout = InstallModuleTimeout == DefaultInstallModuleTimeout
                    ? default(int?)
                    : InstallModuleTimeout
            };
        }
    }
}
