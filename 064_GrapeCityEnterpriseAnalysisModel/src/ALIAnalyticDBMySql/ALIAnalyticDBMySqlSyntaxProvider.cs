/*
 * Generates SQL syntax for an AnalyticDB for MySQL source: it uses fixed literal and function
 * formatters, quotes identifiers in backticks, pages a query by appending ORDER BY, LIMIT and
 * OFFSET to its text, and maps aggregate functions to result types. LimitOffset passes field names
 * through the inherited Format method and returns a new QueryInfo instead of changing the one
 * passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.ALIAnalyticDBMySql
{
    internal sealed class ALIAnalyticDBMySqlSyntaxProvider : SyntaxProvider
    {
        private readonly LiteralFormatter _formatter =
            new ALIAnalyticDBMySqlLiteralFormatter();

        private readonly FunctionFormatter _functionFormatter =
            new ALIAnalyticDBMySqlFunctionFormatter();

        private LocalEntityGenerator _generator;

        public override LiteralFormatter LiteralFormatter => _formatter;
        public override FunctionFormatter FunctionFormatter => _functionFormatter;
        public override LocalEntityGenerator LocalEntityGenerator => _generator;

        public override string DelimitedIdentifierFormat => "`{0}`";

        public override QueryInfo LimitOffset(QueryInfo query, IEnumerable<SortDataField> sortColumns, long? limit, long? offset)
        {
            // Each sort field becomes " Format(name) ASC" or " Format(name) DESC", joined by
            // commas; an empty sequence yields an empty string, so no ORDER BY is emitted.
            var orderSql = string.Join(",",
                sortColumns.Select(field =>
                {
                    var direction = field.Ascending ? "ASC" : "DESC";
                    var result = $" {Format(field.Name)} {direction}";
                    return result;
                }).ToList());
            var sql = new StringBuilder();
            sql.Append(query.Query);
            if (!string.IsNullOrEmpty(orderSql))
            {
                sql.Append($"{Environment.NewLine} ORDER BY {orderSql} ");
            }

            // A null limit takes every row: MySQL has no OFFSET without LIMIT.
            sql.Append($"{Environment.NewLine} LIMIT {limit ?? long.MaxValue}");
            // This line break separates LIMIT from OFFSET; with limit null and offset 20 the tail
            // reads "LIMIT 9223372036854775807", a newline, then "OFFSET 20".
            sql.AppendLine();
            if (offset.HasValue)
            {
                sql.Append($"OFFSET {offset}");
            }

            // Only the SQL text changes; the original data fields are carried over unchanged.
            return new QueryInfo(sql.ToString(), query.DataFields);
        }

        /// <summary>
        /// 设置是否需要内存过滤数据标识, 根据数据源的不同过滤条件情况情况进行设置
        /// </summary>
        public override bool NeedMemoryFilter()
        {
            return true;
        }

        public override Type GetFunctionReturnType(DataType type, Type code, string functionName)
        {
            // Lower-casing makes the match case-insensitive, so "SUM" and "Sum" both reach the sum
            // case.
            switch (functionName.ToLower())
            {
                case "sum":
                    // A sum is reported as decimal for a decimal column, as double for a
                    // floating-point column and as long otherwise; an average is always double.
                    if (code == typeof(decimal))
                    {
                        return typeof(decimal);
                    }
                    if (code == typeof(double) || code == typeof(float))
                    {
                        return typeof(double);
                    }
                    return typeof(long);
                case "avg":
                    return typeof(double);
                // Any other function, such as max on an int column, keeps the column's own type.
                default:
                    return code;
            }
        }
    }
}
