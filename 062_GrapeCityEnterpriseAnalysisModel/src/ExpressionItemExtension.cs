/*
 * Provides recursive searches over an expression tree. HasAggregateFunction looks for an aggregate
 * function call that is not the direct argument of an Over call, descending through all arguments.
 * HasCTEColumn and GetFirstCTEColumn look for a column node whose value is a query column object
 * rather than a plain name. GetFirstCTEColumn returns the first such node in depth-first,
 * pre-order order.
 */
using System;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Definition;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    public static class ExpressionItemExtension
    {
        internal static bool HasAggregateFunction(this ExpressionItem expr)
        {
            if (
                expr.Type == ExpressionType.Function
                && AggregateManager.Instnace.IsAggregate(expr.Value.ToString()))
            {
                // A top-level aggregate call always counts.
                if (expr.Parent == null)
                {
                    return true;
                }
                // An aggregate directly under Over, matched ignoring case, is a window function
                // and does not count. Control then falls through to search its arguments, so Sum
                // nested inside that Sum still counts.
                if (
                    expr.Parent.Type == ExpressionType.Function
                    && "Over".Equals(expr.Parent.Value.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    //nop
                }
                else
                {
                    return true;
                }
            }

            // Any argument containing an aggregate makes the whole expression aggregate; a leaf
            // with no arguments gives false.
            return expr.Arguments.Any(subExpr => subExpr.HasAggregateFunction());
        }

        public static bool HasCTEColumn(this ExpressionItem expr)
        {
            if (ExpressionType.Column == expr.Type)
            {
                if (expr.Value is QueryColumn)
                {
                    return true;
                }
            }
            return expr.Arguments.Any(subExpr => subExpr.HasCTEColumn());
        }

        public static QueryColumn GetFirstCTEColumn(this ExpressionItem expr)
        {
            if (ExpressionType.Column == expr.Type)
            {
                QueryColumn col = expr.Value as QueryColumn;
                if (col != null)
                {
                    return col;
                }
            }
            // Arguments are searched in order, so the leftmost match wins.
            foreach (ExpressionItem subExpr in expr.Arguments)
            {
                var column = GetFirstCTEColumn(subExpr);
                if (column != null)
                {
                    return column;
                }
            }
            return null;
        }
    }
}
