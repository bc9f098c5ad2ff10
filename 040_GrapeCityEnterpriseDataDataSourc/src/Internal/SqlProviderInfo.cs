/*
 * Describes SQL Server to the generic provider layer through fixed names, a category, capability
 * flags and delegates that build T-SQL text. Concatenation, table preview and query preview SQL
 * are made as strings, and table preview quotes the schema and table through FuncQuoteTableName
 * before embedding the result.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.SqlServer.Internal
{
    public class SqlProviderInfo : ProviderInfoBase
    {
        public override string ProviderName { get => "SqlServer"; }

        public override string DisplayName => "SQL Server";

        public override string Category => "RDBMS";

        public override bool AllowProcedure { get => true; }

        public override bool SupportDirectQuery { get => true; }

        public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired
        {
            get => () => false;
        }

        public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter { get => GetDefaultFunc_GetQuoteParameter(); }

        public override ProviderInfoDelegates.GetStrConcate FuncStrConcate
        {
            get => (items) =>
            {
                // A null or empty list gives an empty string, and a single item is returned as is,
                // so CONCAT is only emitted with two or more arguments.
                if (items == null || items.Length == 0)
                    return "";
                else if (items.Length == 1)
                {
                    return items[0];
                }
                else
                {
                    // Items are joined raw, so each must already be a valid SQL expression; for
                    // example {"a", "'x'"} gives CONCAT(a,'x').
                    return $"CONCAT({string.Join(",", items)})";
                }
            };
        }

        public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql
        {
            get => (schema, table, rowLimit, connection) => {
                string realTableName = FuncQuoteTableName(schema, table, connection);
                // Both a TOP form and an OFFSET/FETCH form are returned; OFFSET needs an ORDER BY,
                // so "order by 1" sorts by the first column. With rowLimit 10 the first is "select
                // top(10) * from" plus the quoted name.
                return new[] {
				    $"select top({rowLimit}) * from {realTableName}"
				    ,$"select * from {realTableName} order by 1 offset 0 rows fetch next {rowLimit} rows only"
                };
            };
        }
        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql
        {
            // The caller's query becomes a derived table aliased TMP, since T-SQL needs an alias
            // there; with rowLimit 5 and "select a from t" this gives "select top(5)* from (select
            // a from t) TMP".
            get => (primitiveSql,rowLimit) => new[] {
				string.Format("select top({0})* from ({1}) TMP"
					,rowLimit,primitiveSql)
                };
        }

        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName { get => GetDefaultFunc_GetQuoteTableName(); }

        public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName
        {
            get => () => null;
        }

        public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb
        {
            get => (cs) => false;
        }
    }
}
