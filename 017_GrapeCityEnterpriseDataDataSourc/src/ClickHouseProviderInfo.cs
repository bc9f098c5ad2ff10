/*
 * Describes the ClickHouse data source to the common provider layer by overriding ProviderInfoBase
 * members. It sets fixed names and a category, turns off stored procedures and local-db import,
 * and supplies delegates that build ClickHouse SQL fragments: quoted table names, string
 * concatenation and row-limited previews.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using System;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.ClickHouse
{
    public class ClickHouseProviderInfo : ProviderInfoBase
    {
        public override string ProviderName => "ClickHouseV2";

        public override string DisplayName => "ClickHouseV2";

        public override string Category => "RDBMS";

        public override bool AllowProcedure => false;

        #region delegates implement

        public override bool SupportDirectQuery => true;

        public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired
             => ()
             =>
             {
                 return false;
             };

        /// <summary>
        /// Parameter names pass through unchanged in both tuple slots, so "p1" yields ("p1", "p1").
        /// </summary>
        public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter => ClickHouseParameter;

        private (string, string) ClickHouseParameter(string parameterName)
        {
            return (parameterName, parameterName);
        }

        /// <summary>
        /// The connection argument is not read. An empty schema with table "orders" gives "orders"
        /// in double quotes, and schema "db" gives "db"."orders".
        /// </summary>
        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName
            => (string schema, string table, DbConnection connection)
            =>
             (string.IsNullOrEmpty(schema) ? string.Format(@"""{0}""", table)
             : string.Format(@"""{0}"".""{1}""", schema, table));

        /// <summary>
        /// A null array is treated as empty and gives an empty string. {"a", "b"} gives "a || b".
        /// </summary>
        public override ProviderInfoDelegates.GetStrConcate FuncStrConcate
            => (string[] items)
            =>
             string.Join(" || ", items ?? Array.Empty<string>());

        public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql => base.GetDefaultFunc_GetTablePreviewSql();

        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql => (primitiveSql, rowLimit) =>
        {
            // Trailing semicolons are trimmed because the query becomes a subquery, where one
            // would break the SQL. "select x from t;" with limit 10 gives "select * from (select x
            // from t) TMP limit 10" as a single-element array.
            return new[] { $"select * from ({primitiveSql.TrimEnd(';')}) TMP limit {rowLimit}"};
        };

        /// <summary>
        /// extensions
        /// </summary>
        public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName
            => ()
            =>
             null;

        public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb => (string connectionString) => false;

        #endregion delegates implement
    }
}
