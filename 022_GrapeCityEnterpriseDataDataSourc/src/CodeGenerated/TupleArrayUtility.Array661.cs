/*
 * Turns one input value into a 661-element object array, filling each slot in index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] gso(Tin r)
            {
                const int count = 661;
                var values = new object[count];
                for (int i = 0; i < count; i++)
                {
                    // Slot i takes f[i] applied to r, so f needs at least 661 entries.
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
