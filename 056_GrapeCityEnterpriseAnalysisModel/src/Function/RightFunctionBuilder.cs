/*
 * Declares Right as a two-argument text function returning a string.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class RightFunctionBuilder : BaseTextFunctionBuilder
    {
        public RightFunctionBuilder() : base("Right", 2)
        {
        }
    }
}
