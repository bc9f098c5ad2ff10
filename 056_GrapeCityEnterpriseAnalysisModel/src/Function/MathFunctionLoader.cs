/*
 * Registers the Power, Round, Trunc, Sqrt and Abs scalar builders with the function table.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class MathFunctionLoader:FunctionLoader
    {
        internal override void RegisteredFunctions()
        {
            Registered<PowerFunctionBuilder>();
            Registered<RoundFunctionBuilder>();
            Registered<TruncFunctionBuilder>();
            Registered<SqrtFunctionBuilder>();
            Registered<AbsFunctionBuilder>();
        }
    }
}
