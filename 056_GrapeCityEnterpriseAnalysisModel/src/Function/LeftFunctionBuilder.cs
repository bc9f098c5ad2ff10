/*
 * Declares Left as a two-argument text function.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class LeftFunctionBuilder : BaseTextFunctionBuilder
    {
        public LeftFunctionBuilder() : base("Left", 2)
        {
        }
    }
}
