/*
 * Supplies the MonetDB SQL dialect to the query layer. It hands out one shared literal formatter
 * and one shared function formatter, and wraps identifiers in double quotes. Its paging step,
 * unlike a bare LIMIT append, also builds the ORDER BY clause from the sort columns and then adds
 * LIMIT and OFFSET. It reports that results need memory filtering.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.MonetDB
{
    internal class MonetDBSyntaxProvider : SyntaxProvider
    {
        private readonly LiteralFormatter _formatter = new MonetDBLiteralFormatter();
        private readonly FunctionFormatter _functionFormatter = new MonetDBFunctionFormatter();

        public override LiteralFormatter LiteralFormatter => _formatter;

        public override FunctionFormatter FunctionFormatter => _functionFormatter;

        private LocalEntityGenerator _generator;
        public override LocalEntityGenerator LocalEntityGenerator => _generator;

        public override string DelimitedIdentifierFormat
        {
            get => "\"{0}\"";
        }

        public override QueryInfo LimitOffset(QueryInfo query, IEnumerable<SortDataField> sortColumns, long? limit, long? offset)
        {
            // Each sort column becomes " name ASC" or " name DESC", with the name passed through
            // the base Format method, and the columns are joined with commas. An empty sequence
            // gives an empty string.
            string orderby = string.Join(",", sortColumns.Select(field =>
            {
                string ascText = field.Ascending ? "ASC" : "DESC";
                return " " + Format(field.Name) + " " + ascText;
            }).ToList<string>());

            StringBuilder sb = new StringBuilder();
            sb.Append(query.Query);
            // ORDER BY is added only when at least one sort column exists, because an empty clause
            // would not be valid SQL.
            if (!string.IsNullOrEmpty(orderby))
            {
                sb.Append(System.Environment.NewLine + " ORDER BY " + orderby + " ");
            }
            // LIMIT is appended only when a limit is given.
            if (limit.HasValue)
                sb.Append($"{System.Environment.NewLine} LIMIT {limit}");
            // OFFSET is appended on its own line whether or not a limit was given. For example,
            // limit 10 and offset 20 give "... LIMIT 10" followed by "OFFSET 20".
            if (offset.HasValue)
                sb.Append($"{System.Environment.NewLine} OFFSET {offset}");
            // The data fields are carried over unchanged, because paging and ordering do not alter
            // the selected columns.
            return new QueryInfo(sb.ToString(), query.DataFields);
        }

        public override bool NeedMemoryFilter()
        {
            return true;
        }
    }
}
