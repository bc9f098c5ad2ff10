/*
 * Each method turns one input value into a new object array of fixed length, filling slot i with
 * the result of calling f[i] on it, in index order.
 */
#pragma warning disable

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] gnd(Tin r)
            {
                var values = new object[520];
                // f must hold at least 520 entries, or indexing past its end throws.
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] gne(Tin r)
            {
                // Same as the 520 case, so f needs at least 521 entries here.
                var values = new object[521];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
