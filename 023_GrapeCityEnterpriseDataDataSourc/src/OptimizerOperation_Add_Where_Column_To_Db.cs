/*
 * Collects the column names referenced in the original WHERE clause; when the database select is
 * rewritten, it appends the expressions Helper.SearchAndAddColumns returns for them to its
 * columns, leaving the memory select as is.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using System.Data;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlOptimize
{
    internal class OptimizerOperation_Add_Where_Column_To_Db : OptimizerOperation
    {
        public OptimizerOperation_Add_Where_Column_To_Db(SelectStatement originSelect)
        {
            var whereColumnNames = Helper.GetColumnReferences(originSelect.Where, false).Select(col => col.ColumnName).ToList();

            this.DbSelectChanges = select =>
            {
                Helper.SearchAndAddColumns(select.Columns, whereColumnNames).ForEach(newExp => select.Columns.Add(newExp));
                return select;
            };
            this.MemSelectChanges = select => select;
        }

    }

}
