using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.SqLite
{
    /// <summary>
    /// SQLite literals: strings are single-quoted and binary becomes a hex blob.
    /// </summary>
    internal sealed class SQLiteLiteralFormatter : LiteralFormatter
    {
        /// <summary>
        /// Converts the string value to a literal.
        /// </summary>
        /// <param name="value">The value.</param>
        protected override string FormatString(string value)
        {
            // Doubling each single quote keeps the literal closed: O'Hara becomes 'O''Hara'.
            return string.Format("'{0}'", value.Replace("'", "''"));
        }

        /// <summary>
        /// Converts the binary value to a literal.
        /// </summary>
        /// <param name="value">The value.</param>
        protected override string FormatBinary(byte[] value)
        {
            // BitConverter writes hex pairs joined by dashes; with the dashes removed, bytes 01 AB
            // give X'01AB'.
            return "X'" + System.BitConverter.ToString(value).Replace("-", string.Empty) + "'";
        }
    }
}
