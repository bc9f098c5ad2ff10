/*
 * Copies a fixed number of values out of one input r into a new object array, filling slot i with
 * the result of calling f[i] on r. The methods differ only in the count, 156 through 162, which
 * sets both the array length and how many entries of f are used.
 */
#nullable enable

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
        {
        private sealed partial class ag<Tin>
        {
            internal object[] GetValues156(Tin r)
            {
                // Each call allocates a fresh array, so a caller can keep or change the result
                // without affecting later calls.
                var values = new object[156];
                for (int i = 0; i < 156; i++)
                {
                    // Slots fill in ascending order, each from f[i] called on the same r, so f
                    // must answer every index 0 through 155.
                    values[i] = f[i](r);
                }
                return values;
            }

            internal object[] GetValues157(Tin r)
            {
                var values = new object[157];
                for (int i = 0; i < 157; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }

            internal object[] GetValues158(Tin r)
            {
                var values = new object[158];
                for (int i = 0; i < 158; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }

            internal object[] GetValues159(Tin r)
            {
                var values = new object[159];
                for (int i = 0; i < 159; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }

            internal object[] GetValues160(Tin r)
            {
                var values = new object[160];
                for (int i = 0; i < 160; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }

            internal object[] GetValues161(Tin r)
            {
                var values = new object[161];
                for (int i = 0; i < 161; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }

            internal object[] GetValues162(Tin r)
            {
                var values = new object[162];
                for (int i = 0; i < 162; i++)
                {
                    // Here f must answer indices 0 through 161, and the returned array of 162
                    // leaves no slot unfilled.
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
