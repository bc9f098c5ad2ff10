/*
 * Points to the MemoryDB endpoint and carries its credentials. NeedSerialize is true when the URI
 * differs ignoring case or when Auth needs writing. Simplize always keeps the URI and keeps Auth
 * only in simplified form. MigrateFromPrevious ignores the previous node and returns a new node
 * with this instance's URI and the same Auth reference.
 */
using System;
using System.ComponentModel;

namespace ConfigMigration.Configuration.V51
{
    public class MemoryDBProxy : IConfigNode
    {
        public const string DefaultURI = "http://localhost:51987";

        [DefaultValue(DefaultURI)] public string URI { get; set; } = DefaultURI;

        public MemoryServiceAuth Auth { get; set; } = new MemoryServiceAuth();

        public bool NeedSerialize(IConfigNode root)
        {
            return !string.Equals(URI, DefaultURI, StringComparison.OrdinalIgnoreCase) || (Auth != null && Auth.NeedSerialize(root));
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new MemoryDBProxy()
            {
                URI = URI,
                Auth = Auth != null && Auth.NeedSerialize(root) ? (MemoryServiceAuth) Auth.Simplize(root) : null
            };
        }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            return new MemoryDBProxy()
            {
                URI = URI,
                Auth = Auth
            };
        }
    }
}
