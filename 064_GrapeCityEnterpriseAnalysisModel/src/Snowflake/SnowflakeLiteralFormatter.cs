/*
 * Quotes string literals for Snowflake by wrapping them in single quotes and doubling each
 * embedded quote, so it's becomes 'it''s'.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.Snowflake
{
    internal sealed class SnowflakeLiteralFormatter : LiteralFormatter
    {
        protected override string FormatString(string value)
        {
            return $"'{value.Replace("'", "''")}'";
        }
    }
}
