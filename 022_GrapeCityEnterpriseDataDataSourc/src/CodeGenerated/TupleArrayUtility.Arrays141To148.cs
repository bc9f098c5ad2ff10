/*
 * Turns one input value of type Tin into a new object array with a fixed length of 141 to 148,
 * with one method per length. Each method allocates the array, fills slot i by invoking entry i of
 * f on the input, and returns the array. The methods only read f and keep no other state, so they
 * can be called in any order.
 */
#nullable enable


namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// 编译时生成代码
    /// 用于转换ValueTuple 为 object[]
    /// </summary>
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToArray141(Tin r)
            {
                // The length is fixed at 141, so f must hold at least 141 entries. Only indices 0
                // through 140 are read.
                var values = new object[141];
                for (int i = 0; i < values.Length; i++)
                {
                    // Slot i takes whatever entry i returns for r, so the order of entries in f
                    // sets the order of the array.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] ToArray142(Tin r)
            {
                var values = new object[142];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] ToArray143(Tin r)
            {
                var values = new object[143];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] ToArray144(Tin r)
            {
                var values = new object[144];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] ToArray145(Tin r)
            {
                var values = new object[145];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] ToArray146(Tin r)
            {
                var values = new object[146];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] ToArray147(Tin r)
            {
                var values = new object[147];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            /// <summary>
            /// This is the largest size here and works the same way, reading f[0] through f[147]
            /// into 148 slots.
            /// </summary>
            internal object[] ToArray148(Tin r)
            {
                var values = new object[148];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                // Each call returns a freshly allocated array, so callers can keep it or change
                // it.
                return values;
            }
        }
    }
}
