/*
 * Turns one Tin row into an object array of fixed length 392, 393 or 394, where slot i holds the
 * result of f[i].Invoke(row), filled in index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToArray392(Tin row)
            {
                // The array length bounds the loop, so f must answer for indexes 0 through 391,
                // and the same row goes to every call.
                var values = new object[392];
                for (var index = 0; index < values.Length; index++)
                {
                    values[index] = f[index].Invoke(row);
                }
                return values;
            }

            internal object[] ToArray393(Tin row)
            {
                // Same pattern: 393 calls, indexes 0 through 392.
                var values = new object[393];
                for (var index = 0; index < values.Length; index++)
                {
                    values[index] = f[index].Invoke(row);
                }
                return values;
            }

            internal object[] ToArray394(Tin row)
            {
                // Same pattern: 394 calls, indexes 0 through 393.
                var values = new object[394];
                for (var index = 0; index < values.Length; index++)
                {
                    values[index] = f[index].Invoke(row);
                }
                return values;
            }
        }
    }
}
