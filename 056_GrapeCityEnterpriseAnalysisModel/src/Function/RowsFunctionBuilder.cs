/*
 * Names the Rows clause allowed only inside window functions.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class RowsFunctionBuilder: BaseWindowDescriptionFunctionBuilder
    {
        public override string FunctionName => "Rows";
    }
}
