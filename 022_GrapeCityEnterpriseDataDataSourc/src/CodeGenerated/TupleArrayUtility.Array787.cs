/*
 * Builds a function that turns one input into a 787-slot object array, filling each slot with the
 * matching selector's result.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        public static Func<Tin, object[]> ToTupleArray<Tin>(List<Func<Tin, object>> f)
        {
            return r =>
            {
                var values = new object[787];
                for (int i = 0; i < values.Length; i++)
                {
                    // The list needs at least 787 selectors; with fewer, the indexer throws, and
                    // any beyond 787 are ignored.
                    values[i] = f[i](r);
                }
                return values;
            };
        }
    }
}
