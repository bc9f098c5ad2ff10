/*
 * Declares Mid as a three-argument text function with the query name Substring.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class MidFunctionBuilder : BaseTextFunctionBuilder
    {
        public MidFunctionBuilder() : base("Mid", "Substring", 3)
        {
        }
    }
}
