/*
 * Declares RightTrim as a one-argument text function returning a string.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class RightTrimFunctionBuilder : BaseTextFunctionBuilder
    {
        public RightTrimFunctionBuilder() : base("RightTrim", 1)
        {
        }
    }
}
