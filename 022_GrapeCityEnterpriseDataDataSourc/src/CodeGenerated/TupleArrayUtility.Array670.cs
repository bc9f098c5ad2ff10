/*
 * Turns one input value into a 670-slot object array by calling each of the first 670 entries of f
 * on it, in index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated {
    public static partial class TupleArrayUtility {
        private sealed partial class ag<Tin> {
            internal object[] ToObjectArr670(Tin r) {
                var result = new object[670];
                for (int i = 0; i < result.Length; i++) {
                    // f must hold at least 670 entries, and slot i always receives whatever f[i]
                    // returns for r.
                    result[i] = f[i].Invoke(r);
                }
                return result;
            }
        }
    }
}
