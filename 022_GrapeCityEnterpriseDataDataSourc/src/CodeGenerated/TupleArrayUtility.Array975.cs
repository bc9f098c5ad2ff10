/*
 * Builds a 975-element object array from one input row, with slot i holding what f[i] returns for
 * that row.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            private const int ColumnCount = 975;

            internal object[] Project(Tin row)
            {
                // Each call allocates a new array, so no two calls return the same array.
                var values = new object[ColumnCount];
                for (int i = 0; i < ColumnCount; i++)
                {
                    values[i] = f[i](row);
                }
                return values;
            }
        }
    }
}
