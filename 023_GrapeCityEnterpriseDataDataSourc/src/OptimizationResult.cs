/*
 * Extends the primitive SQL optimization result with the names of the output columns and the
 * output table; both properties are settable and start as null.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.SqlOptimizer;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlOptimize
{
    internal class OptimizationResult<T> : PrimitiveSqlOptimizationResult<T> where T:class
    {
        public string[] OutputColumns
        {
            get; set;
        }

        public string OutputTableName
        {
            get; set;
        }
    }
}
