/*
 * Turns one record into a 738-slot object array by invoking each of the first 738 entries of f on
 * it, in index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] GetValues738(Tin record)
            {
                var values = new object[738];
                for (var i = 0; i < values.Length; i++)
                {
                    // f needs at least 738 entries; slot i always takes the result of entry i.
                    values[i] = f[i].Invoke(record);
                }
                return values;
            }
        }
    }
}
