/*
 * Gathers the column names used by the original GROUP BY and HAVING, then makes the database
 * select's column list carry them by appending whatever Helper.SearchAndAddColumns yields against
 * its current columns; the in-memory select passes through untouched.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using System.Data;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlOptimize
{
    internal class OptimizerOperation_Add_GroupBy_Column_To_Db : OptimizerOperation
    {
        public OptimizerOperation_Add_GroupBy_Column_To_Db(SelectStatement originSelect)
        {
            var groupByColumnNames = originSelect.Groupby.Columns.SelectMany(s => Helper.GetColumnReferences(s, true))
                .Select(c => c.ColumnName)
                .ToList();
            // HAVING is optional, so its column names are added only when a HAVING clause exists,
            // and duplicate names are kept.
            if (originSelect.Groupby.Having != null)
            {
                groupByColumnNames.AddRange(Helper.GetColumnReferences(originSelect.Groupby.Having, false).Select(c => c.ColumnName));
            }
            this.DbSelectChanges = select =>
            {
                Helper.SearchAndAddColumns(select.Columns, groupByColumnNames).ForEach(newExp => select.Columns.Add(newExp));
                return select;
            };
            this.MemSelectChanges = select => select;
        }

    }
}
