/*
 * Converts one input value into a 624-element object array, filling slot i from entry i of f, in
 * index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] GetValues(Tin r)
            {
                // The length is fixed at 624, so f needs at least that many entries.
                var values = new object[624];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
