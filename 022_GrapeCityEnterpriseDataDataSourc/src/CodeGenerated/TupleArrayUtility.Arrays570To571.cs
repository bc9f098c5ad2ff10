/*
 * Turns one row into an object array of 570 or 571 values, filling slot i with the result of
 * invoking f[i] on the row, in ascending index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class RowValueSelector<Tin>
        {
            internal object[] GetValuesFromRow_570(Tin r)
            {
                // The length is fixed at 570, so f needs an entry at every index from 0 through
                // 569.
                var values = new object[570];
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }

            internal object[] GetValuesFromRow_571(Tin r)
            {
                // Same as the 570 case, but with 571 slots, so f also needs an entry at index 570.
                var values = new object[571];
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
