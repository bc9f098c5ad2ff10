/*
 * Drops the WHERE clause from the database select and keeps the memory select unchanged, then
 * registers OptimizerOperation_Add_Where_Column_To_Db so the columns the filter reads are still
 * fetched.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlOptimize
{
    internal class OptimizerOperation_Clear_Db_Where : OptimizerOperation
    {
        public OptimizerOperation_Clear_Db_Where(SelectStatement originSelect)
        {
            this.DbSelectChanges = select =>
            {
                select.Where = null;
                return select;
            };

            this.MemSelectChanges = select => select;

            this.AddTailingOperation(new OptimizerOperation_Add_Where_Column_To_Db(originSelect));
        }
    }
}
