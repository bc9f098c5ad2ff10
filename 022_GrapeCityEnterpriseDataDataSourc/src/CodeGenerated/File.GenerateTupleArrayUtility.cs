/*
 * Projects one input value into a fixed 748-element object array, filling one slot per index.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] Project748(Tin r)
            {
                var values = new object[748];
                for (int i = 0; i < values.Length; i++)
                {
                    // Needs at least 748 entries here, or indexing throws; slot i always comes
                    // from entry i.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
