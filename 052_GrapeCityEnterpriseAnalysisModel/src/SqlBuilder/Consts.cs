namespace GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder
{
    /// <summary>Text pieces shared by the SQL statement writers.</summary>
    internal static class Consts
    {
        internal const string Indent4Spaces = "    ";
    }
}
