
/*
 * Describes one font directory and whether its subdirectories are included; migration copies both
 * values from a V51 folder, simplification returns a fresh copy, and the node always asks to be
 * serialized.
 */
namespace ConfigMigration.Configuration.V60
{
    public class FontFolder : IConfigNode
    {
        public string Path { get; set; }
        public bool Recurse { get; set; }
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is Configuration.V51.FontFolder node)
            {
                Path = node.Path;
                Recurse = node.Recurse;
                return this;
            }

            return this;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return true;
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new FontFolder() {Path = Path, Recurse = Recurse};
        }
    }
}
