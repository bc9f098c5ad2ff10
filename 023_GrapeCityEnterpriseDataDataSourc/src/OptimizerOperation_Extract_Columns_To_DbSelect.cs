/*
 * Rewrites the database select's column list to the plain columns that the original select list
 * depends on, leaving the memory select unchanged. If any selected column is named "*", the
 * database select simply asks for "*"; otherwise each referenced column name appears once.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlOptimize
{

    internal class OptimizerOperation_Extract_Columns_To_DbSelect : OptimizerOperation
    {
        public OptimizerOperation_Extract_Columns_To_DbSelect(SelectStatement originSelect)
        {
            var connectedColumns = originSelect.Columns.SelectMany(c => Helper.GetColumnReferences(c, false)).ToList();

            // Only the top-level column names are checked here, and on this path the references
            // gathered above go unused.
            if (originSelect.Columns.Any(c => c.ColumnName == "*"))
            {
                this.DbSelectChanges = select =>
                {
                    select.Columns = new List<ColumnExpression> { new ColumnExpression { ColumnName = "*" } };
                    return select;
                };
                this.MemSelectChanges = select => select;
                return;
            }

            // Names that differ only in case collapse to the first one seen, so "Name" and "name"
            // yield a single bare column.
            var colNames = connectedColumns.Select(exp => exp.ColumnName).Distinct(System.StringComparer.InvariantCultureIgnoreCase).ToList();
            this.DbSelectChanges = select =>
            {
                select.Columns = colNames.Select(name => new ColumnExpression { ColumnName = name }).ToList();
                return select;
            };
            this.MemSelectChanges = select => select;
        }
    }
}
