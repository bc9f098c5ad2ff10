/*
 * Turns one row into an 842-slot object array, where each slot holds what the matching entry of f
 * returns for that row.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ArrayBuilder<Tin>
        {
            internal object[] Get(Tin row)
            {
                var values = new object[842];

                // The loop runs to the array length, so f needs at least 842 entries.
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](row);
                }

                return values;
            }
        }
    }
}
