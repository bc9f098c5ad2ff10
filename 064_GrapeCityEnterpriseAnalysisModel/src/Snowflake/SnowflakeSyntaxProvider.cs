/*
 * Gives the query builder its Snowflake-specific pieces: a literal formatter, a function
 * formatter, double-quoted identifiers, and paging. LimitOffset adds ORDER BY, LIMIT and OFFSET
 * clauses to an already built query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.Snowflake
{
    internal sealed class SnowflakeSyntaxProvider : SyntaxProvider
    {
        /// <summary>
        /// One formatter instance is created per provider and returned on every access.
        /// </summary>
        private readonly LiteralFormatter _formatter = new SnowflakeLiteralFormatter();
        public override LiteralFormatter LiteralFormatter
        {
            get
            {
                return _formatter;
            }
        }

        private readonly FunctionFormatter _functionFormatter = new SnowflakeFunctionFormatter();
        public override FunctionFormatter FunctionFormatter
        {
            get
            {
                return _functionFormatter;
            }
        }

        private LocalEntityGenerator _generator;
        public override LocalEntityGenerator LocalEntityGenerator => _generator;

        public override string DelimitedIdentifierFormat
        {
            get
            {
                // Composite format string: the identifier replaces {0} inside double quotes.
                return "\"{0}\"";
            }
        }

        /// <summary>
        /// The sort columns are joined into an ORDER BY list, with each name passed through Format.
        /// LIMIT is always written. OFFSET follows on its own line only when given.
        /// </summary>
        public override QueryInfo LimitOffset(QueryInfo query, IEnumerable<SortDataField> sortColumns, long? limit, long? offset)
        {
            // An empty sortColumns sequence joins to an empty string, so the ORDER BY clause is
            // skipped. Name ascending and Age descending give " <Name> ASC, <Age> DESC".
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
            // LIMIT NULL is written when no limit is given, which places no cap on the rows.
            limitOffQuery.Append($@"{Environment.NewLine} LIMIT {(limit.HasValue ? limit.Value.ToString() : "NULL")}");
            // The line break keeps OFFSET from running into the LIMIT value.
            limitOffQuery.AppendLine();
            if (offset.HasValue)
            {
                limitOffQuery.Append($"OFFSET {offset}");
            }
            // Only the query text changes; the data fields of the incoming query are passed on as
            // they are.
            return new QueryInfo(limitOffQuery.ToString(), query.DataFields);
        }
    }
}
