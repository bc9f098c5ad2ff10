
/*
 * Adds an attribute column built from the given single string to the table.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    public static class QueryTableExtension
    {
        public static void AddAttributeColumn(this QueryTable table, string tableNameAndColumnName)
        {
            table.AddColumn(new AttributeColumn(tableNameAndColumnName));
        }
    }
}
