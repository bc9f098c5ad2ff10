/*
 * Supplies the DB2 SQL dialect to the query layer. It hands out one shared literal formatter and
 * one shared function formatter, wraps identifiers in double quotes and caps identifier length at
 * 64. It also appends paging clauses to finished query text. It reports that results need memory
 * filtering.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using System.Collections.Generic;
using System.Text;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.Db2
{
    internal class Db2SyntaxProvider : SyntaxProvider
    {
        private readonly LiteralFormatter _formatter = new Db2LiteralFormatter();
        private readonly FunctionFormatter _functionFormatter = new Db2FunctionFormatter();

        public override LiteralFormatter LiteralFormatter => _formatter;

        private LocalEntityGenerator _generator;
        public override LocalEntityGenerator LocalEntityGenerator => _generator;

        public override FunctionFormatter FunctionFormatter => _functionFormatter;

        /// <summary>
        /// Used as a format string, so a name such as Sales is written as "Sales".
        /// </summary>
        public override string DelimitedIdentifierFormat => "\"{0}\"";

        public override QueryInfo LimitOffset(QueryInfo query, IEnumerable<SortDataField> sortColumns, long? limit, long? offset)
        {
            // Sort columns are ignored here. LIMIT is placed on a new line after the query text.
            StringBuilder sb = new StringBuilder();
            // The incoming query text is kept as is. Paging clauses are only appended after it, so
            // any ORDER BY must already be inside it.
            sb.Append(query.Query);
            sb.AppendLine();
            if (limit.HasValue)
            {
                sb.Append(string.Format("LIMIT {0}", limit));
                sb.AppendLine();
            }
            if (offset.HasValue)
            {
                // Without LIMIT, DB2 takes OFFSET only in its standard form, OFFSET n ROWS.
                sb.Append(string.Format(limit.HasValue ? "OFFSET {0}" : "OFFSET {0} ROWS", offset));
            }
            // The data fields are carried over unchanged, because paging does not alter the
            // selected columns.
            return new QueryInfo(sb.ToString(), query.DataFields);
        }

        public override bool NeedMemoryFilter()
        {
            return true;
        }

        public override int MaxIdentifierLength => 64;
    }
}
