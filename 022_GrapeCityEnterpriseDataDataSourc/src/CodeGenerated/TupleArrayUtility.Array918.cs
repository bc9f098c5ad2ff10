/*
 * Converts one Tin row into a 918-element object array, filling slot i with the result of calling
 * f[i] on that row.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToObjectArray918(Tin row)
            {
                var values = new object[918];
                // Bounded by the array length, so f needs at least 918 entries.
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](row);
                }
                return values;
            }
        }
    }
}
