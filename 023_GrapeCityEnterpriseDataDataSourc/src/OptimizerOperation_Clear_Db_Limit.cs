/*
 * Strips both limit and offset from the database select and leaves the memory select unchanged;
 * offset goes too, since an offset left without its limit would still skip rows.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlOptimize
{
    internal class OptimizerOperation_Clear_Db_Limit : OptimizerOperation
    {
        public OptimizerOperation_Clear_Db_Limit(SelectStatement originSelect)
        {
            this.DbSelectChanges = select =>
            {
                select.Limit = null;
                select.Offset = null;
                return select;
            };

            this.MemSelectChanges = select => select;
        }
    }
}
