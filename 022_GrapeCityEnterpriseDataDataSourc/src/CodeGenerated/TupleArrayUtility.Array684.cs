/*
 * Turns one row into a new 684-element object array, filling slot i with the result of f[i]
 * applied to that row.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] GetValues(Tin row)
            {
                // f must provide entries for indexes 0 through 683.
                var values = new object[684];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](row);
                }

                return values;
            }
        }
    }
}
