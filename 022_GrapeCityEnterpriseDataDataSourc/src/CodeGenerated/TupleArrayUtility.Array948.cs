/*
 * Builds a 948-element object array from one input value, filling each slot from the entry of f
 * with the same index.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToObjectArray948(Tin r)
            {
                var values = new object[948];
                for (int i = 0; i < values.Length; i++)
                {
                    // f needs an entry for every index from 0 through 947, each called with the
                    // same r.
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
