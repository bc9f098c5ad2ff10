/*
 * Turns each memory select column into a bare column reference named by its alias, or by its
 * column name when the alias is null or empty; an expression aliased Total becomes a plain Total.
 * The database select is unchanged.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlOptimize
{
    internal class OptimizerOperation_Package_ColumnExpressions_To_DbSelect : OptimizerOperation
    {
        public OptimizerOperation_Package_ColumnExpressions_To_DbSelect(SelectStatement originSelect)
        {
            this.DbSelectChanges = select => select;
            this.MemSelectChanges = select =>
            {
                select.Columns = select.Columns.Select(c => new GrapeCity.Enterprise.Data.DataSource.Common.Expression.ColumnExpression { ColumnName = string.IsNullOrEmpty(c.Alias) ? c.ColumnName : c.Alias }).ToList();
                return select;
            };
        }
    }
}
