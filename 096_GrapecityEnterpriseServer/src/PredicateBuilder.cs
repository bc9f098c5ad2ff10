/*
 * Combines boolean lambda expressions over the same element type into one predicate. True and
 * False give starting values for chains of And or Or calls. Each combiner keeps the first
 * expression's parameters and invokes the second expression on them, so the result is still a
 * single-parameter lambda.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Grapecity.Enterprise.Server
{
    public static class PredicateBuilder
    {
        /// <summary>
        /// Seed for And chains, since true AND x equals x; False seeds Or chains the same way.
        /// </summary>
        public static Expression<Func<T, bool>> True<T>() { return f => true; }
        public static Expression<Func<T, bool>> False<T>() { return f => false; }

        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> expr1, Expression<Func<T, bool>> expr2)
        {
            // Invoking expr2 with expr1's parameters reuses expr2 unchanged instead of rewriting
            // its body.
            var invokedExpr = Expression.Invoke(expr2, expr1.Parameters.Cast<Expression>());
            var candidateExpr = Expression.Lambda<Func<T, bool>>(Expression.OrElse(expr1.Body, invokedExpr), expr1.Parameters);
            return candidateExpr;
        }

        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> expr1, Expression<Func<T, bool>> expr2)
        {
            var invokedExpr = Expression.Invoke(expr2, expr1.Parameters.Cast<Expression>());
            var candidateExpr = Expression.Lambda<Func<T, bool>>(Expression.AndAlso(expr1.Body, invokedExpr), expr1.Parameters);
            return candidateExpr;
        }
    }
}
