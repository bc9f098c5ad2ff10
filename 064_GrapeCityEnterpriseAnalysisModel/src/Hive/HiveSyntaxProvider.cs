using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.Hive
{
    /// <summary>
    /// Hive SQL: backtick-quoted identifiers and TRUE/FALSE constants.
    /// </summary>
    internal sealed class HiveSyntaxProvider : SyntaxProvider
    {
        private readonly LiteralFormatter _formatter = new HiveLiteralFormatter();
        private readonly FunctionFormatter _functionFormatter = new HiveFunctionFormatter();

        public override LiteralFormatter LiteralFormatter => _formatter;

        public override FunctionFormatter FunctionFormatter => _functionFormatter;

        public override string DelimitedIdentifierFormat => "`{0}`";

        public override string TrueConstant => "TRUE";

        public override string FalseConstant => "FALSE";
    }

    internal sealed class HiveLiteralFormatter : LiteralFormatter
    {
        protected override string FormatString(string value)
        {
            return string.Format("'{0}'", value.Replace("\\", "\\\\").Replace("'", "\\'"));
        }

        protected override string TrueConstant => "TRUE";

        protected override string FalseConstant => "FALSE";
    }

    internal sealed class HiveFunctionFormatter : FunctionFormatter
    {
        public override string FormatDateAdd(string interval, string units, string datetime)
        {
            interval = interval.Replace("'", string.Empty).ToUpperInvariant();
            switch (interval)
            {
                case "YEAR":
                    return string.Format("(ADD_MONTHS({0}, ({1}) * 12))", datetime, units);
                case "QUARTER":
                    return string.Format("(ADD_MONTHS({0}, ({1}) * 3))", datetime, units);
                case "MONTH":
                    return string.Format("(ADD_MONTHS({0}, {1}))", datetime, units);
                case "WEEK":
                    return string.Format("(DATE_ADD({0}, ({1}) * 7))", datetime, units);
                case "DAY":
                case "DAYOFYEAR":
                case "WEEKDAY":
                    return string.Format("(DATE_ADD({0}, {1}))", datetime, units);
                case "HOUR":
                    return string.Format("(FROM_UNIXTIME(UNIX_TIMESTAMP({0}) + ({1}) * 3600))", datetime, units);
                case "MINUTE":
                    return string.Format("(FROM_UNIXTIME(UNIX_TIMESTAMP({0}) + ({1}) * 60))", datetime, units);
                case "SECOND":
                    return string.Format("(FROM_UNIXTIME(UNIX_TIMESTAMP({0}) + ({1})))", datetime, units);
            }
            throw new System.NotSupportedException(interval);
        }

        public override string FormatDateDiff(string interval, string startDate, string endDate)
        {
            interval = interval.Replace("'", string.Empty).ToUpperInvariant();
            switch (interval)
            {
                case "YEAR":
                    return string.Format("(YEAR({0}) - YEAR({1}))", endDate, startDate);
                case "QUARTER":
                    return string.Format("(((YEAR({0}) - YEAR({1})) * 12 + MONTH({0}) - MONTH({1})) DIV 3)", endDate, startDate);
                case "MONTH":
                    return string.Format("((YEAR({0}) - YEAR({1})) * 12 + MONTH({0}) - MONTH({1}))", endDate, startDate);
                case "WEEK":
                    return string.Format("(DATEDIFF({0}, {1}) DIV 7)", endDate, startDate);
                case "DAY":
                case "DAYOFYEAR":
                case "WEEKDAY":
                    return string.Format("(DATEDIFF({0}, {1}))", endDate, startDate);
                case "HOUR":
                    return string.Format("((UNIX_TIMESTAMP({0}) - UNIX_TIMESTAMP({1})) DIV 3600)", endDate, startDate);
                case "MINUTE":
                    return string.Format("((UNIX_TIMESTAMP({0}) - UNIX_TIMESTAMP({1})) DIV 60)", endDate, startDate);
                case "SECOND":
                    return string.Format("(UNIX_TIMESTAMP({0}) - UNIX_TIMESTAMP({1}))", endDate, startDate);
            }
            throw new System.NotSupportedException(interval);
        }

        public override string FormatNow() => "(CURRENT_TIMESTAMP)";

        public override string FormatToday() => "(CURRENT_DATE)";

        public override string FormatDay(string date) => string.Format("(DAY({0}))", date);

        public override string FormatMonth(string date) => string.Format("(MONTH({0}))", date);

        public override string FormatYear(string date) => string.Format("(YEAR({0}))", date);

        public override string FormatDayOfWeek(string date) => string.Format("(CAST(DATE_FORMAT({0}, 'u') AS INT) % 7 + 1)", date);

        public override string FormatDayOfYear(string date) => string.Format("(CAST(DATE_FORMAT({0}, 'D') AS INT))", date);

        public override string FormatQuarter(string date) => string.Format("(QUARTER({0}))", date);

        public override string FormatHour(string date) => string.Format("(HOUR({0}))", date);

        public override string FormatMinute(string date) => string.Format("(MINUTE({0}))", date);

        public override string FormatSecond(string date) => string.Format("(SECOND({0}))", date);

        public override string FormatDate(string year, string month, string day)
            => string.Format("(CAST(CONCAT_WS('-', CAST({0} AS STRING), LPAD(CAST({1} AS STRING), 2, '0'), LPAD(CAST({2} AS STRING), 2, '0')) AS DATE))", year, month, day);

        public override string FormatDateOnly(string date) => string.Format("(TO_DATE({0}))", date);

        public override string FormatDateTime(string year, string month, string day, string hour, string minute)
            => string.Format("(CAST(CONCAT(CONCAT_WS('-', CAST({0} AS STRING), LPAD(CAST({1} AS STRING), 2, '0'), LPAD(CAST({2} AS STRING), 2, '0')), ' ', LPAD(CAST({3} AS STRING), 2, '0'), ':', LPAD(CAST({4} AS STRING), 2, '0'), ':00') AS TIMESTAMP))", year, month, day, hour, minute);

        public override string FormatText(string value, string length) => string.Format("(CAST({0} AS STRING))", value);

        public override string FormatTrunc(string number, string digits) => string.Format("(CAST(({0}) * POW(10, {1}) AS BIGINT) / POW(10, {1}))", number, digits);

        public override string FormatFind(string value, string substring) => string.Format("(INSTR({0}, {1}))", value, substring);

        public override string FormatAggConcat(string aggregate, string sepatator) => string.Format("(CONCAT_WS({1}, COLLECT_LIST({0})))", aggregate, sepatator);
    }
}
