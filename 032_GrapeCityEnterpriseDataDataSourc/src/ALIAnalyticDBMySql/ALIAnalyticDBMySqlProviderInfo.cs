/*
 * Describes this provider to the shared data-source framework through names, a category,
 * capability flags and delegates. The delegates build MySQL-style SQL: backtick-quoted names,
 * CONCAT expressions and previews capped with LIMIT. The table-preview delegate reuses the
 * table-quoting delegate.
 */
using System.Data.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using MySqlConnector;

namespace GrapeCity.Enterprise.Data.DataSource.ALIAnalyticDBMySql
{
    /// <summary>
    /// ALIAnalyticDB
    /// </summary>
    public class ALIAnalyticDBMySqlProviderInfo : ProviderInfoBase
    {
        public override string ProviderName => "ALIAnalyticDBMySql";

        public override string DisplayName => "ALIAnalyticDBMySql";

        public override string Category => "RDBMS";

        /// <summary>
        /// ALIAnalyticDB数据源不支持存储过程
        /// </summary>
        public override bool AllowProcedure => false;
        /// <summary>
        /// ALIAnalyticDB支持直接的SQL查询
        /// </summary>
        public override bool SupportDirectQuery => true;

        public override ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired => () => false;

        public override ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter => GetDefaultFunc_GetQuoteParameter();

        /// <summary>
        /// Backticks inside names are doubled, so schema "s" and table "a`b" give `s`.`a``b`. A
        /// null table name yields an empty quoted name, and the connection argument is not used.
        /// </summary>
        public override ProviderInfoDelegates.GetQuoteName FuncQuoteTableName => (schemaName, tableName, connection) =>
        {
            var tName = !string.IsNullOrEmpty(schemaName)
                ? $"`{schemaName.Replace("`", "``")}`.`{tableName?.Replace("`", "``")}`"
                : $"`{tableName?.Replace("`", "``")}`";
            return tName;
        };

        public override ProviderInfoDelegates.GetStrConcate FuncStrConcate => items =>
        {
            // With no items this returns an empty string literal rather than CONCAT() with no
            // arguments. Items are joined unchanged, so callers must pass ready SQL expressions.
            if (items is null || items.Length == 0)
                return "''";

            return $"CONCAT({string.Join(",", items)})";
        };

        public override ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql => (schemaName, tableName, rowLimit, dbConnection) =>
        {
            // Passing null is fine because the quoting delegate ignores the connection.
            var tableQuoted = FuncQuoteTableName(schemaName, tableName, null);
            return new[] { $"select * from {tableQuoted} limit {rowLimit}" };
        };

        public override ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql => (primitiveSql, rowLimit) =>
        {
            // Wrapping the query as a derived table aliased TMP makes the limit apply to its whole
            // result. For example, rowLimit 100 ends the SQL with "TMP limit 100".
            return new[] { $"select * from ({primitiveSql}) TMP limit {rowLimit}" };
        };

        public override ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb => connectionString =>
        {
            //MySql没有Dataset,不支持将数据保存到本地Sqlite或Access数据库中
            return false;
        };

        public override ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName => () =>
        {
            return null;
        };
    }
}
