/*
 * Column context of a table's attribute columns, taken once when the context is built.
 */
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    public class RowContext : ColumnContext
    {
        public RowContext(QueryTable table) :base(table.QueryColumns.OfType<AttributeColumn>())
        {
        }
    }

}
