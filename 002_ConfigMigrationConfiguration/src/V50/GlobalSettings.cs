using System.Collections.Generic;

namespace ConfigMigration.Configuration.V50
{
    /// <summary>
    /// Global settings. Setting EnableEncryptedConnectionString also switches EncryptionContext, so
    /// assignment order affects later Encode and Decode calls.
    /// </summary>
    public class GlobalSettings : BasicServiceSettings
    {
        private const bool DefaultEnableEncryptedConnectionString = false;

        private bool? _enableEncryptedConnectionString = DefaultEnableEncryptedConnectionString;

        [System.ComponentModel.DefaultValue(DefaultEnableEncryptedConnectionString)]
        public bool? EnableEncryptedConnectionString
        {
            get => _enableEncryptedConnectionString;

            set
            {
                _enableEncryptedConnectionString = value;
                // A null value turns encryption off, because the default is false.
                EncryptionContext.EnableEncryptedConnectionString = value.GetValueOrDefault(DefaultEnableEncryptedConnectionString);
            }
        }

        private const string DefaultPathBase = null;
        [System.ComponentModel.DefaultValue(DefaultPathBase)]
        public string PathBase { get; set; }

        public override IConfigNode Simplize(IConfigNode root)
        {
            var ret = new GlobalSettings();
            FillObject(root, ret);
            // Only true is kept. False and null are both dropped, and this setter also resets the
            // global switch to false.
            ret.EnableEncryptedConnectionString = EnableEncryptedConnectionString == true ? EnableEncryptedConnectionString : null;
            // Whitespace-only PathBase is treated as unset.
            ret.PathBase = string.IsNullOrWhiteSpace(this.PathBase) ? null : this.PathBase;
            return ret;
        }

        public override bool NeedSerialize(IConfigNode root)
        {
            return true;
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Release 4.0 is left out of the build, so migrating from it is compiled only with V40 defined.
#if V40
            if (prevNode != null)
            {
                base.MigrateFromPrevious(prevNode, root);
                var settings = (global::ConfigMigration.Configuration.V40.GlobalSettings)prevNode;
                this.IdentityServerUrl = settings.IdentityServerUrl;
                this.Command = settings.Command;
                // LogLevel is built from the whole previous settings node rather than from a
                // single field.
                this.LogLevel = (LogLevel)new LogLevel().MigrateFromPrevious(settings, root);
                this.TryRestartCount = settings.TryRestartCount;
                this.EnableHealthCheck = settings.EnableHealthCheck;
                this.RedirectOutputOfService = settings.RedirectOutputOfService;
                // Migrated settings always start with encryption off and no PathBase. This also
                // sets the global switch.
                this.EnableEncryptedConnectionString = DefaultEnableEncryptedConnectionString;
                this.PathBase = DefaultPathBase;
                
                return this;
            }
#endif

            return null;
        }
    }
}
