/*
 * Converts one input value into a fixed-length array of 1018 objects, filling each position in
 * index order from a per-column invocation on that same value.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToObjectArray1018(Tin r)
            {
                const int columnCount = 1018;
                var values = new object[columnCount];
                for (int i = 0; i < columnCount; i++)
                {
                    // f must hold at least 1018 entries, or this line throws; position i always
                    // receives entry i's result for r.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
