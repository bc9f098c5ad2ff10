/*
 * Describes which catalog, schema and item a schema query is narrowed to. The two-argument
 * constructor passes a null catalog.
 */
namespace GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition
{
    using Data.Definition;

    public sealed class SchemaFilter : ISchemaFilter
    {
        public SchemaFilter(string schemaName, string schemaItemName)
            : this(schemaName, schemaItemName, null)
        {
        }

        public SchemaFilter(string schemaName, string schemaItemName, string catalogName)
        {
            // Each empty string becomes null. An empty value and a missing value therefore look
            // the same to anyone reading these properties.
            CatalogName = string.IsNullOrEmpty(catalogName) ? null : catalogName;
            SchemaName = string.IsNullOrEmpty(schemaName) ? null : schemaName;
            SchemaItemName = string.IsNullOrEmpty(schemaItemName) ? null : schemaItemName;
        }

        public string CatalogName { get; private set; }
        public string SchemaName { get; private set; }
        public string SchemaItemName { get; private set; }
    }
}
