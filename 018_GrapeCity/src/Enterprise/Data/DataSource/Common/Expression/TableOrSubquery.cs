/*
 * Table reference that extends a qualified name with an alias and a keyword flag, and can point to
 * a nested SELECT or a table-valued function.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    public class TableOrSubquery : QualifiedTableName
    {
        public string Alias { get; set; }

        public bool IsKeyword { get; set; }

        public SelectStatement SubQueryStatement { get; set; }

        public TableValuedFunctionQuery TableValuedFunctionQuery { get; set; }
    }
}
