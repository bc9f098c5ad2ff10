namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    /// <summary>
    /// SQL keywords, function names and window kinds used when the calculated-value stages are written.
    /// </summary>
    internal static class Constants
    {
        public const string AggregationFunctionSum = "SUM";
        public const string AggregationFunctionCast = "CAST";
        public const string DoubleDataType = "DOUBLE";
        public const string KeywordAs = "AS";
        public const string KeywordOver = "OVER";
        public const string KeywordOrderBy = "ORDER BY";
        public const string KeywordBetween = "BETWEEN";
        public const string KeywordPreceding = "PRECEDING";
        public const string KeywordFollowing = "FOLLOWING";
        public const string KeywordAnd = "AND";
        public const string Running = "Running";
        public const string Moving = "Moving";
    }
}
