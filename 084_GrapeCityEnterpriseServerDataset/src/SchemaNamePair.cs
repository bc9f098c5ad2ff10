namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// A table (or other schema object) name together with the schema it belongs to.
    /// </summary>
    internal readonly struct SchemaNamePair<TSchema, TName>
    {
        public SchemaNamePair(TSchema schema, TName name)
        {
            Schema = schema;
            Name = name;
        }

        public TSchema Schema { get; }

        public TName Name { get; }
    }
}
