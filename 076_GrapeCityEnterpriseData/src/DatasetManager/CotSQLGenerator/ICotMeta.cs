/*
 * Table metadata: its quoted schema and name, its columns, and optional sort-column support.
 */
namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    public interface ICotMeta
    {
        string QuotedSchemaAndName { get; }
        ICotColumn[] Columns { get; }
        bool? SupportSortColumns { get; }
    }
}
