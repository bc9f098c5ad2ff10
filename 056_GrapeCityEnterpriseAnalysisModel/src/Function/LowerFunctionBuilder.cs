/*
 * Declares Lower as a one-argument text function returning a string.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class LowerFunctionBuilder : BaseTextFunctionBuilder
    {
        public LowerFunctionBuilder() : base("Lower", 1)
        {
        }
    }
}
