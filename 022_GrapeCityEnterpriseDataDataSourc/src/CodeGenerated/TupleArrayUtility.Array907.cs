/*
 * Turns one Tin row into a 907-slot object array, filling slot i from f[i] applied to that row.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class RowProjection<Tin>
        {
            internal object[] ToObjectArrayOf907(Tin r)
            {
                var values = new object[907];
                for (var i = 0; i < values.Length; i++)
                {
                    // Output order follows the order of f's entries.
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
