/*
 * Turns one input value r into an object array of 474 or 475 entries, filling each slot from the
 * matching entry of f.
 */
#pragma warning disable
using GrapeCity.Enterprise.Data.DataSource.Common.Util;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] Project474(Tin r)
            {
                return ProjectColumns(r, 474);
            }

            internal object[] Project475(Tin r)
            {
                return ProjectColumns(r, 475);
            }

            /// <summary>
            /// Slot i gets the result of f[i] for r, in ascending order, so with columnCount 475
            /// the last slot comes from f[474].
            /// </summary>
            private object[] ProjectColumns(Tin r, int columnCount)
            {
                var values = new object[columnCount];
                for (int i = 0; i < columnCount; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
