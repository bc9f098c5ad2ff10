/*
 * Declares Replace as a three-argument text function returning a string.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class ReplaceFunctionBuilder : BaseTextFunctionBuilder
    {
        public ReplaceFunctionBuilder() : base("Replace", 3)
        {
        }
    }
}
