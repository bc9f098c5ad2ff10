/*
 * Supplies BigQuery's dialect settings to the query builder: backtick-delimited identifiers, the
 * BigQuery literal and function formatters created once per provider, and a LIMIT/OFFSET suffix
 * added to a query that is already built.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using System.Collections.Generic;
using System.Text;


namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.BigQuery
{
    internal class BigQuerySyntaxProvider : SyntaxProvider
    {
        private readonly LiteralFormatter _formatter = new BigQueryLiteralFormatter();
        private readonly FunctionFormatter _functionFormatter = new BigQueryFunctionFormatter();
        private LocalEntityGenerator _generator;

        public override LiteralFormatter LiteralFormatter => _formatter;

        public override LocalEntityGenerator LocalEntityGenerator => _generator;

        public override string DelimitedIdentifierFormat => "`{0}`";

        public override FunctionFormatter FunctionFormatter => _functionFormatter;

        /// <summary>
        /// For example, limit 10 and offset 20 produce the query text followed by LIMIT 10 and
        /// OFFSET 20 on separate lines. When both are null, only LIMIT 9223372036854775807 is
        /// added. The data fields are passed through unchanged.
        /// </summary>
        public override QueryInfo LimitOffset(QueryInfo query, IEnumerable<SortDataField> sortColumns, long? limit, long? offset)
        {
            var text = new StringBuilder();
            text.Append(query.Query);
            // LIMIT goes on a new line after the query text; a null limit takes every row, as
            // BigQuery has no OFFSET without LIMIT. The sortColumns argument is never read.
            text.AppendLine();
            text.Append($"LIMIT {limit ?? long.MaxValue}");
            text.AppendLine();
            if (offset != null)
                text.Append($"OFFSET {offset}");

            return new QueryInfo(text.ToString(), query.DataFields);
        }

        /// <summary>
        /// Returns true, whereas ClickHouseSyntaxProvider returns false.
        /// </summary>
        public override bool NeedMemoryFilter()
        {
            return true;
        }
    }
}
