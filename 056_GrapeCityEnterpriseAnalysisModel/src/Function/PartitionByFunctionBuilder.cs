/*
 * Names the PartitionBy clause allowed only inside window functions.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class PartitionByFunctionBuilder: BaseWindowDescriptionFunctionBuilder
    {
        public override string FunctionName => "PartitionBy";
    }
}
