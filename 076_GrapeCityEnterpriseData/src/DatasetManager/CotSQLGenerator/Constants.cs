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
        public const string KeywordAsc = "ASC";
        public const string Running = "Running";
        public const string Moving = "Moving";
    }

    /// <summary>
    /// Keywords of the window clauses written by the raw-table and average-of-average builders.
    /// </summary>
    internal static class LogicalTerms
    {
        public const string OVER = "OVER";
        public const string ORDER_BY = "ORDER BY";
    }

    /// <summary>
    /// Window keyword and functions used for the count and order columns of a pivot.
    /// </summary>
    internal static class MySQLWindowsPartition
    {
        public const string Over = "OVER";
        public const string RowNumber = "ROW_NUMBER";
        public const string Count = "COUNT";
    }
}
