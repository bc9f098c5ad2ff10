namespace GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition
{
    /// <summary>
    /// A named constraint of a table: an index or a foreign key.
    /// </summary>
    public abstract class Constraint : RelationalSchemaItem
    {
        protected Constraint(string schema, string name)
            : base(schema, name)
        {
        }
    }

    /// <summary>
    /// A column taking part in an index.
    /// </summary>
    public sealed class IndexedColumn : Data.Definition.SchemaItem
    {
        public IndexedColumn(string name)
            : base(name)
        {
        }
    }
}
