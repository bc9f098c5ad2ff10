/*
 * Configures the identity server's provider, storage and UI flags on top of DataStorage, and
 * overrides DataStorage's default database name. MigrateFromPrevious copies a V50
 * IdentityServerNode and fills a null storage type, connection string or flag with its default.
 * Simplize nulls Provider and the flags when they are at their defaults but fills an empty storage
 * type or connection string with its default, so the connection details are always written out.
 */
namespace ConfigMigration.Configuration.V51
{
    public class IdentityServerNode : DataStorage
    {
        private const IdentityServerProvider DefaultProvider = IdentityServerProvider.Internal;
        private const bool DefaultHideCyravexIcon = false;
        private const bool DefaultHideTrialKeyButton = false;

        public string Provider { get; set; } = IdentityServerProvider.Internal.ToString();

        public bool? HideCyravexIcon { get; set; } = DefaultHideCyravexIcon;

        public bool? HideTrialKeyButton { get; set; } = DefaultHideTrialKeyButton;

        protected override string DefaultDatabase => "wynis";

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V50.IdentityServerNode identityServerNode)
            {
                // Only an exact, case-sensitive match on the External name is kept; any other
                // value, including null or a differently cased string, becomes Internal.
                Provider = (identityServerNode.Provider == IdentityServerProvider.External.ToString()) ? IdentityServerProvider.External.ToString() : IdentityServerProvider.Internal.ToString();
                StorageType = identityServerNode.StorageType ?? DefaultStorageType;
                // A null connection string is replaced by a built-in local connection string that
                // ends with DefaultDatabase.
                ConnectionString = identityServerNode.ConnectionString ?? "Host=localhost;Port=5444;UserName=cyravex-enterprise;Password=DB_PASSWORD_PLACEHOLDER;Database=" + DefaultDatabase + ";";
                HideCyravexIcon = (identityServerNode.HideCyravexIcon == null) ? DefaultHideCyravexIcon : identityServerNode.HideCyravexIcon;
                HideTrialKeyButton = (identityServerNode.HideTrialKeyButton == null) ? DefaultHideTrialKeyButton : identityServerNode.HideTrialKeyButton;

                return this;
            }
            return null;
        }

        public override bool NeedSerialize(IConfigNode root) => true;

        public override IConfigNode Simplize(IConfigNode root)
        {
            var identityServer = new IdentityServerNode
            {
                Provider = (string.IsNullOrEmpty(Provider) || Provider.Equals(IdentityServerProvider.Internal.ToString(), System.StringComparison.OrdinalIgnoreCase)) ? null : Provider,
                StorageType = (string.IsNullOrEmpty(StorageType)) ? DefaultStorageType : StorageType,
                ConnectionString = (string.IsNullOrEmpty(ConnectionString)) ? "Host=localhost;Port=5444;UserName=cyravex-enterprise;Password=DB_PASSWORD_PLACEHOLDER;Database=" + DefaultDatabase + ";" : ConnectionString,
                HideCyravexIcon = HideCyravexIcon == true ? HideCyravexIcon : null,
                HideTrialKeyButton = HideTrialKeyButton == true ? HideTrialKeyButton : (bool?)null
            };

            return identityServer;
        }
    }
}
