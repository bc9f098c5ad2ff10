namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor
{
    /// <summary>
    /// Names of the functions and operators the in-memory SQL executor knows, grouped the way the
    /// executor dispatches them. Upper case; callers compare case-insensitively.
    /// </summary>
    public static class SqlConstants
    {
        public static readonly string[] AggregationFunctions =
        {
            "SUM", "COUNT", "MIN", "MAX", "AVG", "COUNT_DISTINCT"
        };

        public static readonly string[] MathematicFunctions =
        {
            "ABS", "ACOS", "ASIN", "ATAN", "ATN2", "CEILING", "COS", "COT", "DEGREES", "EXP", "FLOOR", "LOG", "LOG10",
            "PI", "POWER", "RADIANS", "RAND", "ROUND", "SIGN", "SIN", "SQRT", "SQUARE", "TAN"
        };

        public static readonly string[] StringFunctions =
        {
            "CONCAT", "FORMAT", "INDEXOF", "ISNULL", "LEFT", "LEN", "LOWER", "LTRIM", "REPLACE", "REPLICATE", "REVERSE",
            "RIGHT", "RTRIM", "SUBSTRING", "TOSTRING", "TRIM", "UPPER", "TOTIMESPANSTRING"
        };

        public static readonly string[] DateTimeFunctions =
        {
            "DATEADD", "DATEDIFF", "DATEFROMPARTS", "DATEPART", "EOMONTH", "GETDATE", "GETUTCDATE"
        };

        public static readonly string[] AdvancedFunctions =
        {
            "ARRAY", "CATEGORY", "CUSTOMCATEGORY", "FISCALYEAR", "FISCALMONTH", "FISCALQUARTER", "JSONVALUE", "JSONQUERY", "GETITEM"
        };

        public static readonly string[] VBFunctions =
        {
            "CBOOL", "CBYTE", "CCHAR", "CDATE", "CDBL", "CDEC", "CINT", "CLNG", "COBJ", "CSHORT", "CSNG", "CSTR", "FIX", "HEX",
            "INT", "OCT", "STR", "VAL", "ASC", "ASCW", "CHR", "CHRW", "FILTER", "FORMATCURRENCY", "FORMATDATETIME",
            "FORMATNUMBER", "FORMATPERCENT", "GETCHAR", "INSTR", "INSTRREV", "JOIN", "LCASE", "LSET", "MID", "RSET", "SPACE",
            "SPLIT", "STRCOMP", "STRDUP", "STRREVERSE", "UCASE", "STRLIKE", "STRLIKEBINARY", "STRLIKETEXT", "DATESERIAL",
            "DATESTRING", "DATEVALUE", "DAY", "HOUR", "MINUTE", "MONTH", "MONTHNAME", "NOW", "SECOND", "TIMEOFDAY", "TIMER",
            "TIMESERIAL", "TIMESTRING", "TIMEVALUE", "TODAY", "WEEKDAY", "WEEKDAYNAME", "YEAR", "RND", "CHOOSE", "IIF",
            "SWITCH", "PARTITION", "ISARRAY", "ISDATE", "ISNOTHING", "ISNUMERIC", "ISERROR", "ISDBNULL", "DDB", "FV", "IPMT",
            "NPER", "PMT", "PPMT", "PV", "RATE", "SLN", "SYD"
        };

        public static readonly string[] ComparisonOperators =
        {
            "=", "!=", "<>", ">", ">=", "<", "<="
        };
    }
}
