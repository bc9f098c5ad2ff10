/*
 * Formats literals for the web JSON query engine. Strings get single quotes with inner quotes
 * doubled. Date-times become TIMESTAMP literals in invariant culture, with a .fff millisecond part
 * only when milliseconds are nonzero, so 250 ms ends in .250.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.WebJson
{
    internal sealed class WebJsonLiteralFormatter : LiteralFormatter
    {
        protected override string FormatString(string value)
        {
            return $"'{value.Replace("'", "''")}'";
        }

        protected override string FormatDateTime(DateTime value)
        {
            return $"TIMESTAMP '{value.ToString(value.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture)}'";
        }
    }
}
