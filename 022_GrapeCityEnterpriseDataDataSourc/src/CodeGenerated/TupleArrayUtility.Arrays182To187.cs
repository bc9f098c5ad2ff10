/*
 * Turns one row into an object array of a fixed width, from 182 to 187 entries. Each
 * width-specific method passes its width to one shared loop, which fills slot i from entry i of f.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            /// <summary>
            /// Each ToArrayN differs only in the width it passes, so the returned array always has
            /// exactly N entries.
            /// </summary>
            internal object[] ToArray182(Tin row)
            {
                return Collect(row, 182);
            }

            internal object[] ToArray183(Tin row)
            {
                return Collect(row, 183);
            }

            internal object[] ToArray184(Tin row)
            {
                return Collect(row, 184);
            }

            internal object[] ToArray185(Tin row)
            {
                return Collect(row, 185);
            }

            internal object[] ToArray186(Tin row)
            {
                return Collect(row, 186);
            }

            internal object[] ToArray187(Tin row)
            {
                return Collect(row, 187);
            }

            /// <summary>
            /// Builds a new array of exactly count slots on each call and fills them in index
            /// order. With count 182, slots 0 through 181 are filled; a count of zero returns an
            /// empty array.
            /// </summary>
            private object[] Collect(Tin row, int count)
            {
                var values = new object[count];
                for (int i = 0; i < count; i++)
                {
                    values[i] = f[i].Invoke(row);
                }
                return values;
            }
        }
    }
}
