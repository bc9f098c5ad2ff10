using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using System.Collections.Generic;
using System.Text;


namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.BigQuery
{
    /// <summary>
    /// Uses backtick identifiers and builds paging that takes no notice of the sort columns.
    /// </summary>
    internal class BigQuerySyntaxProvider : SyntaxProvider
    {
        private readonly LiteralFormatter _formatter = new BigQueryLiteralFormatter();
        private readonly FunctionFormatter _functionFormatter = new BigQueryFunctionFormatter();
        private LocalEntityGenerator _generator;

        public override LiteralFormatter LiteralFormatter => _formatter;

        public override LocalEntityGenerator LocalEntityGenerator => _generator;

        public override string DelimitedIdentifierFormat => "`{0}`";

        public override FunctionFormatter FunctionFormatter => _functionFormatter;

        public override QueryInfo LimitOffset(QueryInfo query, IEnumerable<SortDataField> sortColumns, long? limit, long? offset)
        {
            var text = new StringBuilder();
            text.Append(query.Query);
            // No separator is added, so the query text must end in whitespace or LIMIT will join
            // onto its last token. The sortColumns argument is never read.
            text.Append($"LIMIT {limit}");
            text.AppendLine();
            if (offset != null)
                text.Append($"OFFSET {offset}");

            return new QueryInfo(text.ToString(), query.DataFields);
        }

        public override bool NeedMemoryFilter()
        {
            // Results are filtered again in memory after the query runs.
            return true;
        }
    }
}
