/*
 * Builds a new 939-slot object array from one input, filling each slot with what f at the same
 * index returns for that input.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToArray939(Tin r)
            {
                // f must accept every index from 0 to 938.
                var values = new object[939];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
