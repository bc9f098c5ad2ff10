/*
 * Projects one input row into an object array of fixed width, 442 or 443, with slot i taken from
 * entry i of f applied to the row.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ProjectRow442(Tin r)
            {
                var values = new object[442];
                // f needs at least as many entries as the array has slots.
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }

            internal object[] ProjectRow443(Tin r)
            {
                var values = new object[443];
                // At this width, f must also have an entry at index 442.
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
