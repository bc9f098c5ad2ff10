/*
 * Builds a 646-slot object array from one input by calling the first 646 entries of f on it, in
 * index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            /// <summary>
            /// Sets both the result length and how many entries of f are read, so f needs at least
            /// this many.
            /// </summary>
            private const int SelectorCount = 646;

            internal object[] grz(Tin r)
            {
                var values = new object[SelectorCount];
                for (int i = 0; i < SelectorCount; i++)
                {
                    // Slot i holds the result of entry i, so the output order matches the order of
                    // f.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
