/*
 * Turns one Tin value into a fixed-length object array by calling the matching entry of f on it
 * for each slot: gnj fills 526 slots, gnk 527.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] gnj(Tin r)
            {
                // f needs at least 526 entries; any extras are ignored.
                var values = new object[526];
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }

                return values;
            }

            internal object[] gnk(Tin r)
            {
                // Like gnj with one more slot, so f needs 527 entries.
                var values = new object[527];
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }

                return values;
            }
        }
    }
}
