/*
 * Four fixed-size row converters each build an object array of 248, 249, 250 or 251 slots from one
 * input row, filling slot i with the result of f[i] applied to that row.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class RowToArrayConverter<Tin>
        {
            internal object[] ConvertRow248(Tin r)
            {
                var values = new object[248];
                // The array length bounds the loop, so only the first 248 entries of f are used
                // here.
                for (int i = 0; i < values.Length; i++)
                {
                    // Calls run in ascending index order, and an exception from any f[i] ends the
                    // method without returning an array.
                    values[i] = f[i](r);
                }

                return values;
            }

            internal object[] ConvertRow249(Tin r)
            {
                var values = new object[249];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }

                return values;
            }

            internal object[] ConvertRow250(Tin r)
            {
                var values = new object[250];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }

                return values;
            }

            internal object[] ConvertRow251(Tin r)
            {
                var values = new object[251];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }

                // A new array is allocated on every call, so results for different rows are
                // distinct objects.
                return values;
            }
        }
    }
}
