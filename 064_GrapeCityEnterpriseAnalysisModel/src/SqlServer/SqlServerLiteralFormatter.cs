using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using System;
using System.Globalization;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.SqlServer
{
    /// <summary>
    /// Adjusts DateTime and integer literals for SQL Server before using the base formatting.
    /// </summary>
    public sealed class SqlServerLiteralFormatter : LiteralFormatter
    {
        /// <summary>
        /// Converts the date and time value to a literal.
        /// </summary>
        /// <param name="value">The value.</param>
        protected override string FormatDateTime(DateTime value)
        {
            // Rounds milliseconds first so the literal matches what a DATETIME column holds and
            // equality tests can match.
            value = value.MsSqlRound();
            return base.FormatDateTime(value);
        }

        /// <summary>
        /// Converts the integer value to a literal.
        /// </summary>
        /// <param name="value">The value.</param>
        protected override string FormatInteger(object value)
        {
            decimal decimalValue = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            string literal = Convert.ToString(value, CultureInfo.InvariantCulture);
            // Values at or beyond the int limits, or with a decimal point in their text, are
            // written as CAST(... AS BIGINT) instead of a bare number.
            if (decimalValue >= int.MaxValue || decimalValue <= int.MinValue || literal.IndexOf(".", StringComparison.Ordinal) >= 0)
            {
                return $"CAST({literal} AS BIGINT)";
            }

            return base.FormatInteger(value);
        }
    }
}
