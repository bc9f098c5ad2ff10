/*
 * Turns one Tin value into an object array of fixed length, from 280 to 283, by calling the
 * element of f at each index with that value and storing the result at the same index.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {

        private sealed partial class ag<Tin>
        {
            internal object[] ToArray280(Tin r)
            {
                var values = new object[280];
                // Slots fill in index order, so f[0] is invoked first; f must hold at least 280
                // entries here.
                for (var i = 0; i < values.Length; i++)
                {
                    // Slot i comes only from f[i], so the order of f sets the order of the output.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] ToArray281(Tin r)
            {
                var values = new object[281];
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] ToArray282(Tin r)
            {
                var values = new object[282];
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] ToArray283(Tin r)
            {
                // At length 283, the last slot, values[282], holds f[282].Invoke(r).
                var values = new object[283];
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
