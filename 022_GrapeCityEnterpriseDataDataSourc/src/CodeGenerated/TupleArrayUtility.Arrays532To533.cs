/*
 * Builds an object array of 532 or 533 values from a single input row, filling each slot i with
 * the result of f[i] called on that row, in index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] SelectFields532(Tin r)
            {
                var values = new object[532];
                for (int i = 0; i < values.Length; i++)
                {
                    // Slot i always takes f[i]'s result, so output order follows f's index order,
                    // and this method never reads entries of f past index 531.
                    values[i] = f[i](r);
                }
                return values;
            }

            internal object[] SelectFields533(Tin r)
            {
                var values = new object[533];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
