/*
 * Turns a row of type Tin into object arrays with fixed lengths from 272 to 275. Each slot is
 * filled, in order, by invoking the matching entry of f on the row.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        #region TupleArrayConverter

        private sealed partial class ag<Tin>
        {
            internal object[] ToArray272(Tin r)
            {
                // Slot i comes from f[i], so f needs at least 272 entries; any entries past that
                // are ignored.
                var values = new object[272];
                for (int i = 0; i < values.Length; i++)
                    values[i] = f[i].Invoke(r);
                return values;
            }

            internal object[] ToArray273(Tin r)
            {
                // This is the same pattern one slot longer, so values[272] is taken from f[272].
                var values = new object[273];
                for (int i = 0; i < values.Length; i++)
                    values[i] = f[i].Invoke(r);
                return values;
            }

            internal object[] ToArray274(Tin r)
            {
                var values = new object[274];
                for (int i = 0; i < values.Length; i++)
                    values[i] = f[i].Invoke(r);
                return values;
            }

            internal object[] ToArray275(Tin r)
            {
                // For 275 slots, f entries 0 through 274 are each invoked once, in index order.
                var values = new object[275];
                for (int i = 0; i < values.Length; i++)
                    values[i] = f[i].Invoke(r);
                return values;
            }
        }

        #endregion
    }
}
