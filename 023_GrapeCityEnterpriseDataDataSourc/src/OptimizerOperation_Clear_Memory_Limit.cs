/*
 * Clears limit and offset together on the memory select only and passes the database select
 * through unchanged; the constructor does not read originSelect.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlOptimize
{
    internal class OptimizerOperation_Clear_Memory_Limit : OptimizerOperation
    {
        public OptimizerOperation_Clear_Memory_Limit(SelectStatement originSelect)
        {
            this.DbSelectChanges = select => select;
            this.MemSelectChanges = select =>
            {
                select.Limit = null;
                select.Offset = null;
                return select;
            };
        }
    }
}
