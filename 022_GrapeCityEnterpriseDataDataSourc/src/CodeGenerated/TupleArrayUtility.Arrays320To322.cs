/*
 * Turns one input value into an object array of 320, 321 or 322 slots, where slot i holds the
 * result of calling f[i] on that input. The methods differ only in array length, and none of them
 * share state except f.
 */
using System;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// Class Tuple Array Utility.
    /// </summary>
    public static partial class TupleArrayUtility
    {
        private sealed partial class ValueSelector<Tin>
        {
            internal object[] SelectValues320(Tin r)
            {
                // The array length sets the loop bound, so f[0] through f[319] are each called
                // once, in index order, and f must accept every index in that range.
                var values = new object[320];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] SelectValues321(Tin r)
            {
                var values = new object[321];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] SelectValues322(Tin r)
            {
                // With 322 slots, the last call is f[321].
                var values = new object[322];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
