/*
 * Holds a table name together with the database it belongs to.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    public class QualifiedTableName
    {
        public string Name { get; set; }

        public string Database { get; set; }
    }
}
