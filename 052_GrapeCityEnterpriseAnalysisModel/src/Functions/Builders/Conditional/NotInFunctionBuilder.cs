/*
 * Renders a NotIn test. The first argument is the tested expression, and each later argument,
 * followed by its NextDescriptor chain, supplies list values. Null literals are taken out of the
 * list and become an IS NOT NULL check joined by AND; the result type is Boolean.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Conditional
{
    internal class NotInFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;

        private const DataType _returnType = DataType.Boolean;

        internal NotInFunctionBuilder(FunctionFormatter formatter)
            : base(_returnType)
        {
            _formatter = formatter;
        }

        public override string FunctionName => "NotIn";

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            bool hasNullValue = false; // !! null value has special semantics in NotIn

            IEnumerable<string> values = arguments.Skip(1).SelectMany(descriptor => GetStrings(descriptor));
            Func<string, bool> isNullLiteral = s => s.Equals("null", System.StringComparison.InvariantCultureIgnoreCase);

            // A NULL inside a SQL NOT IN list makes the test unknown on every row. So the literal
            // null, matched case-insensitively as exact text, is handled separately.
            if (values.Any(isNullLiteral))
            {
                hasNullValue = true;
                values = values.Where(value => isNullLiteral(value) == false);
            }

            var sqlArguments = values.ToArray();
            var filterExpressions = new List<string>();

            if (sqlArguments.Any()) filterExpressions.Add( _formatter.FormatNotIn(arguments[0].SqlExpression, string.Join(", ", sqlArguments)));
            if (hasNullValue) filterExpressions.Add( $"{arguments[0].SqlExpression} IS NOT NULL");

            // Example: col, 1, NULL, 3 gives the formatter's NOT IN over "1, 3" AND "col IS NOT
            // NULL", in parentheses. With no list values at all the result is 1=1.
            if (filterExpressions.Count == 0) return "1=1";
            return (filterExpressions.Count == 1) ? filterExpressions[0] : $"({string.Join(" AND ", filterExpressions.ToArray())})";
        }

        /// <summary>
        /// Walks depth-first: a chain A, B, C yields A, then B, then C.
        /// </summary>
        static IEnumerable<string> GetStrings(SqlExpressionDescriptor descriptor)
        {
            yield return descriptor.SqlExpression;

            if (descriptor.NextDescriptor != null)
            {
                foreach (var expression in GetStrings(descriptor.NextDescriptor))
                {
                    yield return expression;
                }
            }
        }
    }
}
