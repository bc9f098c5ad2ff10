/*
 * Each method turns one input r into a new object array of fixed length, from 268 to 271, setting
 * slot i to the result of f[i].Invoke(r) in index order; the methods share only f.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] SelectColumns268(Tin r)
            {
                var values = new object[268];
                for (int i = 0; i < values.Length; i++)
                {
                    // In SelectColumns268, slots 0 through 267 take the results of f[0] through
                    // f[267].
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] SelectColumns269(Tin r)
            {
                var values = new object[269];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                // Each call allocates and returns a new array.
                return values;
            }

            internal object[] SelectColumns270(Tin r)
            {
                var values = new object[270];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] SelectColumns271(Tin r)
            {
                var values = new object[271];
                for (int i = 0; i < values.Length; i++)
                {
                    // Here f[0] through f[270] are invoked, in that order.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
