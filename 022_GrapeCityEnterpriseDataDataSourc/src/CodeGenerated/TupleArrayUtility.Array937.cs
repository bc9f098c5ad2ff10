/*
 * Builds a reader that turns one input into a fixed 937-slot object array by calling each value
 * function in list order.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        internal static Func<Tin, object[]> ReadValues937<Tin>(List<Func<Tin, object>> funcs)
        {
            return r =>
            {
                var values = new object[937];
                // funcs must hold at least 937 entries or indexing throws; any extra entries are
                // ignored.
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = funcs[i].Invoke(r);
                }
                return values;
            };
        }
    }
}
