/*
 * Describes the ODBC provider to the common data-source layer through names, capabilities and
 * delegates that build SQL text. Parameters are positional ? markers. Table names are quoted by
 * OdbcCommandBuilder against the live connection. Strings are joined with the ODBC {FN CONCAT}
 * escape. Preview queries are returned as several dialect variants.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using System.Data.Common;
using System.Data.Odbc;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.ODBC.Internal
{
    internal class OdbcProviderInfo : ProviderInfoBase
    {
        public override string ProviderName => "ODBC";

        public override string DisplayName => "ODBC";

        public override string Category => "ODBC";

        public override bool AllowProcedure => true;

        /// <summary>
        /// Reports that parameters are matched by index, which fits every marker being the bare ?.
        /// </summary>
        public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired => () => true;

        public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter => (string p) => ("?", null);

        [SuppressMessage("Performance", "SecurityIntelliSenseCS:MS Security rules violation", Justification = "<挂起>")]
        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName =>
                                (string schema, string table, DbConnection connection) =>
                                {
                                    // QuoteIdentifier asks the open driver connection for its
                                    // quote character, so a closed connection is opened here and
                                    // is left open afterwards.
                                    if (connection.State == System.Data.ConnectionState.Closed)
                                    {
                                        connection.Open();
                                    }

                                    var builder = new OdbcCommandBuilder();
                                    // The connection must be a GcOdbcConnection for the cast to
                                    // reach the inner connection. A null or empty schema is not
                                    // quoted. For example, with a " quote, schema dbo and table
                                    // Orders give "dbo"."Orders", and an empty schema gives
                                    // "Orders".
                                    var quotedSchemaName = string.IsNullOrEmpty(schema) ? schema : builder.QuoteIdentifier(schema, (connection as GcOdbcConnection).UnderlyingConnection);
                                    var quotedTableName = builder.QuoteIdentifier(table, (connection as GcOdbcConnection).UnderlyingConnection);
                                    if (!string.IsNullOrEmpty(schema))
                                    {
                                        return string.Format("{0}.{1}", quotedSchemaName, quotedTableName);
                                    }
                                    else
                                    {
                                        return string.Format("{0}", quotedTableName);
                                    }
                                };

        public override ProviderInfoDelegates.GetStrConcate FuncStrConcate =>
                     (string[] items) =>
                     {
                         // Null or empty input gives an empty string, and a single item is
                         // returned unchanged with no escape.
                         if ((items == null) || (items.Length == 0))
                         {
                             return "";
                         }

                         if (items.Length == 1)
                         {
                             return items[0];
                         }

                         // Aggregate nests from the left because ODBC CONCAT takes two arguments.
                         // For example, a, b, c becomes {FN CONCAT(CONCAT(a,b),c)}.
                         return "{FN " +
                             items.Aggregate(
                                (s, v) => { return "CONCAT(" + s + "," + v + ")"; })
                             + "}";
                     };

        public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql =>
                (string schema, string table, int rowLimit, DbConnection connection) =>
                {
                    string quotedTableName = FuncQuoteTableName(schema, table, connection);
                    // Four dialect variants are returned in order: LIMIT, TOP, OFFSET/FETCH (which
                    // needs the ORDER BY 1) and ROWNUM. ROWNUM uses rowLimit + 1 because its test
                    // is strict: a rowLimit of 10 gives ROWNUM<11, which is ten rows.
                    return new string[]{
                        string.Format("select * from {0} limit {1}", quotedTableName,rowLimit),
                        string.Format("select top({0}) * from {1}" , rowLimit,quotedTableName),
                        string.Format("select * from {0} order by 1 offset 0 rows fetch next {1} rows only" , quotedTableName,rowLimit),
                        string.Format("select * from {0} where ROWNUM<{1}", quotedTableName, rowLimit + 1),
                    };
                };

        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql =>
                    (string primitiveSql, int rowLimit) =>
                    {
                        // The caller's SQL is inserted verbatim as a derived table aliased TMP, in
                        // LIMIT and TOP forms.
                        return new string[] {
                        string.Format("select * from ({0}) TMP limit {1}", primitiveSql, rowLimit),
                        string.Format("select top({0})* from ({1}) TMP", rowLimit, primitiveSql),
                        };
                    };

        /// <summary>
        /// ODBC reports no underlying provider name, and it reports that no connection string can
        /// be imported to a local database.
        /// </summary>
        public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName => () => (null);

        public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb => (string connectionString) => (false);
    }
}
