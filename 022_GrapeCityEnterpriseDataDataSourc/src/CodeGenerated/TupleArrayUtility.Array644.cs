/*
 * Builds a delegate that turns one input into a 644-slot object array, filling slot i with the
 * result of the i-th column mapping for that input.
 */
using System.Collections.Generic;
using System;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private static Func<Tin, object[]> ToArray644<Tin>(List<Func<Tin, object>> columnsMapping)
        {
            return x =>
            {
                var result = new object[644];
                for (var i = 0; i < result.Length; i++)
                {
                    // The list needs at least 644 mappings: fewer throws when the delegate runs,
                    // and any extra are ignored.
                    result[i] = columnsMapping[i](x);
                }

                return result;
            };
        }
    }
}
