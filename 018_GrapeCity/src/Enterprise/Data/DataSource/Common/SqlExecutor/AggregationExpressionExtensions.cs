using System;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor
{
    public static class AggregationExpressionExtensions
    {
        /// <summary>
        /// True when the expression is, or holds anywhere below it, a call of an aggregation function
        /// (SqlConstants.AggregationFunctions). Sub-queries are not looked into.
        /// </summary>
        public static bool ContainsAggregationFunc(this IExpression expression)
        {
            switch (expression)
            {
                case null:
                case SubQueryExpression _:
                    return false;
                case FunctionExpression f when SqlConstants.AggregationFunctions.Contains(f.FunctionName, StringComparer.OrdinalIgnoreCase):
                    return true;
                case CaseWhenExpression c:
                    return c.CaseExpression.ContainsAggregationFunc()
                        || (c.WhenThenPairs?.Any(p => p.WhenExpression.ContainsAggregationFunc() || p.ThenExpression.ContainsAggregationFunc()) ?? false)
                        || c.ElseExpresson.ContainsAggregationFunc();
                default:
                    return expression.SubExpressions?.Any(e => e.ContainsAggregationFunc()) ?? false;
            }
        }
    }
}
