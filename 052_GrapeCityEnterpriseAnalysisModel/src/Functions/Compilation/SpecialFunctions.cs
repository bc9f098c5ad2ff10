/*
 * Holds the Filter name, the same text as FunctionNames.Filter.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation
{
    public static class SpecialFunctions
    {
        public const string FilterFunctionName = "Filter";
    }
}
