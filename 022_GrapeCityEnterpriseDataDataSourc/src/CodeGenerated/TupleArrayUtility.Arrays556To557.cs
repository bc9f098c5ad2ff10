/*
 * Builds object arrays of a fixed length, 556 or 557, from one input r, filling slot i with the
 * result of calling f[i] on r in index order.
 */
#pragma warning disable

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] Invoke556(Tin r)
            {
                // The array length sets how many entries of f are read, so f needs at least 556 or
                // indexing fails.
                var values = new object[556];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }

            internal object[] Invoke557(Tin r)
            {
                // This also reads f[556], so it needs 557 entries.
                var values = new object[557];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
#pragma warning restore
