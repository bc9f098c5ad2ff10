/*
 * Holds a certificate path and password copied from the 5.1 node. It counts as worth writing only
 * when either value is non-empty.
 */
using System;
using System.ComponentModel;

namespace ConfigMigration.Configuration.V60
{
    public class Certificate : IConfigNode
    {
        private const string DefaultPath = null;
        private const string DefaultPassword = null;

        [DefaultValue(DefaultPath)]
        public string Path { get; set; }

        [DefaultValue(DefaultPassword)]
        public string Password { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Any other prevNode type, including null, makes this return null, so the parent
            // receives a null Certificate.
            if (prevNode is V51.Certificate prevNode1)
            {
                Path = prevNode1.Path;
                Password = prevNode1.Password;
                return this;
            }
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            // Uses an empty check rather than a whitespace check, so a path of " " is still
            // written.
            if (!string.IsNullOrEmpty(Path)) return true;
            if (!String.IsNullOrEmpty(Password)) return true;
            return false;
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            // Empty strings become null, while whitespace-only values are kept.
            return new Certificate()
            {
                Path = String.IsNullOrEmpty(Path) ? null : Path,
                Password = string.IsNullOrEmpty(Password) ? null : Password
            };
        }
    }
}
