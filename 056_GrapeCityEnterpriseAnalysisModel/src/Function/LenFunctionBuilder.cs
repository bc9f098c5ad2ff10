/*
 * Declares Len as a one-argument text function, passed on with the query name Length, that returns
 * an integer instead of a string.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class LenFunctionBuilder : BaseTextFunctionBuilder
    {
        public override GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions.DataType ReturnDataType => DataType.Integer;
        public LenFunctionBuilder() : base("Len", "Length", 1)
        {
        }
    }
}
