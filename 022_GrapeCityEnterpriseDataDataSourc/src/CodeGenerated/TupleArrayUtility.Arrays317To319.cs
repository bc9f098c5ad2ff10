/*
 * Turns one Tin value into an object array of 317, 318 or 319 elements by calling the matching
 * entries of f on it; the three entry points differ only in the count they pass to one shared
 * loop.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToArray317(Tin r)
            {
                return InvokeSelectors(r, 317);
            }

            internal object[] ToArray318(Tin r)
            {
                return InvokeSelectors(r, 318);
            }

            internal object[] ToArray319(Tin r)
            {
                return InvokeSelectors(r, 319);
            }

            /// <summary>
            /// Result slot i always comes from f[i], called in ascending order, so an exception
            /// from any call ends the loop and no partly filled array is returned.
            /// </summary>
            private object[] InvokeSelectors(Tin r, int count)
            {
                var result = new object[count];
                for (int i = 0; i < count; i++)
                {
                    result[i] = f[i].Invoke(r);
                }
                return result;
            }
        }
    }
}
