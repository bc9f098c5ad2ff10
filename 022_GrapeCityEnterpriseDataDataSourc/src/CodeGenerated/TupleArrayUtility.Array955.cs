/*
 * Turns one input into a 955-slot object array, filling each slot from the same-numbered entry of
 * f.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] SelectValues955(Tin r)
            {
                var values = new object[955];
                for (int i = 0; i < values.Length; i++)
                {
                    // f must hold at least 955 entries, or indexing throws at the first missing
                    // one.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
