/*
 * Builds object arrays of 383, 384 or 385 slots from one input value, filling slot i with the
 * result of invoking entry i of f on that value.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToArray383(Tin r)
            {
                var values = new object[383];
                // The loop bound is values.Length, so only entries 0 through 382 of f are read
                // here.
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] ToArray384(Tin r)
            {
                var values = new object[384];
                // Same pattern, reading entries 0 through 383.
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] ToArray385(Tin r)
            {
                var values = new object[385];
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
