namespace ConfigMigration
{
    /// <summary>
    /// A node of the settings tree: it converts itself from the node of the release before, tells
    /// whether it differs from its defaults, and returns a copy holding only the non-default values.
    /// </summary>
    public interface IConfigNode
    {
        IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root);

        bool NeedSerialize(IConfigNode root);

        IConfigNode Simplize(IConfigNode root);
    }
}
