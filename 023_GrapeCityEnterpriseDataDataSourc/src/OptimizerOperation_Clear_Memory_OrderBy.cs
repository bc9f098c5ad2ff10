/*
 * Gives the memory select an empty ORDER BY list, not null, while the database select passes
 * through unchanged; unlike OptimizerOperation_Clear_Db_OrderBy, it registers no tailing
 * operation.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlOptimize
{
    internal class OptimizerOperation_Clear_Memory_OrderBy : OptimizerOperation
    {
        public OptimizerOperation_Clear_Memory_OrderBy(SelectStatement originSelect)
        {
            this.DbSelectChanges = select => select;
            this.MemSelectChanges = select =>
            {
                select.Orderby = new List<OrderbyColumn>();
                return select;
            };
        }
    }
}
