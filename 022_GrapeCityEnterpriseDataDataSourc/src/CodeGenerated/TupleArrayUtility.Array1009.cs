/*
 * Turns one row into an object array of 1009 values, filling each position in order from the
 * matching indexed entry called with that row.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            private const int ColumnCount = 1009;

            internal object[] GetValues(Tin row)
            {
                var result = new object[ColumnCount];
                for (int i = 0; i < ColumnCount; i++)
                {
                    // Slot i holds what entry i returns for the row, so f needs entries at indices
                    // 0 through 1008.
                    result[i] = f[i](row);
                }

                return result;
            }
        }
    }
}
