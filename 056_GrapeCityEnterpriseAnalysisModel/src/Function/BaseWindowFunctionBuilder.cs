/*
 * Common base for window functions that change query context, each returning a numeric value.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal abstract class BaseWindowFunctionBuilder: DaxChangeQueryContextFunctionBuilder
    {
        public override Data.Abstractions.DataType ReturnDataType => DataType.Numeric;
    }
}
