/*
 * Builds an 846-slot object array from one input by calling the first 846 entries of f on it, in
 * index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] CreateArray846(Tin r)
            {
                var values = new object[846];
                for (var i = 0; i < values.Length; i++)
                {
                    // f must hold at least 846 entries; the loop throws at the first missing
                    // index.
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
