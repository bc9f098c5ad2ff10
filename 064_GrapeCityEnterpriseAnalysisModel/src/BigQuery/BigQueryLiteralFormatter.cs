/*
 * Writes C# constants as BigQuery literals. Integers use the invariant culture, strings are
 * single-quoted with backslash escapes, and DateTime values become PARSE_DATETIME calls whose
 * pattern matches the chosen text format.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using System;
using System.Globalization;


namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.BigQuery
{
    internal sealed class BigQueryLiteralFormatter : LiteralFormatter
    {
        protected override string FormatInteger(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        protected override string FormatString(string value)
        {
            // Backslashes are doubled before quotes are escaped, so it's becomes 'it\'s'. In the
            // other order, the backslash added for the quote would itself be doubled, ending the
            // string early.
            return $"'{value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("`", "\\`")}'";
        }

        protected override string FormatDateTime(DateTime value)
        {
            string formatString;
            string prefix;
            // The millisecond value picks the pattern: a whole-second value uses %S with
            // yyyy-MM-dd HH:mm:ss, and any other value uses %E3S with three fractional digits, so
            // 250 ms is written as ss.250.
            if (value.Millisecond == 0)
            {
                prefix = "PARSE_DATETIME('%Y-%m-%d %H:%M:%S' , {0})";
                formatString = "yyyy-MM-dd HH:mm:ss";
            }
            else
            {
                prefix = "PARSE_DATETIME('%Y-%m-%d %H:%M:%E3S' , {0})";
                formatString = "yyyy-MM-dd HH:mm:ss.fff";
            }

            // The value is formatted with the invariant culture, so the calendar and digits
            // always match what the pattern accepts.
            string str1 = $"'{value.ToString(formatString, CultureInfo.InvariantCulture)}'";
            return string.Format(prefix, str1);
        }
    }
}
