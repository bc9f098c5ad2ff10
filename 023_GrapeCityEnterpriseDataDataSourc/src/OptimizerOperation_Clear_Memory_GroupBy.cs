/*
 * Sets GROUP BY to null on the memory select only, while the database select passes through
 * unchanged; the constructor does not read originSelect.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlOptimize
{
    internal class OptimizerOperation_Clear_Memory_GroupBy : OptimizerOperation
    {
        public OptimizerOperation_Clear_Memory_GroupBy(SelectStatement originSelect)
        {
            this.DbSelectChanges = select => select;
            this.MemSelectChanges = select =>
            {
                select.Groupby = null;
                return select;
            };
        }
    }
}
