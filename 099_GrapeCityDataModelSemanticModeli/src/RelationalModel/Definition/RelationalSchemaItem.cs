/*
 * Adds a schema name to SchemaItem. The one-argument constructor leaves Schema null for items that
 * have no schema qualifier.
 */
namespace GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition
{
    using SemanticModeling.Data.Definition;

    public abstract class RelationalSchemaItem : SchemaItem
    {
        protected RelationalSchemaItem(string name)
            : base(name)
        {
        }

        protected RelationalSchemaItem(string schema, string name)
            : base(name)
        {
            Schema = schema;
        }

        public string Schema { get; private set; }
    }
}
