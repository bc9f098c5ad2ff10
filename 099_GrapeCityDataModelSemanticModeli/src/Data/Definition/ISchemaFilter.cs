namespace GrapeCity.DataModel.SemanticModeling.Data.Definition
{
    /// <summary>
    /// Narrows a schema query to one catalog, schema or item; a null part matches all.
    /// </summary>
    public interface ISchemaFilter
    {
        string CatalogName { get; }
        string SchemaName { get; }
        string SchemaItemName { get; }
    }
}
