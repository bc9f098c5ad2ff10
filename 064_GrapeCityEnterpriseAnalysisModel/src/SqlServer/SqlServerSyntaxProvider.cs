/*
 * Describes the SQL Server dialect. It owns one literal formatter and one function formatter,
 * brackets identifiers, builds a new local entity generator on each read and reports SUM and AVG
 * result types. A limit with no offset is paged through a TOP wrapper; every other combination
 * goes to the base implementation.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using System;
using System.Collections.Generic;
using System.Text;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.SqlServer
{
    internal sealed class SqlServerSyntaxProvider : SyntaxProvider
    {
        private readonly LiteralFormatter _formatter = new SqlServerLiteralFormatter();

        private readonly FunctionFormatter _functionFormatter = new SqlServerFunctionFormatter();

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

        public override LocalEntityGenerator LocalEntityGenerator => new SqlServerGenerator(LiteralFormatter, DelimitedIdentifierFormat);

        /// <summary>
        /// Identifier format for <see cref="String.Format(string,object[])"/>
        /// </summary>
        public override string DelimitedIdentifierFormat
        {
            get { return "[{0}]"; }
        }

        public override QueryInfo LimitOffset(QueryInfo query, IEnumerable<SortDataField> sortColumns, long? limit, long? offset)
        {
            // Example: limit 10 with no offset gives SELECT TOP 10 * FROM ( query ), followed by
            // the formatted alias TopTable, each on its own line.
            if (!offset.HasValue && limit.HasValue)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine($"SELECT TOP {limit} * FROM (");
                sb.AppendLine(query.Query + " ) " + Format("TopTable"));
                return new QueryInfo(sb.ToString(), query.DataFields);
            }
            else
            {
                return base.LimitOffset(query, sortColumns, limit, offset);
            }
        }
        public override bool NeedMemoryFilter()
        {
            return true;
        }
        public override Type GetFunctionReturnType(DataType type, Type typeName, System.String functionName)
        {
            var typeCode = Type.GetTypeCode(typeName);
            // For sum and avg, matched without regard to case, byte through 32-bit integers map to
            // int, 64-bit integers to long, and Single or Double to double. Any other type, or any
            // other function, comes back unchanged.
            switch (functionName.ToLower())
            {
                case "sum":
                case "avg":
                    switch (typeCode)
                    {
                        case TypeCode.Byte:
                        case TypeCode.Int16:
                        case TypeCode.UInt16:
                        case TypeCode.Int32:
                        case TypeCode.UInt32: return typeof(int);
                        case TypeCode.Int64:
                        case TypeCode.UInt64: return typeof(long);
                        case TypeCode.Single:
                        case TypeCode.Double: return typeof(double);
                        default: return typeName;
                    }
            }
            return typeName;
        }
    }
}
