using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.PostgreSql
{
    /// <summary>
    /// PostgreSQL literals: quotes doubled in strings, TRUE and FALSE booleans and typed TIMESTAMP constants.
    /// </summary>
    internal class PostgreSqlLiteralFormatter : LiteralFormatter
    {
        /// <summary>
        /// Converts the string value to a literal.
        /// </summary>
        /// <param name="value">The value.</param>
        protected override string FormatString(string value)
        {
            return string.Format("'{0}'", value.Replace("'", "''"));
        }

        protected override string TrueConstant => "TRUE";

        protected override string FalseConstant => "FALSE";

        /// <summary>
        /// Converts the date and time value to a literal.
        /// </summary>
        /// <param name="value">The value.</param>
        protected override string FormatDateTime(DateTime value)
        {
            // Milliseconds are written only when non-zero, e.g. TIMESTAMP '2024-03-05 09:07:00' or
            // '...09:07:00.250', in the invariant culture's calendar and separators.
            return string.Format("TIMESTAMP '{0}'", value.ToString(value.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
