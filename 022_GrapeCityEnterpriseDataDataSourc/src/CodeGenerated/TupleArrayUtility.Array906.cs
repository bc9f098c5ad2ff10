/*
 * Combines a list of per-row selectors into one function that returns a new 906-element object
 * array for each input.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        public static Func<Tin, object[]> ConvertToFuncArray2Array<Tin>(this List<Func<Tin, object>> funcs)
        {
            return (r) =>
            {
                var values = new object[906];
                // The list needs at least 906 selectors: selector i fills slot i, and extra
                // selectors are never called.
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = funcs[i](r);
                }
                return values;
            };
        }
    }
}
