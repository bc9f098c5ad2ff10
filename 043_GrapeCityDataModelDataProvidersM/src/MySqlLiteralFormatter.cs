/*
 * Adjusts the shared literal formatting for MySQL: integers are written culture-independently, and
 * string literals get extra escaping.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Extensibility;

#nullable enable

namespace GrapeCity.DataModel.DataProviders.MySQL
{
    internal sealed class MySqlLiteralFormatter : LiteralFormatter
    {
        protected override string FormatInteger(object value) => System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Backslashes are doubled before backticks are escaped, so the backslashes added for
        /// backticks are not doubled again.
        /// </summary>
        protected override string FormatString(string value) => base.FormatString(value).Replace("\\", "\\\\").Replace("`", "\\`");
    }
}
