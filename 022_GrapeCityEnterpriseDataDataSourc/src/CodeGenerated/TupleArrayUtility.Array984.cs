/*
 * Turns one input value into a 984-slot object array, filling slot i with the result of calling
 * f[i] on that input.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] Project984(Tin r)
            {
                var values = new object[984];

                // Slots are filled in index order, from 0 to 983.
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }

                return values;
            }
        }
    }
}
