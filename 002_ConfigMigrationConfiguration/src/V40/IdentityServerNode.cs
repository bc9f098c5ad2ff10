/*
 * Decides which identity provider the V40 configuration uses and whether that provider carries its
 * own storage settings. Migration reads a V32 Portal or Server node. Simplize drops the storage
 * settings when the provider and the root form one of two pairings, and otherwise fills in
 * defaults. The node is always written.
 */
using System;

namespace ConfigMigration.Configuration.V40
{
    public class IdentityServerNode : DataStorage
    {
        private const IdentityServerProvider DefaultProvider = IdentityServerProvider.Server;
        public string Provider { get; set; } = IdentityServerProvider.Server.ToString();
        protected override string DefaultDatabase
        {
            get => "wynis";
        }
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            switch (prevNode)
            {
                case V32.Portal node:
                    // A missing UseEmbeddedIdentityService counts as true, so only an explicit
                    // false yields External.
                    Provider = node.UseEmbeddedIdentityService == null || node.UseEmbeddedIdentityService.Value ? IdentityServerProvider.Portal.ToString() : IdentityServerProvider.External.ToString();
                    StorageType = node.StorageProvider ?? DefaultStorageType;
                    ConnectionString = node.ConnectionString ?? $"Host=localhost;Port=5444;UserName=app-user;Password=<password>;Database={DefaultDatabase};";
                    return this;
                // A V32 server always moves to the Portal provider with no storage of its own.
                case V32.Server _:
                    Provider = IdentityServerProvider.Portal.ToString();
                    StorageType = null;
                    ConnectionString = null;
                    return this;
                default:
                    return null;
            }
        }
        public override bool NeedSerialize(IConfigNode root)
        {
            return true;
        }
        public override IConfigNode Simplize(IConfigNode root)
        {
            var config = new IdentityServerNode() { Provider = string.IsNullOrEmpty(Provider) ? IdentityServerProvider.Server.ToString() : Provider };
            // Storage is cleared for a Portal root with an empty or Server provider, or for a
            // Server root with the Portal provider. The comparisons ignore case, so "portal" under
            // a Server root also clears it.
            if (((root is Portal) && 
                (string.IsNullOrEmpty(Provider) || string.Equals(Provider , IdentityServerProvider.Server.ToString(), StringComparison.OrdinalIgnoreCase))) 
                || (root is Server && string.Equals(Provider , IdentityServerProvider.Portal.ToString(), StringComparison.OrdinalIgnoreCase)))
            {
                config.StorageType = null;
                config.ConnectionString = null;
            }
            else
            {
                // Otherwise, empty values fall back to DefaultStorageType and a localhost
                // connection string naming DefaultDatabase.
                config.StorageType = string.IsNullOrEmpty(StorageType) ? DefaultStorageType : StorageType;
                config.ConnectionString = string.IsNullOrEmpty(ConnectionString) ? $"Host=localhost;Port=5444;UserName=app-user;Password=<password>;Database={DefaultDatabase};" : ConnectionString;
            }
            return config;
        }
    }
}
