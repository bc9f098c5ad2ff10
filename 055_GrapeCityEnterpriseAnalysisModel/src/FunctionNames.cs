/*
 * Holds the function-name constants used when building filter expression trees.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter
{
  static class FunctionNames
  {
    internal const string And = "And";
    internal const string EqualTo = "EqualTo";
    public const string In = "In";
  }
}
