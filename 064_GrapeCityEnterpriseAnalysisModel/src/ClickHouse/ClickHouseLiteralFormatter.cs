/*
 * Formats ClickHouse literals by delegating every kind to LiteralFormatter except strings, which
 * get their own quoting and escaping.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;


namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.ClickHouse
{
    internal class ClickHouseLiteralFormatter : LiteralFormatter
    {
        /// <summary>
        /// The boolean constants and the other overrides below, except FormatString, return the
        /// base results unchanged.
        /// </summary>
        protected override string TrueConstant => base.TrueConstant;

        protected override string FalseConstant => base.FalseConstant;

        protected override string FormatBinary(byte[] value)
        {
            return base.FormatBinary(value);
        }

        protected override string FormatBoolean(object value)
        {
            return base.FormatBoolean(value);
        }

        protected override string FormatDateTime(System.DateTime value)
        {
            return base.FormatDateTime(value);
        }

        protected override string FormatDecimal(object value)
        {
            return base.FormatDecimal(value);
        }

        protected override string FormatFloat(object value)
        {
            return base.FormatFloat(value);
        }

        protected override string FormatInteger(object value)
        {
            return base.FormatInteger(value);
        }

        protected override string FormatString(string value)
        {
            // Backslashes are doubled and single quotes are doubled inside the enclosing quotes,
            // so O'Brien becomes 'O''Brien' and a\b becomes 'a\\b'.
            return $"'{value.Replace("\\", "\\\\").Replace("'", "''")}'";
        }
    }
}
