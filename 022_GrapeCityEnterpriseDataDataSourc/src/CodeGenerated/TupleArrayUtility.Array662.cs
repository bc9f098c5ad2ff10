/*
 * Builds a delegate that turns one input into a fixed 662-slot object array, filling slot i by
 * calling the i-th supplied selector.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated {
public static partial class TupleArrayUtility
{
    public static Func<Tin, object[]>? CreateTupleArrayInitializer<Tin>(params Func<Tin, object?>[] fs)
    {
        return gs(fs.ToList());

        Func<Tin, object[]> gs(List<Func<Tin, object?>> f)
        {
            return r =>
            {
                // The length is fixed at 662, so selectors past index 661 are never called.
                var values = new object[662];
                for (var i = 0; i < values.Length; i++)
                {
                    // If fewer than 662 selectors were passed, the list indexer throws when the
                    // delegate runs; null results are stored as null.
                    values[i] = f[i](r)!;
                }
                return values;
            };
        }
    }
}

}
