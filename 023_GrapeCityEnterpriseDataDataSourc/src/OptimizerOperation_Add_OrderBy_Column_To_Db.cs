/*
 * Collects the column names referenced by each ORDER BY item of the original select; on the
 * database side it appends the expressions Helper.SearchAndAddColumns returns for them against the
 * current column list, and the memory select is unchanged.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using System.Data;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlOptimize
{
    internal class OptimizerOperation_Add_OrderBy_Column_To_Db : OptimizerOperation
    {
        public OptimizerOperation_Add_OrderBy_Column_To_Db(SelectStatement originSelect)
        {
            var orderByColumnNames = originSelect.Orderby.SelectMany(s => Helper.GetColumnReferences(s.Column, true)).Select(c => c.ColumnName).ToList();

            this.DbSelectChanges = select =>
            {
                Helper.SearchAndAddColumns(select.Columns, orderByColumnNames).ForEach(newExp => select.Columns.Add(newExp));
                return select;
            };
            this.MemSelectChanges = select => select;
        }

    }
}
