/*
 * Turns one row into an object array of fixed width, from 284 to 287 elements, filling each
 * position in order from f.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToArray284(Tin row)
            {
                // Each ToArrayN only fixes the width, and all the work is shared in InvokeColumns.
                return InvokeColumns(row, 284);
            }

            internal object[] ToArray285(Tin row)
            {
                return InvokeColumns(row, 285);
            }

            internal object[] ToArray286(Tin row)
            {
                return InvokeColumns(row, 286);
            }

            internal object[] ToArray287(Tin row)
            {
                return InvokeColumns(row, 287);
            }

            private object[] InvokeColumns(Tin row, int columnCount)
            {
                // ToArray286, for example, allocates 286 slots, filled at indices 0 through 285.
                var values = new object[columnCount];
                for (int index = 0; index < columnCount; index++)
                {
                    // Slot index takes f[index] called on the same row, so output order follows
                    // f's order.
                    values[index] = f[index](row);
                }
                return values;
            }
        }
    }
}
