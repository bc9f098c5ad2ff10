/*
 * Renders constant values as MonetDB literal text. Integers are wrapped in an explicit CAST whose
 * type depends on their magnitude. Strings are single-quoted with embedded quotes doubled, and
 * date-times become TIMESTAMP literals.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.MonetDB
{
    internal sealed class MonetDBLiteralFormatter : LiteralFormatter
    {
        protected override string FormatInteger(object value)
        {
            // Values beyond the int range are cast to BIGINT, which holds them.
            var number = Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture);
            // Example: 3000000000 exceeds int.MaxValue and becomes "CAST(3000000000 AS BIGINT)",
            // while 42 becomes "CAST(42 AS INT)". The original value, not the decimal, is written
            // out.
            return String.Format(number > int.MaxValue || number < int.MinValue ? "CAST({0} AS BIGINT)" : "CAST({0} AS INT)", value);
        }

        protected override string FormatString(string value)
        {
            // Doubling each single quote keeps the value inside one literal.
            return String.Format("'{0}'", value.Replace("'", "''"));
        }

        protected override string FormatDateTime(DateTime value)
        {
            // Milliseconds are written only when they are non-zero.
            return String.Format("TIMESTAMP '{0}'",
                value.ToString(value.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
