/*
 * Describes the PostgreSQL dialect to the shared query layer. It owns one function formatter and
 * one literal formatter for its lifetime, double-quotes identifiers and caps them at 63
 * characters. It pages results with ORDER BY, LIMIT and OFFSET. It also reports the .NET type that
 * SUM and AVG results come back as.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using System.Data;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using System.Text;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.PostgreSql
{
    internal sealed class PostgreSqlSyntaxProvider:SyntaxProvider
    {
        private readonly FunctionFormatter _functionFormatter = new PostgreSqlFunctionFormatter();

        private readonly LiteralFormatter _literalFormatter = new PostgreSqlLiteralFormatter();

        /// <summary>
        /// Gets the literal formatter.
        /// </summary>
        /// <value>The literal formatter.</value>
        public override LiteralFormatter LiteralFormatter
        {
            get { return _literalFormatter; }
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
        /// A new generator is built on each read and is given this provider's literal formatter and
        /// identifier format.
        /// </summary>
        public override LocalEntityGenerator LocalEntityGenerator => new PostgreSqlGenerator(LiteralFormatter, DelimitedIdentifierFormat);


        public override string DelimitedIdentifierFormat
        {
            get { return "\"{0}\""; }
        }

        public override string TrueConstant
        {
            get { return "TRUE"; }
        }

        public override string FalseConstant
        {
            get { return "FALSE"; }
        }

        public override string ParameterReferenceFormat
        {
            get { return "@{0}"; }
        }

        public override int MaxIdentifierLength
        {
            get { return 63; }
        }

        public override QueryInfo LimitOffset(QueryInfo query, IEnumerable<SortDataField> sortColumns, Int64? limit, Int64? offset)
        {
            // Each sort column becomes " name ASC" or " name DESC", with the name passed through
            // Format, and the columns are joined by commas. An empty sequence gives an empty
            // string, so no ORDER BY is written.
            var sortColumnsStr = string.Join(",", sortColumns.Select((field) =>
            {
                string sortDirection = field.Ascending ? "ASC" : "DESC";
                return (" " + Format(field.Name) + " " + sortDirection);
            }).ToList());
            StringBuilder sb = new StringBuilder();
            sb.Append(query.Query);
            if (!string.IsNullOrEmpty(sortColumnsStr))
            {
                sb.Append(Environment.NewLine + " ORDER BY " + sortColumnsStr + " ");
            }
            // LIMIT is always written; a null limit gives LIMIT ALL.
            sb.Append(string.Format("{0} LIMIT {1}", Environment.NewLine, limit.HasValue ? limit.Value.ToString() : "ALL"));
            sb.AppendLine();
            // OFFSET is added only when it is given, on its own line after LIMIT: limit 10 and
            // offset 20 produce LIMIT 10 and then OFFSET 20. The input query's data fields are
            // carried over unchanged.
            if (offset.HasValue)
            {
                sb.Append(string.Format(" OFFSET {0}", offset));
            }
            return new QueryInfo(sb.ToString(), query.DataFields);
        }
        public override bool NeedMemoryFilter()
        {
            return true;
        }
        public override Type GetFunctionReturnType(DataType type, Type typeName, System.String functionName)
        {
            var typeCode = Type.GetTypeCode(typeName);
            // Only sum and avg, matched without regard to case, change the type. Any other
            // function, or a null type (TypeCode.Empty), returns typeName as it is.
            switch (functionName.ToLower())
            {
                case "sum":
                    // SUM widens 16- and 32-bit integers to Int64 and 64-bit integers to decimal,
                    // because PostgreSQL sums bigint as numeric. Single and Double become Double.
                    switch (typeCode)
                    {
                        case TypeCode.Int16:
                        case TypeCode.UInt16:
                        case TypeCode.Int32:
                        case TypeCode.UInt32: return typeof(Int64);
                        case TypeCode.Int64:
                        case TypeCode.UInt64: return typeof(decimal);
                        case TypeCode.Single:
                        case TypeCode.Double: return typeof(Double);
                        default: return typeName;
                    }
                case "avg":
                    // AVG of an integer of any width gives decimal, because PostgreSQL averages
                    // integers as numeric.
                    switch (typeCode)
                    {
                        case TypeCode.Int16:
                        case TypeCode.UInt16:
                        case TypeCode.Int32:
                        case TypeCode.UInt32:
                        case TypeCode.Int64:
                        case TypeCode.UInt64: return typeof(decimal);
                        case TypeCode.Single:
                        case TypeCode.Double: return typeof(Double);                       
                        default: return typeName;
                    }
            }
            return typeName;
        }
    }      
}
