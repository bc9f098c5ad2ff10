/*
 * Builds object arrays of exactly 562 or 563 slots from one input r, filling each slot i, in index
 * order, with f[i] applied to r.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    static public partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] GetValues562(Tin r)
            {
                var values = new object[562];
                for (int i = 0; i < values.Length; i++)
                {
                    // Indexes 0 through 561 are all read from f here, so f needs an entry at each.
                    values[i] = f[i](r);
                }
                return values;
            }

            internal object[] GetValues563(Tin r)
            {
                var values = new object[563];
                for (int i = 0; i < values.Length; i++)
                {
                    // Same as GetValues562, but f also needs an entry at index 562.
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
