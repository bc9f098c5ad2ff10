/*
 * Builds an 851-slot object array from one input value by calling f's entry at each index on that
 * value and storing the result at the same index.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] BuildRow(Tin r)
            {
                // The length is fixed, so every row has the same shape whatever the input.
                var row = new object[851];
                for (var i = 0; i < row.Length; i++)
                {
                    row[i] = f[i](r);
                }
                return row;
            }
        }
    }
}
