/*
 * Builds a delegate that turns one input row into a fixed 681-slot object array by calling a
 * matching accessor for each slot.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        public static Func<Tin, object[]> CreateTupleArrayFunction<Tin>(
            List<Func<Tin, object?>> toArrayAccessFunctions)
        {
            return r =>
            {
                // The list must hold at least 681 accessors, or each call throws when the index
                // passes the list's end; any extra accessors are ignored.
                var result = new object[681];
                for (var i = 0; i < result.Length; i++)
                {
                    result[i] = toArrayAccessFunctions[i](r);
                }
                return result;
            };
        }
    }
}
