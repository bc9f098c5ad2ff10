/*
 * Converts one input value into a 742-slot object array, filling slot i with the result of
 * invoking entry i with that value.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToObjectArray(Tin r)
            {
                var values = new object[742];
                for (var i = 0; i < values.Length; i++)
                {
                    // Indexes 0 through 741 are read, so at least 742 entries are needed.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
