/*
 * Builds an object array of 560 or 561 values from one row, filling each slot by invoking the
 * entry of f at the same index with that row.
 */
#nullable enable

using System.CodeDom;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] GetValues560(Tin row)
            {
                var values = new object[560];
                for (int index = 0; index < values.Length; index++)
                {
                    // Slot i takes the result for f[index] at index i, so the order of f sets the
                    // order of values.
                    values[index] = f[index].Invoke(row);
                }
                return values;
            }

            internal object[] GetValues561(Tin row)
            {
                // Same as GetValues560 with one extra slot, so f must also accept index 560.
                var values = new object[561];
                for (int index = 0; index < values.Length; index++)
                {
                    values[index] = f[index].Invoke(row);
                }
                return values;
            }
        }
    }
}
