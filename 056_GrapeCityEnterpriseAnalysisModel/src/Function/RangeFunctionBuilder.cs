/*
 * Names the Range clause allowed only inside window functions.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class RangeFunctionBuilder: BaseWindowDescriptionFunctionBuilder
    {
        public override string FunctionName => "Range";
    }
}
