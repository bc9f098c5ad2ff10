namespace ConfigMigration.Configuration.V60
{
    /// <summary>
    /// Identity server settings for 6.0, stored through the DataStorage base, with the provider and
    /// two display flags added on top.
    /// </summary>
    public class IdentityServerNode : DataStorage
    {
        /// <summary>
        /// Default identity server provider.
        /// </summary>
        private const IdentityServerProvider DefaultProvider = IdentityServerProvider.Internal;

        /// <summary>
        /// Default hide Cyravex icon.
        /// </summary>
        private const bool DefaultHideCyravexIcon = false;

        /// <summary>
        /// Default hide trial key button.
        /// </summary>
        private const bool DefaultHideTrialKeyButton = false;

        /// <summary>
        /// Gets the default database name.
        /// </summary>
        protected override string DefaultDatabase => "wynis";

        /// <summary>
        /// Copy values from the previous configuration node and return an upgraded node.
        /// </summary>
        /// <param name="prevNode">The previous configuration node.</param>
        /// <param name="root">The root node.</param>
        /// <returns>The upgraded node.</returns>
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V51.IdentityServerNode oldObj)
            {
                // Only an exact, case-sensitive "External" is kept; any other old value, including
                // null or a different casing, becomes Internal.
                Provider = oldObj.Provider ==
                           IdentityServerProvider.External.ToString()
                    ? IdentityServerProvider.External.ToString()
                    : IdentityServerProvider.Internal.ToString();
                // Null old values fall back to the defaults here, so the migrated node always
                // carries a concrete storage type and connection string.
                StorageType = oldObj.StorageType ?? DefaultStorageType;
                ConnectionString = oldObj.ConnectionString ??
                                   $"Host=localhost;Port=5444;UserName=cyravex-enterprise;Password=<database-password>;Database={DefaultDatabase};";
                HideCyravexIcon = oldObj.HideCyravexIcon ?? DefaultHideCyravexIcon;
                HideTrialKeyButton = oldObj.HideTrialKeyButton ?? DefaultHideTrialKeyButton;
                return this;
            }

            // Null tells the caller that the previous node was not a 5.1 identity server node and
            // nothing was migrated.
            return null;
        }

        /// <summary>
        /// Check if this node needs to be serialized.
        /// </summary>
        /// <param name="root">The root node.</param>
        /// <returns>True if this node needs to be serialized.</returns>
        public override bool NeedSerialize(IConfigNode root)
        {
            // This node is always written, even when every value is a default.
            return true;
        }

        /// <summary>
        /// Exclude all the default values.
        /// </summary>
        /// <param name="root">The root node.</param>
        /// <returns>Slimmer node.</returns>
        public override IConfigNode Simplize(IConfigNode root)
        {
            // Provider is dropped when it matches Internal ignoring case, but storage type and
            // connection string are filled with defaults instead of being dropped, so the slim
            // node still carries them.
            return new IdentityServerNode
            {
                Provider = !string.IsNullOrEmpty(Provider) && !Provider
                                .Equals(IdentityServerProvider.Internal.ToString(),
                                    System.StringComparison.OrdinalIgnoreCase)
                    ? Provider
                    : null,
                StorageType = string.IsNullOrEmpty(StorageType) ? DefaultStorageType : StorageType,
                ConnectionString = string.IsNullOrEmpty(ConnectionString)
                    ? $"Host=localhost;Port=5444;UserName=cyravex-enterprise;Password=<database-password>;Database={DefaultDatabase};"
                    : ConnectionString,
                HideCyravexIcon = HideCyravexIcon == DefaultHideCyravexIcon ? null : HideCyravexIcon,
                HideTrialKeyButton = HideTrialKeyButton == DefaultHideTrialKeyButton ? null : HideTrialKeyButton
            };
        }

        /// <summary>
        /// Gets or sets the identity server <see cref="IdentityServerProvider"/> runs under.
        /// </summary>
        public string Provider { get; set; } = IdentityServerProvider.Internal.ToString();

        /// <summary>
        /// Gets or sets a value indicating whether hide Cyravex icon.
        /// </summary>
        public bool? HideCyravexIcon { get; set; } = DefaultHideCyravexIcon;

        /// <summary>
        /// Gets or sets a value indicating whether hide trial key button.
        /// </summary>
        public bool? HideTrialKeyButton { get; set; } = DefaultHideTrialKeyButton;
    }
}
