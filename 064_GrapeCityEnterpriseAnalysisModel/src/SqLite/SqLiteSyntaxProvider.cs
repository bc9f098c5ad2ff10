using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.SqLite
{
    /// <summary>
    /// SQLite dialect: bracket-quoted identifiers and LIMIT paging; constants and parameters use
    /// the base behavior.
    /// </summary>
    internal sealed class SqLiteSyntaxProvider : SyntaxProvider
    {
        private readonly LiteralFormatter _formatter = new SQLiteLiteralFormatter();

        private readonly FunctionFormatter _functionFormatter = new SqLiteFunctionFormatter();

        /// <summary>
        /// Gets the literal formatter.
        /// </summary>
        /// <value>The literal formatter.</value>
        public override LiteralFormatter LiteralFormatter
        {
            get { return _formatter; }
        }

        /// <summary>
        /// Gets the function formatter.
        /// </summary>
        /// <value>The function formatter.</value>
        public override FunctionFormatter FunctionFormatter
        {
            get { return _functionFormatter; }
        }

        /// <summary>
        /// Identifier format for <see cref="System.String.Format(string,object[])"/>
        /// </summary>
        public override string DelimitedIdentifierFormat
        {
            get { return "[{0}]"; }
        }

        /// <summary>
        /// SQLite pages with LIMIT and OFFSET, not OFFSET ... FETCH; a negative LIMIT takes every row.
        /// </summary>
        public override QueryInfo LimitOffset(QueryInfo query, IEnumerable<SortDataField> sortColumns, long? limit, long? offset)
        {
            var orderBy = string.Join(",", sortColumns.Select(field => " " + Format(field.Name) + " " + (field.Ascending ? "ASC" : "DESC")));
            return new QueryInfo(query.Query + (orderBy.Length > 0 ? Environment.NewLine + " ORDER BY " + orderBy : "") + $"{Environment.NewLine} LIMIT {limit ?? -1} OFFSET {offset ?? 0}", query.DataFields);
        }
    }
}
