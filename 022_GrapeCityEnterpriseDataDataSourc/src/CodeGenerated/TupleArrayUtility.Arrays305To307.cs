/*
 * Turns one input row into a fixed-size object array of 305, 306 or 307 entries, filling slot i
 * with the result of invoking f[i] on that row.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] Select305(Tin row)
            {
                var values = new object[305];
                // The loop bound is the array length, so f must hold at least 305 entries; any
                // beyond that are not used.
                for (int i = 0; i < values.Length; i++)
                {
                    // Slot i always takes f[i]'s result, keeping the output order the same as the
                    // order of f.
                    values[i] = f[i].Invoke(row);
                }
                return values;
            }

            internal object[] Select306(Tin row)
            {
                var values = new object[306];
                // Same as Select305 but for 306 entries.
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(row);
                }
                return values;
            }

            internal object[] Select307(Tin row)
            {
                var values = new object[307];
                // Same pattern for 307 entries.
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(row);
                }
                return values;
            }
        }
    }
}
