/*
 * Formats literals for AnalyticDB's MySQL dialect: integers are written with the invariant
 * culture, and strings take the base formatter's result, then have each backslash doubled and each
 * backtick escaped.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using System;
using System.Globalization;


namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.ALIAnalyticDBMySql
{
    internal sealed class ALIAnalyticDBMySqlLiteralFormatter : LiteralFormatter
    {
        protected override string FormatInteger(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        protected override string FormatString(string value)
        {
            return base.FormatString(value).Replace("\\", "\\\\").Replace("`", "\\`");
        }
    }
}
