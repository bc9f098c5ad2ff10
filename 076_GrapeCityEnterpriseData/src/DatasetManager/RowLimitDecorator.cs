/*
 * Limits a TableContext by calling its Limit with a start of zero and a new GlobalExecuteContext.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;

namespace GrapeCity.Enterprise.Data.DatasetManager;

class RowLimitDecorator
{
    public static TableContext ApplyRowLimit(TableContext tableContext, int rowLimit)
    {
        return tableContext.Limit(0, rowLimit, new GlobalExecuteContext());
    }
}
