/*
 * Union variant that passes true for the union-all flag, under the name UnionAll.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class UnionAllFunctionBuilder: UnionFunctionBuilder
    {
        public override string FunctionName => "UnionAll";

        public UnionAllFunctionBuilder() : base(true)
        {
        }
    }
}
