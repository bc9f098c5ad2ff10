/*
 * Flattens an input value into a fixed 767-slot object array by calling one stored accessor
 * delegate per slot, in list order.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed class PropertyArrayBuilder<Tin>
        {
            private const int TupleLength = 767;

            public List<Func<Tin, object>> lstProperities;

            internal object[] ConvertToArrayInner(Tin input)
            {
                var result = new object[TupleLength];
                for (var i = 0; i < result.Length; i++)
                {
                    // lstProperities must hold at least 767 delegates or the list indexer throws
                    // ArgumentOutOfRangeException; any extra entries are ignored.
                    result[i] = lstProperities[i](input);
                }
                return result;
            }
        }
    }
}
