/*
 * Combines two predicate lambdas over the same type into one, joined with && or ||, so that
 * filters can be built up step by step and still form a single expression tree. Each method
 * creates a fresh parameter and rewrites both bodies with ReplaceExpressionVisitor so that they
 * refer to it. It then wraps the joined body in a new lambda over that parameter.
 */
using System;
using System.Linq.Expressions;

namespace GrapeCity.Enterprise.Storage.Extensions
{
    internal static class ExpressionExtensions
    {
        /// <summary>
        /// 表达式&& 拼接
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expr1"></param>
        /// <param name="expr2"></param>
        /// <returns></returns>
        public static Expression<Func<T, bool>> AndAlso<T>(this Expression<Func<T, bool>> expr1, Expression<Func<T, bool>> expr2)
        {
            //相同参数创建
            var paramExpr = Expression.Parameter(typeof(T));
            //替换指定表达式中的参数
            var exprBodyLeft = new ReplaceExpressionVisitor(expr1.Parameters[0], paramExpr).Visit(expr1.Body);
            // Each input lambda has its own ParameterExpression. If the bodies were joined as they
            // are, the new lambda would refer to parameters it does not declare, and compiling or
            // translating it would fail. Example: x => x.A > 1 and y => y.B < 5 become p => p.A >
            // 1 && p.B < 5.
            var exprBodyRight = new ReplaceExpressionVisitor(expr2.Parameters[0], paramExpr).Visit(expr2.Body);
            // AndAlso short-circuits, so the right-hand test is evaluated only when the left-hand
            // test is true.
            var exprBody = Expression.AndAlso(exprBodyLeft, exprBodyRight);
            var finalExpr = Expression.Lambda<Func<T, bool>>(exprBody, paramExpr);
            return finalExpr;
        }

        /// <summary>
        /// 表达式 || 拼接
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expr1"></param>
        /// <param name="expr2"></param>
        /// <returns></returns>
        public static Expression<Func<T, bool>> OrElse<T>(this Expression<Func<T, bool>> expr1, Expression<Func<T, bool>> expr2)
        {
            //相同参数创建
            var paramExpr = Expression.Parameter(typeof(T));
            //替换指定表达式中的参数
            var exprBodyLeft = new ReplaceExpressionVisitor(expr1.Parameters[0], paramExpr).Visit(expr1.Body);
            var exprBodyRight = new ReplaceExpressionVisitor(expr2.Parameters[0], paramExpr).Visit(expr2.Body);
            // OrElse short-circuits, so the right-hand test is evaluated only when the left-hand
            // test is false.
            var exprBody = Expression.OrElse(exprBodyLeft, exprBodyRight);
            var finalExpr = Expression.Lambda<Func<T, bool>>(exprBody, paramExpr);
            return finalExpr;
        }

        /// <summary>
        /// The visitor rebuilds a tree, substituting one node wherever it appears and leaving the
        /// rest of the tree unchanged.
        /// </summary>
        private class ReplaceExpressionVisitor : ExpressionVisitor
        {
            private readonly Expression _oldValue;
            private readonly Expression _newValue;

            public ReplaceExpressionVisitor(Expression oldValue, Expression newValue)
            {
                _oldValue = oldValue;
                _newValue = newValue;
            }

            public override Expression Visit(Expression node)
            {
                // The match is by reference, so only the exact parameter object of the source
                // lambda is swapped. Another parameter with the same name and type, such as one
                // declared by a nested lambda, is left alone.
                if (node == _oldValue)
                {
                    return _newValue;
                }

                return base.Visit(node);
            }
        }
    }
}
