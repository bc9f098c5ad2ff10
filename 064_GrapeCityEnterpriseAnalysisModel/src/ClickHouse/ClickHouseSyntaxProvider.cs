/*
 * Describes the ClickHouse dialect to the query builder: double-quoted identifiers of at most 63
 * characters, @-prefixed parameters, literal and function formatters created once per provider,
 * and no local entity generator. LimitOffset adds ORDER BY, LIMIT and OFFSET to a query that is
 * already built, and NeedMemoryFilter reports false. The members that only call base keep
 * SyntaxProvider's defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.ClickHouse
{
    public class ClickHouseSyntaxProvider : SyntaxProvider
    {
        private readonly FunctionFormatter _functionFormatter = new ClickHouseFunctionFormatter();
        private readonly LiteralFormatter _literalFormatter = new ClickHouseLiteralFormatter();

        public override LiteralFormatter LiteralFormatter => _literalFormatter;

        public override FunctionFormatter FunctionFormatter => _functionFormatter;

        /// <summary>
        /// This dialect has no local entity generator, so callers always get null.
        /// </summary>
        public override LocalEntityGenerator LocalEntityGenerator => null;

        public override char BeginDelimited => base.BeginDelimited;

        public override char EndDelimited => base.EndDelimited;

        public override string DelimitedIdentifierFormat => "\"{0}\"";

        public override char[] RestrictedSymbols => base.RestrictedSymbols;

        public override int MaxIdentifierLength => 63;

        public override string SchemaSeparator => base.SchemaSeparator;

        public override string ParameterReferenceFormat => "@{0}";

        public override Type GetFunctionReturnType(DataType type, Type code, string functionName)
        {
            return base.GetFunctionReturnType(type, code, functionName);
        }

        public override NullValueConverter GetNullValueConverter()
        {
            return base.GetNullValueConverter();
        }

        public override int GetParameterLimit()
        {
            return base.GetParameterLimit();
        }

        /// <summary>
        /// sortColumns must be non-null because LINQ's Select throws on null. An empty sequence
        /// gives an empty orderby and no ORDER BY clause.
        /// </summary>
        public override QueryInfo LimitOffset(QueryInfo query, IEnumerable<SortDataField> sortColumns, long? limit, long? offset)
        {
            // Each field becomes a space, its name passed through Format, and ASC or DESC. The
            // entries are joined by commas, so ascending a and descending b give " Format(a) ASC,
            // Format(b) DESC".
            var tmp = sortColumns.Select((field) =>
           {
               string order = field.Ascending ? "ASC" : "DESC";
               return " " + Format(field.Name) + " " + order;
           }).ToList();
            var orderby = string.Join(",", tmp);
            StringBuilder text = new StringBuilder();
            text.Append(query.Query);
            if (!string.IsNullOrEmpty(orderby))
            {
                text.Append(Environment.NewLine + " ORDER BY " + orderby + " ");
            }
            // LIMIT is written only when a value is given.
            if (limit != null)
                text.Append($"{Environment.NewLine} LIMIT {limit}");
            // OFFSET always starts on a new line, and it is written even when no LIMIT comes
            // before it.
            text.AppendLine();
            if (offset != null)
                text.Append($" OFFSET {offset}");

            return new QueryInfo(text.ToString(), query.DataFields);
        }

        public override bool NeedMemoryFilter()
        {
            return false;
        }

        public override string RemoveDelimited(string banding)
        {
            return base.RemoveDelimited(banding);
        }

        public override (string prefix, string path) SplitDataBinding(string banding)
        {
            return base.SplitDataBinding(banding);
        }
    }
}
