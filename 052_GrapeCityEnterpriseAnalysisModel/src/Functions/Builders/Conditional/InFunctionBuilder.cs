/*
 * Turns In(x, v1, v2, ...) into a SQL membership test with a fixed Boolean result. Every argument
 * after the first is flattened through its NextDescriptor chain into one list of SQL texts. Null
 * literals are taken out of that list and become a separate IS NULL test, since a SQL IN list
 * never matches NULL. The remaining pieces are joined with OR. A call with nothing left to compare
 * gives a condition that is always false.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Conditional
{
    internal class InFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;
        private const DataType _returnType = DataType.Boolean;

        internal InFunctionBuilder(FunctionFormatter formatter) : base(_returnType)
        {
            _formatter = formatter;
        }

        public override string FunctionName => "In";

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            var includeIsNull = false;
            // The query is lazy. It is enumerated again by Any and by ToArray, so
            // ExpandDescriptors walks the chains more than once.
            var rightDescriptors = arguments.Skip(1).SelectMany(descriptor => ExpandDescriptors(descriptor));
            Func<string, bool> isNullLiteral = (s) => s.Equals("null", StringComparison.InvariantCultureIgnoreCase);
            // The match ignores case, so NULL, null and Null all count. Every such entry is
            // removed, not just the first.
            if (rightDescriptors.Any(isNullLiteral))
            {
                includeIsNull = true;
                rightDescriptors = rightDescriptors.Where(value => !isNullLiteral(value));
            }

            string[] values = rightDescriptors.ToArray();
            List<string> targets = new List<string>();

            if (values.Any())
            {
                targets.Add(_formatter.FormatIn(arguments[0].SqlExpression, string.Join(", ", values)));
            }

            if (includeIsNull)
            {
                targets.Add(string.Format("{0} IS NULL", arguments[0].SqlExpression));
            }

            // For example, In(x, 1, null, 2) gives FormatIn(x, "1, 2") and "x IS NULL", returned
            // as "(... OR x IS NULL)". In(x, null) gives just "x IS NULL". With no right-hand
            // values, "0=1" is returned, so the filter matches no rows.
            if (targets.Count == 0)
            {
                return "0=1";
            }
            else if (targets.Count == 1)
            {
                return targets[0];
            }

            return "(" + string.Join(" OR ", targets.ToArray()) + ")";
        }

        /// <summary>
        /// Yields the descriptor's own SQL first, then each linked descriptor in chain order by
        /// recursing on NextDescriptor. One recursion level is used per link.
        /// </summary>
        internal static IEnumerable<string> ExpandDescriptors(SqlExpressionDescriptor descriptor)
        {
            yield return descriptor.SqlExpression;
            if (descriptor.NextDescriptor != null)
            {
                foreach (var value in ExpandDescriptors(descriptor.NextDescriptor))
                {
                    yield return value;
                }
            }
        }
    }
}
