/*
 * Builds a fixed 623-slot object array from one input value, filling each slot by index.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] grc(Tin r)
            {
                var values = new object[623];
                for (int i = 0; i < values.Length; i++)
                {
                    // Result position i comes from entry i of f, so output order matches f's
                    // order.
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
