/*
 * Renders constant values as DB2 literal text. Integers use invariant-culture digits, strings are
 * single-quoted with embedded quotes doubled, and date-times become TIMESTAMP literals.
 */
using System;
using System.Globalization;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.Db2
{
    internal sealed class Db2LiteralFormatter : LiteralFormatter
    {
        protected override string FormatInteger(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        protected override string FormatString(string value)
        {
            // Doubling each single quote keeps the value inside one literal, so O'Brien becomes
            // 'O''Brien'.
            return String.Format("'{0}'", value.Replace("'", "''"));
        }

        protected override string FormatDateTime(DateTime value)
        {
            // Milliseconds are written only when they are non-zero.
            return String.Format("TIMESTAMP '{0}'",
                value.ToString(value.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
        }
    }
}
