/*
 * Turns one input row into a fixed 893-element object array, filling each position in ascending
 * index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] BuildRow(Tin r)
            {
                // The array's length drives the loop below, so every one of the 893 slots is
                // filled.
                var values = new object[893];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
