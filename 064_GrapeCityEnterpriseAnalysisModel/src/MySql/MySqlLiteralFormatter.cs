using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

#nullable enable

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.MySql
{
    internal sealed class MySqlLiteralFormatter : LiteralFormatter
    {
        protected override string FormatInteger(object value) => System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Backslashes are doubled before backticks are escaped, so the backslash added before each
        /// backtick is not doubled again.
        /// </summary>
        protected override string FormatString(string value) => base.FormatString(value).Replace("\\", "\\\\").Replace("`", "\\`");
    }
}
