/*
 * Projects one input row into a 967-slot object array by invoking each entry of f on it in order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    using System.Linq.Expressions;

    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ProjectRow967(Tin r)
            {
                var values = new object[967];
                for (var i = 0; i < values.Length; i++)
                {
                    // f needs at least 967 entries; slot i receives entry i's result.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
