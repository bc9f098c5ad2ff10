/*
 * Builds a delegate that turns one input into a 663-element object array, filling slot i with the
 * result of funcs[i] on that input.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        public static Func<Tin, object[]> GetGenericTupleArraySelector<Tin>(List<Func<Tin, object>> funcs)
        {
            return (r) =>
            {
                var result = new object[663];
                for (var i = 0; i < result.Length; i++)
                {
                    // funcs needs at least 663 entries, or the call throws
                    // ArgumentOutOfRangeException; any extra entries are ignored.
                    result[i] = funcs[i](r);
                }
                return result;
            };
        }
    }
}
