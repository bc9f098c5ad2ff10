/*
 * Builds one object array from a single input value, filling each slot from the matching entry of
 * f.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] BuildRow(Tin r)
            {
                // The row always has 999 slots, so f needs an entry for every index from 0 to 998.
                var row = new object[999];
                for (var i = 0; i < row.Length; i++)
                {
                    // Slot i holds the result for index i, so the row keeps f's order.
                    row[i] = f[i](r);
                }
                return row;
            }
        }
    }
}
