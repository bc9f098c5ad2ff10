/*
 * Builds a fixed 1007-element object array from one input by invoking, for each slot, the matching
 * entry of f on that input.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Utils;

// ReSharper disable once CheckNamespace
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToArray(Tin r)
            {
                const int count = 1007;
                var result = new object[count];
                for (var i = 0; i < count; i++)
                {
                    // Slot i takes the result of f's entry i, so the output order follows f's
                    // order.
                    result[i] = f[i].Invoke(r);
                }
                return result;
            }
        }
    }
}
