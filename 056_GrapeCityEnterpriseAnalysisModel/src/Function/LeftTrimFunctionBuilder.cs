/*
 * Declares LeftTrim as a one-argument text function returning a string.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class LeftTrimFunctionBuilder : BaseTextFunctionBuilder
    {
        public LeftTrimFunctionBuilder() : base("LeftTrim", 1)
        {
        }
    }
}
