/*
 * Holds the parameter context that one query execution passes to all its stages.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor
{
    public class GlobalExecuteContext
    {
        public ParameterContext ParameterContext;
    }
}
