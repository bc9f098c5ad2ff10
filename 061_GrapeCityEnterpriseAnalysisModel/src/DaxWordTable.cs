namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>The punctuation that DAX text is written with.</summary>
    internal static class DaxWordTable
    {
        public const string LeftSquareBracket = "[";
        public const string RightSquareBracket = "]";
        public const string SingleQuote = "'";
        public const string DoubleQuote = "\"";
    }
}
