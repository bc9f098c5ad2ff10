/*
 * Builds a fixed-length object array from one input row, sized 456 or 457, filling each slot i
 * with f[i] invoked on that row, in index order.
 */
using System.Numerics;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ProjectRow456(Tin row)
            {
                var values = new object[456];
                // Here i runs from 0 to 455, so f needs at least 456 entries.
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(row);
                }
                return values;
            }

            internal object[] ProjectRow457(Tin row)
            {
                var values = new object[457];
                // Same loop at length 457, which reaches f[456], so f needs at least 457 entries.
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(row);
                }
                return values;
            }
        }
    }
}
