/*
 * Turns one input value into a fixed 625-slot object array by calling the entry of f at each index
 * on it, in index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] gre(Tin r)
            {
                var values = new object[625];
                for (int i = 0; i < values.Length; i++)
                {
                    // Slot i holds whatever f[i] returns for r, so f needs an entry for every
                    // index from 0 to 624.
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
