using System;

namespace ConfigMigration.Configuration.V50
{
    /// <summary>
    /// Identity server storage. It always serializes, but the storage fields are cleared when the
    /// provider refers to the other host.
    /// </summary>
    public class IdentityServerNode : DataStorage
    {
        private const IdentityServerProvider DefaultProvider = IdentityServerProvider.Server;
        public string Provider { get; set; } = DefaultProvider.ToString();

        protected override string DefaultDatabase
        {
            get => "wynis";
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Release 4.0 is left out of the build, so migrating from it is compiled only with V40 defined.
#if V40
            if (prevNode is global::ConfigMigration.Configuration.V40.IdentityServerNode service)
            {
                Provider = service.Provider;
                StorageType = service.StorageType ?? DefaultStorageType;
                // Fills in a local connection string when none was migrated. The database name
                // comes from DefaultDatabase.
                ConnectionString = service.ConnectionString ?? $"Host=localhost;Port=5444;UserName=cyravex-enterprise;Password=PLACEHOLDER_DB_PASSWORD;Database={DefaultDatabase};";
                return this;
            }
#endif
            return null;
        }

        public override bool NeedSerialize(IConfigNode root)
        {
            return true;
        }

        public override IConfigNode Simplize(IConfigNode root)
        {

            var service = new IdentityServerNode
            {
                Provider = string.IsNullOrEmpty(Provider) ? IdentityServerProvider.Server.ToString() : Provider,
            };
            // A Portal root whose provider is Server, or empty, and a Server root whose provider
            // is Portal both drop storage settings, because the other side owns them. The provider
            // names are compared case-insensitively.
            if ((root is Portal && (string.IsNullOrEmpty(Provider) || string.Equals(Provider,IdentityServerProvider.Server.ToString(), StringComparison.OrdinalIgnoreCase))) || (root is Server && string.Equals(Provider, IdentityServerProvider.Portal.ToString(), StringComparison.OrdinalIgnoreCase)))
            {
                service.StorageType = null;
                service.ConnectionString = null;
            }
            else
            {
                service.StorageType = string.IsNullOrEmpty(StorageType) ? DefaultStorageType : StorageType;
                service.ConnectionString = string.IsNullOrEmpty(ConnectionString) ? $"Host=localhost;Port=5444;UserName=cyravex-enterprise;Password=PLACEHOLDER_DB_PASSWORD;Database={DefaultDatabase};" : ConnectionString;
            }
            // Only true is kept, and false or null is omitted.
            service.HideCyravexIcon = HideCyravexIcon == true ? HideCyravexIcon : null;
            service.HideTrialKeyButton = HideTrialKeyButton == true ? HideTrialKeyButton : (bool?)null;
            return service;
        }

        private const bool DefaultHideCyravexIcon = false;
        public bool? HideCyravexIcon { get; set; } = DefaultHideCyravexIcon;

        private const bool DefaultHideTrialKeyButton = false;
        public bool? HideTrialKeyButton { get; set; } = DefaultHideTrialKeyButton;
    }
}
