/*
 * Registers thirteen text function builders, covering concatenation, substrings, case, length,
 * trimming, search and numeric conversion, by calling the inherited Registered method once per
 * builder type.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class TextFunctionLoader : FunctionLoader
    {
        internal override void RegisteredFunctions()
        {
            Registered<ConcateNateFunctionBuilder>();
            Registered<LeftFunctionBuilder>();
            Registered<RightFunctionBuilder>();
            Registered<LowerFunctionBuilder>();
            Registered<UpperFunctionBuilder>();
            Registered<LenFunctionBuilder>();

            Registered<MidFunctionBuilder>();
            Registered<ReplaceFunctionBuilder>();
            Registered<LeftTrimFunctionBuilder>();
            Registered<RightTrimFunctionBuilder>();
            Registered<TrimFunctionBuilder>();

            Registered<FindFunctionBuilder>();
            Registered<ValueFunctionBuilder>();
        }
    }
}
