/*
 * Builds object arrays of exactly 450 or 451 entries from one input, filling slot i with the
 * result of calling f[i] on that input, in index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] gkl(Tin r)
            {
                var values = new object[450];
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }

            internal object[] gkm(Tin r)
            {
                // f must have at least 451 entries here, and 450 in gkl above, or the indexing
                // inside the loop fails.
                var values = new object[451];
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
