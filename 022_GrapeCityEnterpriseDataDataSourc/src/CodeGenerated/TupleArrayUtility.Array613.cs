/*
 * Fills a fixed 613-slot object array from one input, each slot taking f's matching entry applied
 * to that input.
 */
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated;

public static partial class TupleArrayUtility
{
    private sealed partial class ag<Tin>
    {
        internal object[] ToArray613(Tin r)
        {
            // This length bounds the loop below, so f must be indexable up to 612.
            var values = new object[613];
            for (var i = 0; i < values.Length; i++)
            {
                values[i] = f[i](r);
            }
            return values;
        }
    }
}
