/*
 * Gives the query builder its web JSON pieces: the matching literal and function formatters and
 * double-quoted identifiers. It reports that a memory filter is needed. LimitOffset adds ORDER BY,
 * LIMIT and OFFSET clauses to an already built query and keeps its data fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.WebJson
{
    internal sealed class WebJsonSyntaxProvider : SyntaxProvider
    {
        /// <summary>
        /// One formatter instance is created per provider and returned on every access.
        /// </summary>
        private readonly LiteralFormatter _formatter = new WebJsonLiteralFormatter();
        public override LiteralFormatter LiteralFormatter
        {
            get
            {
                return _formatter;
            }
        }

        private readonly FunctionFormatter _functionFormatter = new WebJsonFunctionFormatter();
        public override FunctionFormatter FunctionFormatter
        {
            get
            {
                return _functionFormatter;
            }
        }

        public override string DelimitedIdentifierFormat
        {
            get
            {
                // Composite format string: the identifier replaces {0} inside double quotes.
                return "\"{0}\"";
            }
        }

        private LocalEntityGenerator _generator;
        public override LocalEntityGenerator LocalEntityGenerator => _generator;

        public override bool NeedMemoryFilter()
        {
            // The answer is fixed and does not depend on the query or any provider state.
            return true;
        }

        /// <summary>
        /// Each sort column name is passed through Format, and the columns are joined with commas.
        /// Unlike LIMIT, ORDER BY and OFFSET depend only on whether sort columns and an offset are
        /// given.
        /// </summary>
        public override QueryInfo LimitOffset(QueryInfo query, IEnumerable<SortDataField> sortColumns, long? limit, long? offset)
        {
            // With no sort columns the joined text is empty and the ORDER BY clause is left out.
            var sort = string.Join(",", sortColumns.Select(field =>
            {
                var orderType = field.Ascending ? "ASC" : "DESC";
                return $" {Format(field.Name)} {orderType}";
            }).ToList());
            var limitOffQuery = new StringBuilder();
            limitOffQuery.Append(query.Query);
            if (!string.IsNullOrEmpty(sort))
            {
                limitOffQuery.Append($@"{Environment.NewLine} ORDER BY {sort} ");
            }
            // LIMIT is written only when a limit is given.
            if (limit.HasValue)
            {
                limitOffQuery.Append($@"{Environment.NewLine} LIMIT {limit}");
            }
            // The line break keeps a following OFFSET off the LIMIT line.
            limitOffQuery.AppendLine();
            // OFFSET can appear without LIMIT: no limit with offset 20 gives the query, a blank
            // line, then OFFSET 20.
            if (offset.HasValue)
            {
                limitOffQuery.Append($"OFFSET {offset}");
            }
            // Only the query text is rebuilt; the original data fields are reused.
            return new QueryInfo(limitOffQuery.ToString(), query.DataFields);
        }
    }
}
