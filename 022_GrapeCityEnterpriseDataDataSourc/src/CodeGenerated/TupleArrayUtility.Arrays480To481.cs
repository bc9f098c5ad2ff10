/*
 * Builds object arrays of 480 or 481 slots from one input value, filling slot i with the result of
 * invoking f[i] on that same input.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToArray480(Tin inputArgs)
            {
                var result = new object[480];
                for(var i=0; i<480; i++)
                {
                    // f needs at least 480 entries, or this throws IndexOutOfRangeException.
                    result[i] = f[i].Invoke(inputArgs);
                }

                return result;
            }

            internal object[] ToArray481(Tin inputArgs)
            {
                var result = new object[481];
                for(var i=0; i<481; i++)
                {
                    // Same loop as ToArray480, but it needs 481 entries in f.
                    result[i] = f[i].Invoke(inputArgs);
                }

                return result;
            }
        }
    }
}
