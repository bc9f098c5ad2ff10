/*
 * Converts one row into a 968-slot object array, filling the slots in index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            /// <summary>
            /// Sets both the result array size and the loop count, so the two always match.
            /// </summary>
            private const int ColumnCount968 = 968;

            internal object[] hej(Tin row)
            {
                var values = new object[ColumnCount968];
                for (int index = 0; index < ColumnCount968; index++)
                {
                    values[index] = f[index].Invoke(row);
                }
                return values;
            }
        }
    }
}
