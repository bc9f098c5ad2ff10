/*
 * Base class describing a data source provider. Subclasses supply names, a category, a
 * stored-procedure flag and delegates for provider-specific SQL tasks, such as quoting names and
 * parameters, concatenating strings and building preview queries. The GetDefaultFunc_* methods
 * give ready-made implementations a subclass can return from those delegate properties:
 * "@"-prefixed parameters, bracket-quoted table names, "+" concatenation and previews capped with
 * a limit clause. The default table preview calls back into FuncQuoteTableName, so it uses
 * whatever quoting the subclass chose. The data-source parameter delegates default to reporting
 * none.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Provider
{
    /// <summary>
    /// 数据源供给者信息元数据抽象类。
    /// </summary>
    /// <remarks>
    /// 作用：该类是数据源供给者的元数据，记录了供给者的元数据信息以及通过委托方式提供了外界对供给者的直接操作能力。
    /// </remarks>
    public abstract class ProviderInfoBase
    {
        /// <summary>
        /// 供给者名称。
        /// </summary>
        /// <value>
        /// 供给者名称
        /// </value>
        /// <remarks>
        /// 命名规范：建议为PPPPProvider格式。
        /// </remarks>
        public abstract string ProviderName { get; }
        /// <summary>
        /// 供给者可显示供给者名称。
        /// </summary>
        /// <value>
        /// 供给者的可显示供给者名称。
        /// </value>
        /// <remarks>
        /// 用于做UI显示的供给者名称。
        /// </remarks>
        public abstract string DisplayName { get; }
        /// <summary>
        /// 供给者类别。
        /// </summary>
        /// <value>
        /// 供给者类别
        /// </value>
        /// <remarks>
        /// 用于做供给者分类的字段。 
        /// </remarks>
        public abstract string Category { get; }
        /// <summary>
        /// 供给者是否支持存储过程。
        /// </summary>
        public abstract bool AllowProcedure { get; }
        /// <summary>
        /// 是否需要按索引传递参数。
        /// </summary>
        public abstract ProviderInfoDelegates.IndexedParametersRequired FuncIndexedParametersRequired { get; }
        /// <summary>
        /// 格式化参数名。
        /// </summary>
        public abstract ProviderInfoDelegates.GetQuoteParameter FuncQuoteParameter { get; }
        /// <summary>
        /// 格式化表名。
        /// </summary>
        public abstract ProviderInfoDelegates.GetQuoteName FuncQuoteTableName { get; }
        /// <summary>
        /// 连接字符串。
        /// </summary>
        public abstract ProviderInfoDelegates.GetStrConcate FuncStrConcate { get; }
        /// <summary>
        /// 表格的前N行。
        /// </summary>
        public abstract ProviderInfoDelegates.GetTablePreviewSql FuncGetTablePreviewSql { get; }
        /// <summary>
        /// 前N行预览。
        /// </summary>
        public abstract ProviderInfoDelegates.GetPreviewSql FuncGetPreviewSql { get; }
        /// <summary>
        /// 导入至本地数据库。
        /// </summary>
        public abstract ProviderInfoDelegates.CanImportToLocalDb FuncCanImportToLocalDb { get; }
        /// <summary>
        /// 获取底层供给者的名称。
        /// </summary>
        /// <remarks>
        /// 此方法已过时请勿使用。
        /// </remarks>
        [Obsolete("Changed the implement, this method should not be used.", true)]
        public abstract ProviderInfoDelegates.GetUnderlyingProviderName FuncGetUnderlyingProviderName { get; }
        /// <summary>
        /// 供给者的DbConnection类型。
        /// </summary>
        /// <value>
        /// 供给者对应的System.Data.Common.DbConnection类型。
        /// </value>
        public Type ConnectionType { get; set; }
        /// <summary>
        /// 是否支持原生查询。
        /// </summary>
        /// <value>
        /// 默认为false。
        /// </value>
        public virtual bool SupportNativeQuery => false;
        /// <summary>
        /// 供给者是否是代理数据源供给者。
        /// </summary>
        /// <value>
        /// 表示供给者是否为代理类型供给者。
        /// </value>
        public virtual bool IsProxied => false;
        /// <summary>
        /// 是否支持直接查询。
        /// </summary>
        /// <value>
        /// 默认为false。
        /// </value>
        public virtual bool SupportDirectQuery => false;

        /// <summary>
        /// 获取默认GetParametersRequired。
        /// </summary>
        /// <remarks>
        /// 默认返回false。
        /// </remarks>
        public ProviderInfoDelegates.IndexedParametersRequired GetDefaultFunc_ParametersRequired()
        {
            // The delegate takes no input, so the answer cannot depend on the connection or the
            // statement.
            return () => false;
        }

        /// <summary>
        /// 获取默认GetParameter。
        /// </summary>
        /// <remarks>
        /// 默认返回（"@"+parameterName, "@"+parameterName）。
        /// </remarks>
        public ProviderInfoDelegates.GetQuoteParameter GetDefaultFunc_GetQuoteParameter()
        {
            return DefaultQuoteParameter;
        }

        private (string paramName,string usedParamName) DefaultQuoteParameter(string parameterName)
        {
            // Both tuple items hold the same text: "id" gives ("@id", "@id"). A name that already
            // starts with "@" gets a second one ("@@id"), and null gives "@".
            return (paramName: $"@{parameterName}", usedParamName: $"@{parameterName}");
        }

        /// <summary>
        /// 获取默认GetPreviewSql。
        /// </summary>
        /// <param name="parser">用于解析SQL的解析器。</param>
        /// <remarks>
        /// 在查询语句中追加或替换limit子句，只取前N行。
        /// </remarks>
        public ProviderInfoDelegates.GetPreviewSql GetDefaultFunc_GetPreviewSql(ISqlParser parser)
        {
            // The lambda captures the parser, so every call of the returned delegate parses with
            // this same parser instance.
            return (primitiveSql, rowLimit) => DefaultGetPreviewSql(parser, primitiveSql, rowLimit);
        }

        /// <summary>
        /// Returns at most one statement. The array is empty when parsing throws, returns null or
        /// yields anything other than a SelectStatement.
        /// </summary>
        private string[] DefaultGetPreviewSql(ISqlParser parser, string primitiveSql, int rowLimit)
        {
            var result = new List<string>();
            // Any exception from the parser or from the string edits below is swallowed and leads
            // to an empty result.
            try
            {
                var statement = parser.Parse(primitiveSql);
                if (statement != null)
                {
                    if (statement is SelectStatement select)
                    {
                        if (select.Limit != null)
                        {
                            // An existing limit that is no larger than rowLimit is kept unchanged;
                            // only a larger one is rewritten.
                            if (select.Limit > rowLimit)
                            {
                                // Rewrites only the number after the last "limit" (any case). For
                                // "select * from t limit 500" and rowLimit 100: index is 16, after
                                // is " 500", the digits start at 1 within it, so position 22 is
                                // where "500" is replaced by "100". The first match of the digits
                                // after the keyword is used.
                                var index = primitiveSql.LastIndexOf("limit", StringComparison.InvariantCultureIgnoreCase);
                                var after = primitiveSql.Substring(index + 5);
                                var ln = select.Limit.Value.ToString();
                                var indexInAfter = after.IndexOf(ln);
                                var indexInPrimitive = index + 5 + indexInAfter;
                                string newSql = primitiveSql.Remove(indexInPrimitive, ln.Length).Insert(indexInPrimitive, rowLimit.ToString());
                                result.Add(newSql);
                            }
                            else
                            {
                                result.Add(primitiveSql);
                            }
                        }
                        else
                        {
                            // With no limit one is appended, e.g. "select * from t" and 100 become
                            // "select * from t limit 100".
                            result.Add($"{primitiveSql} limit {rowLimit}");
                        }
                    }
                }
            }
            catch { }
            return result.ToArray();
        }

        /// <summary>
        /// 获取默认GetTablePreviewSql。
        /// </summary>
        /// <remarks>
        /// 只取表格的前N行。
        /// </remarks>
        public ProviderInfoDelegates.GetTablePreviewSql GetDefaultFunc_GetTablePreviewSql()
        {
            return DefaultGetTablePreviewSql;
        }

        /// <summary>
        /// Always returns one statement selecting every column with a limit, e.g. schema "sales",
        /// table "orders" and 10 with the default quoting give "select * from [sales].[orders]
        /// limit 10".
        /// </summary>
        private string[] DefaultGetTablePreviewSql(string schemaName, string tableName, int rowLimit, DbConnection dbConnection = null)
        {
            // Goes through the subclass's FuncQuoteTableName rather than DefaultQuoteTableName, so
            // custom quoting also shapes this query.
            var tableNameQuoted = FuncQuoteTableName(schemaName, tableName, dbConnection);
            return new[] { $"select * from {tableNameQuoted} limit {rowLimit}" };
        }

        /// <summary>
        /// 获取默认GetQuoteTableName。
        /// </summary>
        /// <remarks>
        /// 默认返回格式为"[{0}].[{1}]"，没有架构名时为"[{0}]"。
        /// </remarks>
        public ProviderInfoDelegates.GetQuoteName GetDefaultFunc_GetQuoteTableName()
        {
            return DefaultQuoteTableName;
        }

        private string DefaultQuoteTableName(string schemaName, string tableName, DbConnection dbConnection = null)
        {
            // Index 0 is the schema-qualified form, index 1 the table-only form.
            var formats = new[] { "[{0}].[{1}]", "[{0}]" };
            // A null or empty schema drops the schema part entirely, so "orders" alone gives
            // "[orders]".
            if (string.IsNullOrEmpty(schemaName))
            {
                return string.Format(formats[1], EscapeQuotationMark(tableName));
            }
            else
            {
                return string.Format(formats[0], EscapeQuotationMark(schemaName), EscapeQuotationMark(tableName));
            }
        }
        private string EscapeQuotationMark(string str)
        {
            // Doubles each closing bracket so a name cannot end the bracketed identifier early:
            // "a]b" becomes "a]]b". A null name stays null.
            return str?.Replace("]", "]]");
        }
        /// <summary>
        /// 获取默认GetStrConcat。
        /// </summary>
        /// <remarks>
        /// 字符串加法，默认使用"+"运算符。
        /// </remarks>
        public ProviderInfoDelegates.GetStrConcate GetDefaultFunc_GetStrConcate()
        {
            return DefaultGetStrConcate;
        }

        /// <summary>
        /// Gets the default Func_HasDataSourceParameters.
        /// </summary>
        public virtual ProviderInfoDelegates.HasDataSourceParameters FuncHasDataSourceParameters { get; }
            = _ => false;

        /// <summary>
        /// Gets the default Func_GetDataSourceParameters.
        /// </summary>
        public virtual ProviderInfoDelegates.GetDataSourceParameters FuncGetDataSourceParameters { get; }
            = _ => new List<DataSourceParameterDefinition>();

        /// <summary>
        /// Gets the default Func_CheckUsedDataSourceParameters.
        /// </summary>
        public virtual ProviderInfoDelegates.CheckUsedDataSourceParameters FuncCheckUsedDataSourceParameters { get; }
            = (connStr, sql) => new List<(string parameterName, string sql, string message)>();

        private string DefaultGetStrConcate(params string[] items)
        {
            // Joins items with " + " between them: ("a", "b", "c") gives "a + b + c". A single
            // item is returned unchanged, and a null or empty array gives an empty string.
            return string.Join(" + ", items ?? Array.Empty<string>());
        }
    }
}
