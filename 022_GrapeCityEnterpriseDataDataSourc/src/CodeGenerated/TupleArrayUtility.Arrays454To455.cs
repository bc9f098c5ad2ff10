/*
 * Fills an object array of 454 or 455 slots from one input r, where each slot holds what the entry
 * of f at the same index returns for r.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] SelectValues454(Tin r)
            {
                var values = new object[454];
                for (int i = 0; i < values.Length; i++)
                {
                    // f needs at least 454 entries here; slot i always takes the result for index
                    // i.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
            internal object[] SelectValues455(Tin r)
            {
                var values = new object[455];
                for (int i = 0; i < values.Length; i++)
                {
                    // Same as above, with one more slot, so f needs at least 455 entries.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
