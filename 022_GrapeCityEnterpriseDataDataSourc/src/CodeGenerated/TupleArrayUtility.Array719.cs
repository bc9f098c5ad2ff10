/*
 * Turns one input into a fixed 719-slot object array by invoking entries of f in index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        sealed partial class ag<Tin>
        {
            internal object[] guu(Tin r)
            {
                var values = new object[719];
                for (int i = 0; i < values.Length; i++)
                {
                    // Slot i takes f[i]'s result for r, so f needs at least 719 entries.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
