using GrapeCity.DataModel.SemanticModeling.Diagnostics;

namespace GrapeCity.Enterprise.Server.Semantic
{
    /// <summary>
    /// The trace sources of the semantic server library, one per area.
    /// </summary>
    internal static class DiagContext
    {
        public static readonly DiagSource RestApi = new DiagSource("GrapeCity.Enterprise.Server.Semantic.RestApi");
    }
}
