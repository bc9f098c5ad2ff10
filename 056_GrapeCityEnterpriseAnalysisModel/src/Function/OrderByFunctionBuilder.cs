/*
 * Names the OrderBy clause allowed only inside window functions.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class OrderByFunctionBuilder: BaseWindowDescriptionFunctionBuilder
    {
        public override string FunctionName => "OrderBy";
    }
}
