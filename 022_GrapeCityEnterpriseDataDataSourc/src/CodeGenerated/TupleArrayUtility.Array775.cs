/*
 * Turns one row into a 775-slot object array, filling slot i with f[i] invoked on that row.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] SelectValues(Tin r)
            {
                var values = new object[775];
                // f must hold at least 775 entries, or indexing throws.
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
