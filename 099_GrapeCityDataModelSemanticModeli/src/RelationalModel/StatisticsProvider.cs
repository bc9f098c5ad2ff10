/*
 * Base for provider-specific table statistics. GetTableRowCount runs SELECT COUNT(1) against a
 * table name that may be schema-qualified, with each part delimited through the SyntaxProvider's
 * DelimitedIdentifierFormat. Producing the sample-query format is left to subclasses.
 */
namespace GrapeCity.DataModel.SemanticModeling.RelationalModel
{
    using System;

    public abstract class StatisticsProvider
    {
        private readonly SyntaxProvider _syntaxProvider;

        protected StatisticsProvider(SyntaxProvider syntaxProvider)
        {
            // A SyntaxProvider is required, because every identifier is formatted through it.
            if (syntaxProvider == null) throw new ArgumentNullException("syntaxProvider");
            _syntaxProvider = syntaxProvider;
        }

        public virtual ulong? GetTableRowCount(IRelationalDbConnection connection, string tableSchema, string tableName)
        {
            string tableFullName;
            using (var command = connection.CreateCommand())
            {
                // A null or empty schema gives only the table name. With the format "[{0}]",
                // schema dbo and table Orders give [dbo].[Orders].
                tableFullName = string.IsNullOrEmpty(tableSchema)
                                    ? FormatIdentifier(tableName)
                                    : string.Format("{0}.{1}",
                                             FormatIdentifier(tableSchema),
                                             FormatIdentifier(tableName));
                command.CommandText = string.Format("SELECT COUNT(1) FROM {0}", tableFullName);

                using (var reader = command.ExecuteReader())
                {
                    // No row, or a DBNull count, gives null. Otherwise the value is converted to
                    // ulong, and Convert throws OverflowException for a negative value.
                    if (!reader.Read()) return null;
                    var value = reader.GetValue(0);
                    return DBNull.Value.Equals(value) ? default(ulong?) : Convert.ToUInt64(value);
                }
            }
        }

        /// <summary>
        /// Wraps an identifier in the dialect's delimiters. Any text after {0} is treated as the
        /// closing delimiter and doubled inside the name. With "[{0}]", the name a]b becomes
        /// [a]]b]. A format without {0} disables the doubling, and a null identifier is formatted
        /// without escaping.
        /// </summary>
        private string FormatIdentifier(string identifier)
        {
            var format = _syntaxProvider.DelimitedIdentifierFormat;
            var index = format.IndexOf("{0}", StringComparison.Ordinal);
            var closing = index < 0 ? string.Empty : format.Substring(index + 3);
            if (identifier != null && closing.Length > 0)
            {
                identifier = identifier.Replace(closing, closing + closing);
            }
            return string.Format(format, identifier);
        }

        public abstract string GetSampleFormat(string serverVersion, string tableName, string tableAlias, Definition.TableType tableType, int rowCount);
    }
}
