/*
 * Turns one row into a 922-slot object array by invoking each same-index entry of f on it.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] hcp(Tin row)
            {
                var values = new object[922];
                for (int i = 0; i < values.Length; i++)
                {
                    // f needs at least 922 entries, or this indexing throws.
                    values[i] = f[i].Invoke(row);
                }
                return values;
            }
        }
    }
}
