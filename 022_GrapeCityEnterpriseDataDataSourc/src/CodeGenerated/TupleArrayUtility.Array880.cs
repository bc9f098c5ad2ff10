/*
 * Builds an 880-slot object array from one input by invoking each indexed entry of f on it, in
 * index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] haz(Tin r)
            {
                const int columnCount = 880;
                var values = new object[columnCount];
                for (int i = 0; i < columnCount; i++)
                {
                    // Indexes 0 through 879 are read from f, so it must hold at least 880 entries;
                    // slot i takes the result for entry i.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
