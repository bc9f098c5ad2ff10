/*
 * Input kinds and output shapes for compiled functions.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    public enum CompiledFunctionInputType
    {
        DataScope,
        /// <summary>
        /// Shares the value 0 with DataScope, so comparisons cannot tell the two apart.
        /// </summary>
        GroupRows = DataScope,
        DataRow,
        Constant
    }
    public enum CompiledFunctionOutputType
    {
        SingleValue,
        MultipleValues
    }

}
