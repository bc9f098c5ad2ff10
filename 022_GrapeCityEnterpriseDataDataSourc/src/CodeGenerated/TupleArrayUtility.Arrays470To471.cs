/*
 * Builds a fixed-length object array from one input value, where slot i holds the result of
 * invoking f[i] on it; the two methods differ only in length, 470 or 471.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] glf(Tin r)
            {
                object[] values = new object[470];
                for (int index = 0; index < values.Length; index++)
                    values[index] = f[index].Invoke(r);
                return values;
            }

            internal object[] glg(Tin r)
            {
                object[] values = new object[471];
                for (int index = 0; index < values.Length; index++)
                    values[index] = f[index].Invoke(r);
                return values;
            }
        }
    }
}
