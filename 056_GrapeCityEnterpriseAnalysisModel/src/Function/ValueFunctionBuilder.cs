/*
 * Declares Value as a one-argument function with the query name Decimal that returns a number
 * rather than a string.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class ValueFunctionBuilder : BaseTextFunctionBuilder
    {
        public override GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions.DataType ReturnDataType => DataType.Number;
        public ValueFunctionBuilder() : base("Value", "Decimal", 1)
        {
        }
    }
}
