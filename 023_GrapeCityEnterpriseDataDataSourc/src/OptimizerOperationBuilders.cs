/*
 * Two optimizer operations, each setting a pair of transforms. The first drops the memory
 * statement and keeps the database statement. The second keeps both statements but removes WHERE
 * from the memory one.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlOptimize;

internal class OptimizerOperation_Delete_Memory : OptimizerOperation
{
    public OptimizerOperation_Delete_Memory(SelectStatement originSelect)
    {
        MemSelectChanges = (select) =>
        {
            select = null;
            // A null memory statement makes ProcessSimpleSelect run the database statement alone.
            return null;
        };
        DbSelectChanges = (select) => select;
    }
}

internal class OptimizerOperation_Clear_Memory_Where : OptimizerOperation
{
    public OptimizerOperation_Clear_Memory_Where(SelectStatement originSelect)
    {
        DbSelectChanges = (select) => select;
        MemSelectChanges = (select) =>
        {
            select.Where = null;
            return select;
        };
    }
}
