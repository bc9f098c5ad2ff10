/*
 * Turns a lambda whose body is a tuple into one compiled delegate per sub-field, then wraps those
 * delegates in getters that return fixed-length object arrays of 544 or 545 values.
 * GetFieldExtractors feeds the getter factories.
 */
using System;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private static System.Collections.Generic.List<System.Func<Tin, object>> GetFieldExtractors<Tin>(System.Linq.Expressions.LambdaExpression lambda)
        {
            // The compiled lambdas reuse the parameter of lambda, so sub-field expressions
            // taken from lambda.Body stay bound to it at Compile.
            var parameter = lambda.Parameters[0];
            // List order follows the order EnumerateTupleSubFieldsExpressions yields sub-fields,
            // and that order sets each value's array position.
            var extractors = OfflineQuery.Utility
                .TupleUtility
                .EnumerateTupleSubFieldsExpressions(lambda.Body)
                .Select(exp => System.Linq.Expressions.Expression.Lambda(typeof(Func<,>).MakeGenericType(typeof(Tin), typeof(object)),
                    exp
                    , parameter).Compile()
                    as Func<Tin, object>)
                .ToList();
            return extractors;
        }

        private static System.Func<Tin, object[]> CreateArrayGetter544<Tin>(System.Collections.Generic.List<System.Func<Tin, object>> extractors)
        {
            // The list is captured, so it is indexed on each call. Fewer than 544 extractors
            // throws ArgumentOutOfRangeException only when the getter runs.
            return r => Enumerable.Range(0, 544)
                .Select(i => extractors[i](r))
                .ToArray();
        }

        private static System.Func<Tin, object[]> CreateArrayGetter545<Tin>(System.Collections.Generic.List<System.Func<Tin, object>> extractors)
        {
            // Same as the 544 getter but reads index 544 too, so it needs at least 545 extractors.
            return r => Enumerable.Range(0, 545)
                .Select(i => extractors[i](r))
                .ToArray();
        }
    }
}
