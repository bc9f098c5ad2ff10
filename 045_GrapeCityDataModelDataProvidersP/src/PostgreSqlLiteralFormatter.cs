/*
 * Writes C# string and DateTime constants as PostgreSQL literals.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.DataProviders.PostgreSQL
{
    internal class PostgreSqlLiteralFormatter : LiteralFormatter
    {
        /// <summary>
        /// Each single quote is doubled, so it's becomes 'it''s'.
        /// </summary>
        protected override string FormatString(string value)
        {
            // http://www.postgresql.org/docs/9.0/static/sql-syntax-lexical.html
            return string.Format("'{0}'", value.Replace("'", "''"));
        }

        /// <summary>
        /// Milliseconds are written only when nonzero, and invariant culture keeps digits and
        /// separators the same in every locale.
        /// </summary>
        protected override string FormatDateTime(DateTime value)
        {
            // http://www.postgresql.org/docs/9.0/static/sql-expressions.html
            // http://www.postgresql.org/docs/9.0/static/datatype-datetime.html
            return string.Format("TIMESTAMP '{0}'", value.ToString((value.Millisecond == 0) ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
