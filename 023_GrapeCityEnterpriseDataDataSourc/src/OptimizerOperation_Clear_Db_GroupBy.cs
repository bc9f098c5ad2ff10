/*
 * Removes GROUP BY from the database select and leaves the memory select unchanged, then registers
 * OptimizerOperation_Add_GroupBy_Column_To_Db as a tailing operation so the grouping and HAVING
 * columns reach the database column list.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlOptimize
{
    internal class OptimizerOperation_Clear_Db_GroupBy : OptimizerOperation
    {
        public OptimizerOperation_Clear_Db_GroupBy(SelectStatement originSelect)
        {
            this.DbSelectChanges = select =>
            {
                select.Groupby = null;
                return select;
            };

            this.MemSelectChanges = select => select;

            this.AddTailingOperation(new OptimizerOperation_Add_GroupBy_Column_To_Db(originSelect));

        }
    }
}
