/*
 * Replaces the database select's ORDER BY with an empty list rather than null and keeps the memory
 * select unchanged. It then registers OptimizerOperation_Add_OrderBy_Column_To_Db so the ordering
 * columns are still selected from the database.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlOptimize
{
    internal class OptimizerOperation_Clear_Db_OrderBy : OptimizerOperation
    {
        public OptimizerOperation_Clear_Db_OrderBy(SelectStatement originSelect)
        {
            this.DbSelectChanges = select =>
            {
                select.Orderby = new List<OrderbyColumn>();
                return select;
            };

            this.MemSelectChanges = select => select;

            this.AddTailingOperation(new OptimizerOperation_Add_OrderBy_Column_To_Db(originSelect));
        }
    }
}
